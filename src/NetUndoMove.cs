/*
 * Undo request carrying the requesting team as one int after the opcode byte. It is decoded after
 * OnData reads the opcode and routed to the UNDOMOVE callbacks.
 */
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;

public class NetUndoMove : NetMessage
{
    public int Team;

    public NetUndoMove() {

        Code = OpCode.UNDOMOVE;
    }

    public NetUndoMove(DataStreamReader rdr)
    {
        Code = OpCode.UNDOMOVE;
        Deserialize(rdr);
    }

    public override void Serialize(ref DataStreamWriter wrtr)
    {
        wrtr.WriteByte((byte)Code);
        wrtr.WriteInt(Team);

    }

    public override void Deserialize(DataStreamReader rdr)
    {
        Team = rdr.ReadInt();
    }

    public override void RecievedOnClient()
    {
        NetUtility.C_UNDOMOVE?.Invoke(this);
    }

    public override void RecievedOnServer(NetworkConnection con)
    {
        NetUtility.S_UNDOMOVE?.Invoke(this, con);
    }
}
