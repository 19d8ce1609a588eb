using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;

//Making this not mono as I dont need to attach it to anything
public class NetMessage
{
    /// <summary>
    /// Each subclass sets Code in both constructors, and OnData picks the subclass from the first
    /// byte.
    /// </summary>
    public OpCode Code { set; get; }
    public virtual void Serialize(ref DataStreamWriter wrtr)
    {
        wrtr.WriteByte((byte)Code);
    }

    public virtual void Deserialize(DataStreamReader rdr)
    {
    }

    public virtual void RecievedOnClient() {
    }

    public virtual void RecievedOnServer(NetworkConnection con)
    {
    }
}
