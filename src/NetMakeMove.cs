/*
 * Sends a move as the opcode byte followed by five 4-byte ints: StartX, StartY, Move, Team,
 * Promote. The reading constructor expects OnData to have consumed the opcode already, and it
 * hands the result to the MAKEMOVE callbacks.
 */
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;

public class NetMakeMove : NetMessage
{
    public int StartX;
    public int StartY;
    public int Move;
    public int Team;
    public int Promote;
    public NetMakeMove() {

        Code = OpCode.MAKEMOVE;
    }

    public NetMakeMove(DataStreamReader rdr)
    {
        Code = OpCode.MAKEMOVE;
        Deserialize(rdr);
    }

    public override void Serialize(ref DataStreamWriter wrtr)
    { 
        wrtr.WriteByte((byte)Code);
        wrtr.WriteInt(StartX);
        wrtr.WriteInt(StartY);
        wrtr.WriteInt(Move);
        wrtr.WriteInt(Team);
        wrtr.WriteInt(Promote);
    }

    /// <summary>
    /// Reads in exactly the order Serialize writes. Changing one without the other shifts every
    /// field.
    /// </summary>
    public override void Deserialize(DataStreamReader rdr)
    {
        StartX = rdr.ReadInt();
        StartY = rdr.ReadInt();
        Move = rdr.ReadInt();
        Team = rdr.ReadInt();
        Promote = rdr.ReadInt();
    }

    public override void RecievedOnClient()
    {
        NetUtility.C_MAKEMOVE?.Invoke(this);
    }

    public override void RecievedOnServer(NetworkConnection con)
    {
        NetUtility.S_MAKEMOVE?.Invoke(this, con);
    }
}
