// The stand-in for the game's servers: one client's TCP link to the game or chat port, framed as the game's
// SocketChannel speaks. From the client: a 6-character command, its payload, then NUL ('\0'), UTF-8. To the
// client: a frame, a 4-byte little-endian length, then the UTF-8 body "<9-digit code><content>"; the answer to
// the heartbeat (01PING) is the body "_pong", which Serve sends itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

public class Link
{
    readonly TcpClient client;
    readonly Stream stream;
    readonly object sendGate = new object();

    public Link(TcpClient client)
    {
        this.client = client;
        stream = client.GetStream();
    }

    // Reads commands until the client goes, handing each (command, payload) to handle; then closes the link.
    public void Serve(Action<string, string> handle)
    {
        var bytes = new List<byte>();
        var buffer = new byte[4096];
        try
        {
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (buffer[i] != 0)
                    {
                        bytes.Add(buffer[i]);
                        continue;
                    }
                    string text = Encoding.UTF8.GetString(bytes.ToArray());
                    bytes.Clear();
                    if (text.Length < 6) continue;
                    string command = text.Substring(0, 6);
                    if (command == "01PING") Write("_pong");
                    else handle(command, text.Substring(6));
                }
            }
        }
        catch (Exception e)
        {
            if (!(e is IOException || e is ObjectDisposedException)) Console.WriteLine("[server] link: " + e);
        }
        Close();
    }

    // A message with its code (the bare event id) and content.
    public void Send(int code, string content)
    {
        Write(code.ToString("D9", CultureInfo.InvariantCulture) + content);
    }

    public void Close()
    {
        try { client.Close(); } catch (Exception) { }
    }

    void Write(string body)
    {
        byte[] data = Encoding.UTF8.GetBytes(body);
        lock (sendGate)
        {
            try
            {
                stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                stream.Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException)) throw;
            }
        }
    }
}
