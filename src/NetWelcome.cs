/*
 * Welcome message carrying a team number as one int after the opcode byte. On receipt it goes to
 * C_WELCOME or S_WELCOME.
 */
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;

public class NetWelcome : NetMessage
{
    public int Team { get; set; }
    public NetWelcome() {
        Code = OpCode.WELCOME;
    }

    public NetWelcome(DataStreamReader rdr)
    {
        Code = OpCode.WELCOME;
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
        NetUtility.C_WELCOME?.Invoke(this);
    }

    public override void RecievedOnServer(NetworkConnection con)
    {
        NetUtility.S_WELCOME?.Invoke(this, con);
    }
}
