/*
 * Init creates the driver and starts a connection, and Update then advances the driver once a
 * frame and drains that connection's events in order. isActive guards every entry point because
 * Shutdown disposes the driver. Shutdown also unhooks the keep-alive handler that Init hooked.
 */
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;

/// <summary>
/// One player's connection to the Server: sends NetWelcome once connected, hands every message to
/// NetUtility.OnData and answers the server's keep-alives.
/// </summary>
public class Client : MonoBehaviour
{
    public NetworkDriver driver;
    /// <summary>
    /// Holds default until Init and again after Shutdown, so it is only valid while isActive is
    /// true.
    /// </summary>
    private NetworkConnection connection;
    private bool isActive = false;

    public void Init(NetworkEndpoint endpoint)
    {
        driver = NetworkDriver.Create();
        connection = driver.Connect(endpoint);
        Debug.Log("Connecting to server on " + endpoint);
        isActive = true;
        NetUtility.C_KEEPALIVE += OnKeepAlive;
    }

    public void Shutdown()
    {
        if (isActive)
        {
            NetUtility.C_KEEPALIVE -= OnKeepAlive;
            driver.Dispose();
            isActive = false;
            connection = default;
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
        // The driver update must complete before the pump, because events only reach the
        // connection's queue during the update.
        driver.ScheduleUpdate().Complete();
        UpdateMessagePump();
    }

    private void UpdateMessagePump()
    {
        DataStreamReader stream;
        NetworkEvent.Type cmd;
        // A callback may shut the client down, so isActive is checked before each event.
        while (isActive && (cmd = driver.PopEventForConnection(connection, out stream)) != NetworkEvent.Type.Empty)
        {
            if (cmd == NetworkEvent.Type.Connect)
            {
                SendToServer(new NetWelcome());
                Debug.Log("Connected to server");
            }
            else if (cmd == NetworkEvent.Type.Data)
            {
                NetUtility.OnData(stream, connection);
            }
            else if (cmd == NetworkEvent.Type.Disconnect)
            {
                Debug.LogError("Lost connection to server");
                // This disposes the driver, and the loop's isActive check then stops before the
                // disposed driver is read.
                Shutdown();
            }
        }
    }

    public void SendToServer(NetMessage msg)
    {
        // After Shutdown, or before Init, a send does nothing.
        if (!isActive)
            return;
        DataStreamWriter writer;
        driver.BeginSend(connection, out writer);
        msg.Serialize(ref writer);
        driver.EndSend(writer);
    }

    private void OnKeepAlive(NetMessage msg)
    {
        // The keep-alive goes back to the server unchanged.
        SendToServer(msg);
    }
}
