/*
 * Keep-alive message made of just its opcode byte. The reading constructor consumes nothing more,
 * and on receipt it raises C_KEEPALIVE or S_KEEPALIVE if a handler is subscribed.
 */
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;

public class NetKeepAlive : NetMessage
{
    public NetKeepAlive() {
        Code = OpCode.KEEPALIVE;
    }

    public NetKeepAlive(DataStreamReader rdr)
    {
        Code = OpCode.KEEPALIVE;
        Deserialize(rdr);
    }

    public override void Serialize(ref DataStreamWriter wrtr)
    {
        wrtr.WriteByte((byte)Code);
    }

    public override void Deserialize(DataStreamReader rdr)
    {
    }

    public override void RecievedOnClient()
    {
        NetUtility.C_KEEPALIVE?.Invoke(this);
    }

    public override void RecievedOnServer(NetworkConnection con)
    {
        NetUtility.S_KEEPALIVE?.Invoke(this, con);
    }
}
