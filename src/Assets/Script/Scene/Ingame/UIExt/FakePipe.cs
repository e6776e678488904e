using System;
using System.Collections.Generic;
using System.Threading;

// An in-process stand-in for named pipes, joining the offline LocalGameServer to OfflineGameProxy.
// A ServerPipe is found by its name; a ClientPipe of that name connects to it. Messages keep their
// bounds: each Read returns what one Write of the other side gave. Read blocks until a message comes;
// a server's Read returns null once it is closed, a client's, once it or its server is closed (after the
// messages already sent), blocks until its reader is aborted (OfflineGameProxy reads until Disconnect).
namespace FakePipe
{
    // A blocking queue of whole messages.
    internal class MessageQueue
    {
        private Queue<byte[]> _messages = new Queue<byte[]>();
        private bool _closed;

        public void Put(byte[] message)
        {
            lock (this)
            {
                if (_closed)
                {
                    return;
                }
                _messages.Enqueue(message);
                Monitor.PulseAll(this);
            }
        }

        // Blocks until a message comes; null once closed and empty.
        public byte[] Take()
        {
            lock (this)
            {
                while (_messages.Count == 0 && !_closed)
                {
                    Monitor.Wait(this);
                }
                return _messages.Count > 0 ? _messages.Dequeue() : null;
            }
        }

        public bool IsClosed
        {
            get { lock (this) { return _closed; } }
        }

        public void Close(bool dropMessages)
        {
            lock (this)
            {
                _closed = true;
                if (dropMessages)
                {
                    _messages.Clear();
                }
                Monitor.PulseAll(this);
            }
        }
    }

    public class ServerPipe
    {
        // Open servers by name. Also the lock (and monitor) for every connection change.
        internal static Dictionary<string, ServerPipe> servers = new Dictionary<string, ServerPipe>();

        private string _name;
        private MessageQueue _fromClients = new MessageQueue();
        private ClientPipe _client;
        private bool _hasConnection;
        private bool _closed;

        /// <param name="pipeName">The name clients connect to.</param>
        /// <param name="bufferSize">Kept for the named-pipe signature; messages are queued whole, without limit.</param>
        public ServerPipe(string pipeName, int bufferSize = 1024)
        {
            _name = pipeName;
            lock (servers)
            {
                servers[_name] = this;
                Monitor.PulseAll(servers);
            }
        }

        /// <summary>
        /// Blocks until a client has connected (or the pipe is closed).
        /// </summary>
        public void WaitForConnection()
        {
            lock (servers)
            {
                while (!_hasConnection && !_closed)
                {
                    Monitor.Wait(servers);
                }
            }
        }

        /// <summary>
        /// The next message from the client. Blocks; a client leaving does not end it, a new one may
        /// connect. Returns null once this pipe is closed.
        /// </summary>
        public byte[] Read()
        {
            return _fromClients.Take();
        }

        /// <summary>
        /// Sends one message to the connected client; dropped when none is connected.
        /// </summary>
        public void Write(byte[] data)
        {
            ClientPipe client;
            lock (servers)
            {
                client = _closed ? null : _client;
            }
            if (client != null && data != null)
            {
                client.Deliver((byte[])data.Clone());
            }
        }

        public void Close()
        {
            ClientPipe client;
            lock (servers)
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;
                ServerPipe registered;
                if (servers.TryGetValue(_name, out registered) && registered == this)
                {
                    servers.Remove(_name);
                }
                client = _client;
                _client = null;
                Monitor.PulseAll(servers);
            }
            _fromClients.Close(true);
            if (client != null)
            {
                client.OnServerClosed(this);
            }
        }

        // Called under the servers lock. A newer client takes the place of the one before.
        internal ClientPipe Attach(ClientPipe client)
        {
            ClientPipe previous = _client;
            _client = client;
            _hasConnection = true;
            Monitor.PulseAll(servers);
            return previous == client ? null : previous;
        }

        // Called under the servers lock.
        internal void Detach(ClientPipe client)
        {
            if (_client == client)
            {
                _client = null;
            }
        }

        internal void Deliver(byte[] message)
        {
            _fromClients.Put(message);
        }
    }

    public class ClientPipe
    {
        private const int CONNECT_TIME_OUT = 5000;  //unit: ms, the server may still be starting

        private string _name;
        private MessageQueue _fromServer = new MessageQueue();
        private ServerPipe _server;

        public ClientPipe(string pipeName = "Game_Pipe_Server")
        {
            _name = pipeName;
        }

        /// <summary>
        /// Connects to the server of this name, waiting a little for it to open.
        /// </summary>
        /// <returns>true when connected.</returns>
        public bool Connect()
        {
            ServerPipe server;
            ClientPipe replaced;
            lock (ServerPipe.servers)
            {
                if (_server != null)
                {
                    return true;
                }

                DateTime deadline = DateTime.UtcNow.AddMilliseconds(CONNECT_TIME_OUT);
                while (!ServerPipe.servers.TryGetValue(_name, out server))
                {
                    int wait = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (wait <= 0)
                    {
                        return false;
                    }
                    Monitor.Wait(ServerPipe.servers, wait);
                }

                // After a Close the pipe may connect again, with a fresh queue.
                if (_fromServer.IsClosed)
                {
                    _fromServer = new MessageQueue();
                }
                _server = server;
                replaced = server.Attach(this);
            }
            if (replaced != null)
            {
                replaced.OnServerClosed(server);
            }
            return true;
        }

        /// <summary>
        /// The next message from the server. Blocks; once this pipe or its server is closed, until the reader is aborted.
        /// </summary>
        public byte[] Read()
        {
            MessageQueue queue;
            lock (ServerPipe.servers)
            {
                queue = _fromServer;
            }
            byte[] message = queue.Take();
            if (message == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            return message;
        }

        /// <summary>
        /// Sends one message to the server; dropped when not connected.
        /// </summary>
        public void Write(byte[] data)
        {
            ServerPipe server;
            lock (ServerPipe.servers)
            {
                server = _server;
            }
            if (server != null && data != null)
            {
                server.Deliver((byte[])data.Clone());
            }
        }

        public void Close()
        {
            MessageQueue queue;
            lock (ServerPipe.servers)
            {
                if (_server != null)
                {
                    _server.Detach(this);
                    _server = null;
                }
                queue = _fromServer;
            }
            queue.Close(true);
        }

        internal void Deliver(byte[] message)
        {
            MessageQueue queue;
            lock (ServerPipe.servers)
            {
                queue = _fromServer;
            }
            queue.Put(message);
        }

        // The server went away: what it sent is still read, then Read returns null.
        internal void OnServerClosed(ServerPipe server)
        {
            MessageQueue queue;
            lock (ServerPipe.servers)
            {
                if (_server != server)
                {
                    return;
                }
                _server = null;
                queue = _fromServer;
            }
            queue.Close(false);
        }
    }
}
