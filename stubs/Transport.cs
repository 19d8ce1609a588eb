// Stand-in for Unity Transport (Unity.Networking.Transport), its stream types in Unity.Collections and the
// JobHandle of Unity.Jobs: only the members that the Net* messages, Server and Client call. Real bytes go over
// real TCP sockets (System.Net.Sockets): a message goes out as a 4-byte length and its bytes, and arrives as
// one DataStreamReader whose Length is the whole message, opcode byte included.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Unity.Collections;
using Unity.Jobs;

namespace Unity.Jobs
{
    /// <summary>The driver's update runs at once, so there is nothing left to complete.</summary>
    public struct JobHandle
    {
        public void Complete() { }
    }
}

namespace Unity.Collections
{
    /// <summary>
    /// Unity's writer has a fixed capacity and returns false from a write that doesn't fit. This
    /// stub's MemoryStream grows instead, so WriteByte and WriteInt always return true.
    /// </summary>
    public struct DataStreamWriter
    {
        internal MemoryStream buffer;
        internal Unity.Networking.Transport.NetworkConnection connection;

        internal DataStreamWriter(Unity.Networking.Transport.NetworkConnection connection)
        {
            buffer = new MemoryStream();
            this.connection = connection;
        }

        public int Length => (int)buffer.Length;
        internal byte[] ToArray() => buffer.ToArray();

        public bool WriteByte(byte value)
        {
            buffer.WriteByte(value);
            return true;
        }

        public bool WriteInt(int value)
        {
            buffer.Write(BitConverter.GetBytes(value));
            return true;
        }
    }

    /// <summary>A struct as in Unity: a copy reads on from where the original stood when it was copied.</summary>
    public struct DataStreamReader
    {
        private readonly byte[] data;
        private int position;

        public DataStreamReader(byte[] data)
        {
            this.data = data;
            position = 0;
        }

        public int Length => data.Length;

        public byte ReadByte()
        {
            CheckRead(1);
            return data[position++];
        }

        public int ReadInt()
        {
            CheckRead(4);
            int value = BitConverter.ToInt32(data, position);
            position += 4;
            return value;
        }

        private void CheckRead(int size)
        {
            if (position + size > data.Length)
                throw new InvalidOperationException($"Reading {size} bytes at {position} is past the end of a {data.Length}-byte stream");
        }
    }
}

namespace Unity.Networking.Transport
{
    public struct NetworkEndpoint
    {
        internal IPAddress Address;
        public ushort Port { get; set; }

        public static NetworkEndpoint AnyIpv4 => new NetworkEndpoint { Address = IPAddress.Any };
        public static NetworkEndpoint LoopbackIpv4 => new NetworkEndpoint { Address = IPAddress.Loopback };

        public static bool TryParse(string address, ushort port, out NetworkEndpoint endpoint)
        {
            endpoint = new NetworkEndpoint { Port = port };
            return IPAddress.TryParse(address ?? "", out endpoint.Address);
        }

        public override string ToString() => $"{Address}:{Port}";
    }

    public struct NetworkConnection
    {
        internal int Id;

        public bool IsCreated => Id != 0;

        public static bool operator ==(NetworkConnection a, NetworkConnection b) => a.Id == b.Id;
        public static bool operator !=(NetworkConnection a, NetworkConnection b) => a.Id != b.Id;
    }

    public static class NetworkEvent
    {
        public enum Type { Empty, Data, Connect, Disconnect }
    }

    public class NetworkDriver : IDisposable
    {
        private class Peer
        {
            public Socket Socket;
            public Task Connecting;
            public readonly List<byte> Received = new List<byte>();
            public readonly Queue<(NetworkEvent.Type, byte[])> Events = new Queue<(NetworkEvent.Type, byte[])>();
            public bool Closed;
        }

        private readonly Dictionary<int, Peer> peers = new Dictionary<int, Peer>();
        private readonly Queue<NetworkConnection> accepted = new Queue<NetworkConnection>();
        private Socket listener;
        private int lastId;

        public bool IsCreated { get; private set; }

        public static NetworkDriver Create() => new NetworkDriver { IsCreated = true };

        /// <summary>Returns 0, or -1 when the address can't be bound (a port in use, say).</summary>
        public int Bind(NetworkEndpoint endpoint)
        {
            try
            {
                listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                listener.Bind(new IPEndPoint(endpoint.Address, endpoint.Port));
                return 0;
            }
            catch (SocketException)
            {
                listener.Dispose();
                listener = null;
                return -1;
            }
        }

        public int Listen()
        {
            if (listener == null)
                return -1;
            listener.Listen();
            return 0;
        }

        public NetworkConnection Accept() => accepted.Count > 0 ? accepted.Dequeue() : default;

        /// <summary>Connects in the background: a Connect event follows, or a Disconnect one if it fails.</summary>
        public NetworkConnection Connect(NetworkEndpoint endpoint)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            return Add(new Peer { Socket = socket, Connecting = socket.ConnectAsync(new IPEndPoint(endpoint.Address, endpoint.Port)) });
        }

        /// <summary>Accepts waiting connections and turns what the sockets received into events.</summary>
        public JobHandle ScheduleUpdate()
        {
            while (listener != null && listener.Poll(0, SelectMode.SelectRead))
                accepted.Enqueue(Add(new Peer { Socket = listener.Accept() }));
            foreach (Peer peer in peers.Values)
                Receive(peer);
            return default;
        }

        public NetworkEvent.Type PopEventForConnection(NetworkConnection connection, out DataStreamReader reader)
        {
            reader = default;
            if (!peers.TryGetValue(connection.Id, out Peer peer) || peer.Events.Count == 0)
                return NetworkEvent.Type.Empty;
            (NetworkEvent.Type type, byte[] data) = peer.Events.Dequeue();
            if (type == NetworkEvent.Type.Data)
                reader = new DataStreamReader(data);
            if (type == NetworkEvent.Type.Disconnect)
                peers.Remove(connection.Id);
            return type;
        }

        public int BeginSend(NetworkConnection connection, out DataStreamWriter writer)
        {
            writer = new DataStreamWriter(connection);
            return peers.ContainsKey(connection.Id) ? 0 : -1;
        }

        /// <summary>Returns the bytes sent, or -1 when the connection is gone.</summary>
        public int EndSend(DataStreamWriter writer)
        {
            if (!peers.TryGetValue(writer.connection.Id, out Peer peer) || peer.Closed || peer.Connecting != null)
                return -1;
            byte[] message = writer.ToArray();
            try
            {
                peer.Socket.Send(BitConverter.GetBytes(message.Length));
                peer.Socket.Send(message);
                return message.Length;
            }
            catch (SocketException)
            {
                Close(peer);
                return -1;
            }
        }

        public void Dispose()
        {
            listener?.Dispose();
            listener = null;
            foreach (Peer peer in peers.Values)
                peer.Socket.Dispose();
            peers.Clear();
            IsCreated = false;
        }

        private NetworkConnection Add(Peer peer)
        {
            peers[++lastId] = peer;
            return new NetworkConnection { Id = lastId };
        }

        private void Receive(Peer peer)
        {
            if (peer.Closed)
                return;
            if (peer.Connecting != null)
            {
                if (!peer.Connecting.IsCompleted)
                    return;
                bool connected = peer.Connecting.IsCompletedSuccessfully;
                peer.Connecting = null;
                if (!connected)
                {
                    Close(peer);
                    return;
                }
                peer.Events.Enqueue((NetworkEvent.Type.Connect, null));
            }
            bool ended = false;
            try
            {
                var buffer = new byte[4096];
                while (!ended && peer.Socket.Poll(0, SelectMode.SelectRead))
                {
                    int count = peer.Socket.Receive(buffer);
                    peer.Received.AddRange(new ArraySegment<byte>(buffer, 0, count));
                    ended = count == 0;
                }
            }
            catch (SocketException)
            {
                ended = true;
            }
            while (peer.Received.Count >= 4)
            {
                int length = BitConverter.ToInt32(peer.Received.GetRange(0, 4).ToArray());
                if (peer.Received.Count < 4 + length)
                    break;
                peer.Events.Enqueue((NetworkEvent.Type.Data, peer.Received.GetRange(4, length).ToArray()));
                peer.Received.RemoveRange(0, 4 + length);
            }
            if (ended)
                Close(peer);
        }

        private void Close(Peer peer)
        {
            peer.Closed = true;
            peer.Socket.Dispose();
            peer.Events.Enqueue((NetworkEvent.Type.Disconnect, null));
        }
    }
}
