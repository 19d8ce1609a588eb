/*
 * Rematch message: the opcode byte, an int Team, and a single Rematch byte, 6 bytes in all. It is
 * decoded after the opcode and delivered through the REMATCH callbacks.
 */
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;

public class NetRematch : NetMessage
{
    public int Team;
    public byte Rematch;
    
    public NetRematch()
    {
        Code = OpCode.REMATCH;
    }

    public NetRematch(DataStreamReader rdr)
    {
        Code = OpCode.REMATCH;
        Deserialize(rdr);
    }

    public override void Serialize(ref DataStreamWriter wrtr)
    {
        wrtr.WriteByte((byte)Code);
        wrtr.WriteInt(Team);
        wrtr.WriteByte(Rematch);
    }

    /// <summary>
    /// Team is read as 4 bytes and Rematch as 1, matching Serialize.
    /// </summary>
    public override void Deserialize(DataStreamReader rdr)
    {
        Team = rdr.ReadInt();
        Rematch = rdr.ReadByte();
    }

    public override void RecievedOnClient()
    {
        NetUtility.C_REMATCH?.Invoke(this);
    }

    public override void RecievedOnServer(NetworkConnection con)
    {
        NetUtility.S_REMATCH?.Invoke(this, con);
    }
}
