/*
 * Defines the wire opcodes and static callback slots, and dispatches incoming data. OnData reads
 * the first byte as the opcode and builds the matching message, whose constructor reads the rest.
 * It then calls that message's server or client hook, and the hook invokes the subscribed
 * callback. Handlers subscribe to the C_ or S_ fields, and any slot with no subscriber drops its
 * messages.
 */
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;
using System;

/// <summary>
/// These values are the byte sent first in every message, so both peers must agree on them.
/// </summary>
public enum OpCode
{
    KEEPALIVE = 1,
    WELCOME = 2,
    STARTGAME = 3,
    MAKEMOVE = 4,
    UNDOMOVE = 5,
    REMATCH = 6,
    SHARENAME = 7
}
//make callbacks for server and client
public static class NetUtility
{
    
    //client side callbacks
    public static Action<NetMessage> C_KEEPALIVE;
    /// <summary>
    /// Client callbacks get only the message, and server callbacks also get the sending connection.
    /// </summary>
    public static Action<NetMessage> C_WELCOME;
    public static Action<NetMessage> C_STARTGAME;
    public static Action<NetMessage> C_MAKEMOVE;
    public static Action<NetMessage> C_UNDOMOVE;
    public static Action<NetMessage> C_REMATCH;
    public static Action<NetMessage> C_SHARENAME;

    //server side callbacks
    public static Action<NetMessage,NetworkConnection> S_KEEPALIVE;
    public static Action<NetMessage, NetworkConnection> S_WELCOME;
    public static Action<NetMessage, NetworkConnection> S_STARTGAME;
    public static Action<NetMessage, NetworkConnection> S_MAKEMOVE;
    public static Action<NetMessage, NetworkConnection> S_UNDOMOVE;
    public static Action<NetMessage, NetworkConnection> S_REMATCH;
    public static Action<NetMessage, NetworkConnection> S_SHARENAME;

    /// <summary>
    /// A non-null server is only tested to choose the server hook; it is not otherwise used here.
    /// </summary>
    public static void OnData(DataStreamReader stream, NetworkConnection con, Server server = null) //NetworkConnection cons exist on both client side and server side
    {
        NetMessage msg = null;
        // Reading the opcode here means every message constructor starts at its payload.
        var opCode = (OpCode)stream.ReadByte();
        switch (opCode)
        {
            case OpCode.KEEPALIVE: msg = new NetKeepAlive(stream); break;
            case OpCode.WELCOME: msg = new NetWelcome(stream); break;
            case OpCode.STARTGAME: msg = new NetStartGame(stream); break;
            case OpCode.MAKEMOVE: msg = new NetMakeMove(stream); break;
            case OpCode.UNDOMOVE: msg = new NetUndoMove(stream); break;
            case OpCode.REMATCH: msg = new NetRematch(stream); break;
            case OpCode.SHARENAME: msg = new NetShareName(stream); break;
            // An unknown opcode logs an error and returns without reading the rest of the stream.
            default: Debug.LogError("Message had no OpCode"); return;
        }

        if (server != null)
        {
            msg.RecievedOnServer(con);
        }
        else
        { 
            msg.RecievedOnClient();
        }
    }
}
