/*
 * Sends a team number and a player name. Each character of the name is written as a 4-byte int
 * after the opcode byte and the team. The receiver works out the character count from the stream
 * length, rebuilds the string, and passes the message to the SHARENAME callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Networking.Transport;
using Unity.Collections;
using System.Linq;
using System;
public class NetShareName : NetMessage
{
    public int Team { get; set; }
    public string PlayerName { get; set; }
    public NetShareName()
    {
        Code = OpCode.SHARENAME;
    }

    public NetShareName(DataStreamReader rdr)
    {
        Code = OpCode.SHARENAME;
        Deserialize(rdr);
    }

    public override void Serialize(ref DataStreamWriter wrtr)
    {
        wrtr.WriteByte((byte)Code);
        wrtr.WriteInt(Team);
        // A null name writes no characters, so the receiver leaves PlayerName unset.
        if (PlayerName != null)
        {
            foreach (char c in PlayerName)
            {
                wrtr.WriteInt(c);
            }
        }
        
    }

    public override void Deserialize(DataStreamReader rdr)
    {
        Team = rdr.ReadInt();
        // The length minus 1 opcode byte and 4 team bytes, divided by 4 bytes per character. For
        // "Ann", 1+4+12 = 17 bytes gives (17-5)/4 = 3.
        int expectedInts = (rdr.Length-5)/4;
        var charBytes = new List<int>();
        for (int i = 0; i < expectedInts; i++)
        {
            // A failed read ends the loop, keeping the characters read so far.
            try
            {
                charBytes.Add(rdr.ReadInt());

            }
            catch(Exception e)
            {
                Debug.Log(e);
                break;
            }

        }

        // With no characters read, PlayerName stays null.
        if(charBytes.Count > 0)
        {
            List<char> charStr = new List<char>();
            foreach(int c in charBytes)
            {
                // Casts each int back to char, the reverse of the widening done by WriteInt(c).
                charStr.Add((char)c);
            }
            PlayerName = string.Join("", charStr.ToArray());
            Debug.Log(Team + " " + PlayerName);
        }


    }

    public override void RecievedOnClient()
    {
        NetUtility.C_SHARENAME?.Invoke(this);
    }

    public override void RecievedOnServer(NetworkConnection con)
    {
        NetUtility.S_SHARENAME?.Invoke(this, con);
    }
}
