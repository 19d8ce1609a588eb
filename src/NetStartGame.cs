/*
 * Start-game signal made of only its opcode byte. It carries no payload and raises C_STARTGAME or
 * S_STARTGAME when received.
 */
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;

public class NetStartGame : NetMessage
{
    public NetStartGame()
    {
        Code = OpCode.STARTGAME;
    }

    public NetStartGame(DataStreamReader rdr)
    {
        Code = OpCode.STARTGAME;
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
        NetUtility.C_STARTGAME?.Invoke(this);
    }

    public override void RecievedOnServer(NetworkConnection con)
    {
        NetUtility.S_STARTGAME?.Invoke(this, con);
    }
}
