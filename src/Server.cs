/*
 * Init binds and listens. Update, which runs only while active, broadcasts a keep-alive when one
 * is due, completes the driver update, moves newly accepted connections into the list and then
 * drains each connection's events. Data events go to NetUtility.OnData, which reaches the handlers
 * that RegisterEvents hooked to NetUtility's server events. Shutdown unhooks those handlers and
 * disposes the driver. Init resets playerCount, and only OnWelcomeServer changes it after that.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;

/// <summary>
/// Listens on a port for two players. Each NetWelcome is answered with the player's team (first 0, second 1),
/// NetStartGame goes to both once two are in, and moves, undos, rematches and names are relayed to both.
/// </summary>
public class Server : MonoBehaviour
{
    public NetworkDriver driver;
    private List<NetworkConnection> connections = new List<NetworkConnection>();
    private bool isActive = false;
    /// <summary>
    /// The interval is in seconds and is compared with the difference between two Time.time values.
    /// </summary>
    private const float keepAliveTickRate = 20.0f;
    /// <summary>
    /// Set in Init, so the first keep-alive goes out a little over 20 seconds after listening
    /// starts.
    /// </summary>
    private float lastKeepAlive;
    private int playerCount;

    /// <summary>
    /// Returns false, after logging, when the port can't be bound (in use, say).
    /// </summary>
    public bool Init(ushort port)
    {
        driver = NetworkDriver.Create();
        NetworkEndpoint endpoint = NetworkEndpoint.AnyIpv4;
        endpoint.Port = port;
        // Because || short-circuits, Listen is tried only after Bind has returned 0.
        if (driver.Bind(endpoint) != 0 || driver.Listen() != 0)
        {
            Debug.LogError("Unable to bind on port " + port);
            // isActive stays false here, so Update and Shutdown do nothing for a server that never
            // bound.
            driver.Dispose();
            return false;
        }
        Debug.Log("Server listening on port " + port);
        playerCount = 0;
        lastKeepAlive = Time.time;
        isActive = true;
        RegisterEvents();
        return true;
    }

    public void Shutdown()
    {
        if (isActive)
        {
            UnregisterEvents();
            driver.Dispose();
            connections.Clear();
            isActive = false;
        }
    }

    private void OnDestroy()
    {
        Shutdown();
    }

    private void Update()
    {
        if (!isActive)
            return;
        KeepAlive();
        driver.ScheduleUpdate().Complete();
        NetworkConnection c;
        // Accept gives a default connection when none is waiting, and its IsCreated is false,
        // which ends the loop.
        while ((c = driver.Accept()).IsCreated)
            connections.Add(c);
        UpdateMessagePump();
    }

    private void KeepAlive()
    {
        // The check is strictly greater than 20. For example, with lastKeepAlive at 10 and
        // Time.time at 30.5, the difference is 20.5 and a keep-alive goes out; at exactly 30 none
        // does.
        if (Time.time - lastKeepAlive > keepAliveTickRate)
        {
            lastKeepAlive = Time.time;
            Broadcast(new NetKeepAlive());
        }
    }

    private void UpdateMessagePump()
    {
        DataStreamReader stream;
        for (int i = 0; i < connections.Count; i++)
        {
            NetworkEvent.Type cmd;
            while ((cmd = driver.PopEventForConnection(connections[i], out stream)) != NetworkEvent.Type.Empty)
            {
                if (cmd == NetworkEvent.Type.Data)
                {
                    NetUtility.OnData(stream, connections[i], this);
                }
                else if (cmd == NetworkEvent.Type.Disconnect)
                {
                    Debug.Log("Client disconnected from server");
                    // i-- makes the next i++ land on the connection that slid into slot i. The
                    // break stops popping events for the removed connection.
                    connections.RemoveAt(i--);
                    break;
                }
            }
        }
    }

    public void Broadcast(NetMessage msg)
    {
        foreach (NetworkConnection connection in connections)
            SendToClient(connection, msg);
    }

    public void SendToClient(NetworkConnection connection, NetMessage msg)
    {
        DataStreamWriter writer;
        driver.BeginSend(connection, out writer);
        msg.Serialize(ref writer);
        driver.EndSend(writer);
    }

    private void RegisterEvents()
    {
        NetUtility.S_WELCOME += OnWelcomeServer;
        NetUtility.S_MAKEMOVE += OnRelayServer;
        NetUtility.S_UNDOMOVE += OnRelayServer;
        NetUtility.S_REMATCH += OnRelayServer;
        NetUtility.S_SHARENAME += OnRelayServer;
    }

    private void UnregisterEvents()
    {
        NetUtility.S_WELCOME -= OnWelcomeServer;
        NetUtility.S_MAKEMOVE -= OnRelayServer;
        NetUtility.S_UNDOMOVE -= OnRelayServer;
        NetUtility.S_REMATCH -= OnRelayServer;
        NetUtility.S_SHARENAME -= OnRelayServer;
    }

    private void OnWelcomeServer(NetMessage msg, NetworkConnection cnn)
    {
        NetWelcome nw = msg as NetWelcome;
        // The received welcome is changed and sent back to its sender. The first welcome gets Team
        // 0 and the second Team 1, while a third would get Team 2.
        nw.Team = playerCount++;
        SendToClient(cnn, nw);
        // The test is equality, so NetStartGame goes out only when the second welcome arrives. A
        // third welcome makes playerCount 3 and sends nothing more.
        if (playerCount == 2)
            Broadcast(new NetStartGame());
    }

    private void OnRelayServer(NetMessage msg, NetworkConnection cnn)
    {
        // The sender is in connections too, so it gets its own message back.
        Broadcast(msg);
    }
}
