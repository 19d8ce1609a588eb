/*
 * Checks the wire format and dispatch of every NetMessage and runs a real loopback server with two
 * clients. Through replaces each NetUtility callback with a recorder and replays serialized bytes
 * through OnData. The live test listens on a port FreePort picks and drives all behaviours with
 * Pump. Its selectClient action records which client is running, because the client callbacks are
 * static and both clients share them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Unity.Collections;
using Unity.Networking.Transport;
using UnityEngine;
using Xunit;

public class NetworkTests : SceneTest
{
    /// <summary>Serializes the message and hands its bytes to OnData; returns the callback that got it.</summary>
    private static (string, NetMessage) Through(NetMessage msg, Server server = null)
    {
        (string, NetMessage) got = default;
        // Every public field of NetUtility is a callback, either client-side with
        // Action<NetMessage> or server-side with the connection added. Each is overwritten with a
        // recorder that keeps its own field name, so a message landing in the wrong callback shows
        // up under that callback's name.
        foreach (FieldInfo field in typeof(NetUtility).GetFields())
        {
            string name = field.Name;
            field.SetValue(null, field.FieldType == typeof(Action<NetMessage>)
                ? (Action<NetMessage>)(m => got = (name, m))
                : (Action<NetMessage, NetworkConnection>)((m, c) => got = (name, m)));
        }
        var writer = new DataStreamWriter(default);
        msg.Serialize(ref writer);
        // The bytes are decoded from the writer's array, so every field must survive Serialize and
        // the reader. Passing a Server sends the message to the S_ callbacks instead, as the last
        // case shows.
        NetUtility.OnData(new DataStreamReader(writer.ToArray()), default, server);
        return got;
    }

    [Fact]
    public void EachMessageReachesItsOwnCallbackWithItsFields()
    {
        Assert.Equal("C_KEEPALIVE", Through(new NetKeepAlive()).Item1);
        Assert.Equal("C_STARTGAME", Through(new NetStartGame()).Item1);
        var (name, msg) = Through(new NetWelcome { Team = 1 });
        Assert.Equal(("C_WELCOME", 1), (name, ((NetWelcome)msg).Team));
        (name, msg) = Through(new NetMakeMove { StartX = 4, StartY = 1, Move = 4646, Team = 1, Promote = 5 });
        var mm = (NetMakeMove)msg;
        Assert.Equal(("C_MAKEMOVE", 4, 1, 4646, 1, 5), (name, mm.StartX, mm.StartY, mm.Move, mm.Team, mm.Promote));
        (name, msg) = Through(new NetUndoMove { Team = 1 });
        Assert.Equal(("C_UNDOMOVE", 1), (name, ((NetUndoMove)msg).Team));
        (name, msg) = Through(new NetRematch { Team = 1, Rematch = 1 });
        Assert.Equal(("C_REMATCH", 1, (byte)1), (name, ((NetRematch)msg).Team, ((NetRematch)msg).Rematch));
        (name, msg) = Through(new NetShareName { Team = 1, PlayerName = "Ann" });
        Assert.Equal(("C_SHARENAME", 1, "Ann"), (name, ((NetShareName)msg).Team, ((NetShareName)msg).PlayerName));
        (name, msg) = Through(new NetMakeMove { Move = 41 }, new GameObject().AddComponent<Server>());
        Assert.Equal(("S_MAKEMOVE", 41), (name, ((NetMakeMove)msg).Move));
    }

    internal static ushort FreePort()
    {
        // Port 0 lets the operating system choose a free loopback port; the listener is stopped at
        // once so the port can be reused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        ushort port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void TwoClientsGetTeamsAndStartAndAMoveReachesTheOther()
    {
        ushort port = FreePort();
        Assert.True(new GameObject().AddComponent<Server>().Init(port));
        // A second server cannot bind the port the first one holds, so its Init returns false.
        Assert.False(new GameObject().AddComponent<Server>().Init(port));
        var endpoint = NetworkEndpoint.LoopbackIpv4;
        endpoint.Port = port;
        Client[] clients = { new GameObject().AddComponent<Client>(), new GameObject().AddComponent<Client>() };
        foreach (Client client in clients)
            client.Init(endpoint);
        var got = new List<NetMessage>[] { new List<NetMessage>(), new List<NetMessage>() };
        int current = 0;
        // These handlers are added with += and write into the list of whichever client is running
        // at that moment.
        NetUtility.C_WELCOME += m => got[current].Add(m);
        NetUtility.C_STARTGAME += m => got[current].Add(m);
        NetUtility.C_MAKEMOVE += m => got[current].Add(m);
        // Pump passes each behaviour before it runs; for the servers IndexOf gives -1, but they
        // never raise client callbacks.
        Action<MonoBehaviour> selectClient = behaviour => current = Array.IndexOf(clients, behaviour);
        Pump(() => got[0].Count == 2 && got[1].Count == 2, selectClient);
        int teamOfFirst = ((NetWelcome)got[0][0]).Team;
        // The two clients get opposite teams, 0 and 1, and each then receives the start of the
        // game as its second message.
        Assert.Equal(1 - teamOfFirst, ((NetWelcome)got[1][0]).Team);
        Assert.IsType<NetStartGame>(got[0][1]);
        Assert.IsType<NetStartGame>(got[1][1]);

        // The server relays the move to the other client, unchanged in all four fields.
        clients[0].SendToServer(new NetMakeMove { StartX = 4, StartY = 1, Move = 43, Team = teamOfFirst });
        Pump(() => got[1].Count == 3, selectClient);
        var move = Assert.IsType<NetMakeMove>(got[1][2]);
        Assert.Equal((4, 1, 43, teamOfFirst), (move.StartX, move.StartY, move.Move, move.Team));
    }
}
