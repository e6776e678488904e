using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// TCP client for SocketChannel.
/// connect() returns at once: a background thread connects, then reads. Whatever happens (connected,
/// data, disconnected, connect failed) is queued and handed to the BGISocket only from onUpdate(),
/// which the owner calls every frame on the main thread.
/// Data is handed over one frame at a time (4-byte little-endian length, then the body, as the servers
/// send).
/// sendString() writes the string's UTF-8 bytes exactly as given (the caller adds the trailing NUL).
/// </summary>
public class BGSocket
{
	public string socketName = "BGSocket";

	private const int READ_BUFFER_SIZE = 16 * 1024;

	private enum EventType
	{
		CONNECTED,
		DATA,
		DISCONNECTED,
		CONNECT_FAIL
	}

	private class SocketEvent
	{
		public EventType type;
		public byte[] data;

		public SocketEvent(EventType type, byte[] data)
		{
			this.type = type;
			this.data = data;
		}
	}

	// One connection attempt and, if it succeeds, the connection itself.
	private class Connection
	{
		public Socket socket;
		public bool connected;
		public bool ended;
	}

	private BGISocket _listener;
	private readonly object _lock = new object();
	private readonly object _sendLock = new object();
	private Queue<SocketEvent> _events = new Queue<SocketEvent>();
	private Connection _connection;
	private bool _released;

	public BGSocket(BGISocket listener)
	{
		_listener = listener;
	}

	public bool Connected
	{
		get
		{
			lock (_lock)
			{
				// End sets ended without clearing connected, so both flags are needed.
				return _connection != null && _connection.connected && !_connection.ended;
			}
		}
	}

	/// <summary>
	/// Starts connecting in the background. A connection still open is closed first.
	/// Reports socketConnected or socketConnectFail later, through onUpdate.
	/// </summary>
	public void connect(string host, int port)
	{
		Connection connection = new Connection();
		Connection previous;
		lock (_lock)
		{
			if (_released)
			{
				return;
			}
			// The swap happens under the lock before the old connection is ended. The old
			// connection's final event is then queued ahead of anything the new thread posts.
			previous = _connection;
			_connection = connection;
		}
		if (previous != null)
		{
			End(previous);
		}

		Thread thread = new Thread(() => Run(connection, host, port));
		thread.IsBackground = true;
		thread.Name = "BGSocket(" + socketName + ")";
		thread.Start();
	}

	/// <summary>
	/// Closes the connection (or stops the attempt). Reports scoketDiconnected (or socketConnectFail when
	/// it was not connected yet) later, through onUpdate.
	/// </summary>
	public void disconnect()
	{
		Connection connection;
		lock (_lock)
		{
			connection = _connection;
		}
		if (connection != null)
		{
			End(connection);
		}
	}

	/// <summary>
	/// Closes everything and forgets the listener: nothing is reported any more.
	/// </summary>
	public void release()
	{
		Connection connection;
		lock (_lock)
		{
			// Post checks this flag under the same lock, so nothing reaches the queue after
			// release.
			_released = true;
			_listener = null;
			_events.Clear();
			connection = _connection;
			_connection = null;
		}
		if (connection != null)
		{
			End(connection);
		}
	}

	/// <summary>
	/// Sends the UTF-8 bytes of str. Any thread may call it.
	/// </summary>
	public void sendString(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return;
		}
		Connection connection;
		lock (_lock)
		{
			connection = _connection;
		}
		// A connection still connecting counts as not connected, and nothing is buffered for it.
		if (connection == null || !connection.connected || connection.ended)
		{
			Log.Error(socketName + " is not connected, can not send: " + str);
			return;
		}

		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
		try
		{
			// One string may need several Send calls; this lock keeps concurrent senders' bytes
			// from interleaving.
			lock (_sendLock)
			{
				int sent = 0;
				while (sent < bytes.Length)
				{
					// Send may accept fewer bytes than asked, so the loop continues until all are
					// written.
					sent += connection.socket.Send(bytes, sent, bytes.Length - sent, SocketFlags.None);
				}
			}
		}
		catch (Exception e)
		{
			Log.Error(socketName + " send failed: " + e.Message);
			// A failed send ends the connection, which queues DISCONNECTED.
			End(connection);
		}
	}

	/// <summary>
	/// Hands the queued events to the listener. Call it every frame on the main thread.
	/// </summary>
	public void onUpdate(float deltaTime)
	{
		while (true)
		{
			SocketEvent socketEvent;
			BGISocket listener;
			lock (_lock)
			{
				// A callback may release this socket; then the rest is dropped.
				if (_released || _events.Count == 0)
				{
					return;
				}
				socketEvent = _events.Dequeue();
				listener = _listener;
			}
			// With no listener the event is still dequeued, so it is dropped rather than kept.
			if (listener == null)
			{
				continue;
			}

			// A throwing callback is logged, so the remaining events of this frame are still
			// delivered.
			try
			{
				switch (socketEvent.type)
				{
				case EventType.CONNECTED:
					listener.socketConnected();
					break;
				case EventType.DATA:
					listener.receiveData(socketEvent.data);
					break;
				case EventType.DISCONNECTED:
					listener.scoketDiconnected();
					break;
				case EventType.CONNECT_FAIL:
					listener.socketConnectFail();
					break;
				}
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
		}
	}

	#region background thread

	private void Run(Connection connection, string host, int port)
	{
		// connected is still false here, so End reports CONNECT_FAIL.
		if (!Connect(connection, host, port))
		{
			End(connection);
			return;
		}

		// connected is set and CONNECTED posted under the lock End takes. Either End sees
		// connected and posts DISCONNECTED, or it ran first and already posted CONNECT_FAIL.
		lock (_lock)
		{
			if (connection.ended)
			{
				return;
			}
			connection.connected = true;
			Post(connection, EventType.CONNECTED, null);
		}

		byte[] buffer = new byte[READ_BUFFER_SIZE];
		byte[] pending = new byte[0];
		try
		{
			while (true)
			{
				int read = connection.socket.Receive(buffer);
				// Receive returns 0 when the peer closes the connection.
				if (read <= 0)
				{
					break;
				}
				// pending holds the unfinished frame from earlier reads. For example, 3 left over
				// plus 10 read gives 13; a first header of 5 posts 9 bytes and keeps 4.
				pending = Concat(pending, buffer, read);
				pending = PostWholeFrames(connection, pending);
			}
		}
		catch (Exception e)
		{
			// Once End has closed the socket, the blocked Receive is expected to throw, so only
			// other stops are logged.
			if (!connection.ended)
			{
				Log.Debug(socketName + " read stopped: " + e.Message);
			}
		}
		End(connection);
	}

	private bool Connect(Connection connection, string host, int port)
	{
		IPAddress[] addresses;
		try
		{
			addresses = Dns.GetHostAddresses(host);
		}
		catch (Exception e)
		{
			Log.Error(socketName + " can not resolve " + host + ": " + e.Message);
			return false;
		}

		// Each resolved address is tried in turn. The first success wins, and if every address
		// fails the result is false.
		foreach (IPAddress address in addresses)
		{
			Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			// The socket is published under the lock, so End can close the socket this thread is
			// blocked connecting on.
			lock (_lock)
			{
				if (connection.ended)
				{
					socket.Close();
					return false;
				}
				connection.socket = socket;
			}
			try
			{
				socket.NoDelay = true;
				socket.Connect(address, port);
				return true;
			}
			catch (Exception e)
			{
				Log.Debug(socketName + " can not connect to " + address + ":" + port + ": " + e.Message);
				socket.Close();
			}
		}
		return false;
	}

	// Queues every complete frame at the start of data and returns what is left.
	private byte[] PostWholeFrames(Connection connection, byte[] data)
	{
		int offset = 0;
		while (data.Length - offset >= 4)
		{
			int bodyLength = BitConverter.ToInt32(data, offset);
			// The upper bound keeps bodyLength + 4 from overflowing int.
			if (bodyLength < 0 || bodyLength > int.MaxValue - 4)
			{
				// Not a frame: hand the rest over as it is, SocketChannel reports it.
				Post(connection, EventType.DATA, SubArray(data, offset, data.Length - offset));
				return new byte[0];
			}
			if (data.Length - offset - 4 < bodyLength)
			{
				break;
			}
			// The posted frame keeps its 4-byte header: a header of 6 posts 10 bytes and moves
			// offset by 10.
			Post(connection, EventType.DATA, SubArray(data, offset, bodyLength + 4));
			offset += bodyLength + 4;
		}
		return SubArray(data, offset, data.Length - offset);
	}

	#endregion

	// Closes the connection once, and queues its last event.
	private void End(Connection connection)
	{
		Socket socket;
		lock (_lock)
		{
			// End can be reached from the reader, a failed send, disconnect, connect and release.
			// Only the first call posts the final event and closes the socket.
			if (connection.ended)
			{
				return;
			}
			connection.ended = true;
			socket = connection.socket;
			Post(connection, connection.connected ? EventType.DISCONNECTED : EventType.CONNECT_FAIL, null);
		}
		if (socket != null)
		{
			try
			{
				// Shutdown is only tried on an established connection, and its failure is ignored
				// because Close follows anyway.
				if (connection.connected)
				{
					socket.Shutdown(SocketShutdown.Both);
				}
			}
			catch (Exception)
			{
			}
			socket.Close();
		}
	}

	private void Post(Connection connection, EventType type, byte[] data)
	{
		lock (_lock)
		{
			if (_released)
			{
				return;
			}
			// Data of a connection already ended is not passed on.
			if (type == EventType.DATA && connection.ended)
			{
				return;
			}
			_events.Enqueue(new SocketEvent(type, data));
		}
	}

	private static byte[] Concat(byte[] head, byte[] tail, int tailLength)
	{
		byte[] result = new byte[head.Length + tailLength];
		Array.Copy(head, 0, result, 0, head.Length);
		Array.Copy(tail, 0, result, head.Length, tailLength);
		return result;
	}

	private static byte[] SubArray(byte[] source, int start, int length)
	{
		byte[] result = new byte[length];
		Array.Copy(source, start, result, 0, length);
		return result;
	}
}
