// A working replacement of the phone's WinRT socket API (Windows.Networking), doing the real work over
// System.Net.Sockets: it listens, accepts, streams both ways and closes.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
	public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Storage.Streams
{
	public interface IInputStream { }

	public interface IOutputStream { }

	// One direction of a connected socket.
	sealed class SocketStream : IInputStream, IOutputStream
	{
		internal readonly System.IO.Stream m_stream;

		internal SocketStream(Socket socket) { m_stream = new NetworkStream(socket, false); }
	}
}

namespace System.IO
{
	public static class WindowsRuntimeStreamExtensions
	{
		/// <summary>
		/// The network stream itself is returned, unbuffered, where the library wraps the WinRT
		/// stream in a buffered adapter.
		/// </summary>
		public static Stream AsStreamForRead(this IInputStream stream) { return ((SocketStream)stream).m_stream; }

		public static Stream AsStreamForWrite(this IOutputStream stream) { return ((SocketStream)stream).m_stream; }
	}
}

namespace Windows.Networking
{
	public sealed class HostName
	{
		internal HostName(string displayName, Connectivity.IPInformation ipInformation)
		{
			DisplayName = displayName;
			IPInformation = ipInformation;
		}

		public string DisplayName { get; }
		public Connectivity.IPInformation IPInformation { get; }
	}
}

namespace Windows.Networking.Connectivity
{
	public sealed class IPInformation { }

	public static class NetworkInformation
	{
		// This machine's addresses, one host name each.
		public static IReadOnlyList<HostName> GetHostNames()
		{
			List<HostName> names = new List<HostName>();
			foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
				foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
					names.Add(new HostName(address.Address.ToString(), new IPInformation()));
			return names;
		}
	}
}

namespace Windows.Networking.Sockets
{
	public sealed class StreamSocket : IDisposable
	{
		readonly Socket m_socket;

		internal StreamSocket(Socket socket)
		{
			m_socket = socket;
			InputStream = new SocketStream(socket);
			OutputStream = new SocketStream(socket);
		}

		public IInputStream InputStream { get; }
		public IOutputStream OutputStream { get; }

		public void Dispose() { m_socket.Dispose(); }
	}

	public sealed class StreamSocketListenerConnectionReceivedEventArgs
	{
		internal StreamSocketListenerConnectionReceivedEventArgs(StreamSocket socket) { Socket = socket; }

		public StreamSocket Socket { get; }
	}

	public sealed class StreamSocketListenerInformation
	{
		internal StreamSocketListenerInformation(string localPort) { LocalPort = localPort; }

		public string LocalPort { get; }
	}

	public sealed class StreamSocketListener : IDisposable
	{
		TcpListener m_listener;
		bool m_disposed;

		public event TypedEventHandler<StreamSocketListener, StreamSocketListenerConnectionReceivedEventArgs> ConnectionReceived;

		public StreamSocketListenerInformation Information { get; private set; }

		// Binds all local addresses on the port, then accepts connections until it is disposed.
		public Task BindServiceNameAsync(string localServiceName)
		{
			if (m_disposed) throw new ObjectDisposedException(nameof(StreamSocketListener));
			// Only a port number is accepted here, and "0" picks a free port that Information then
			// reports; WinRT also takes a service name, and an empty string for a system-chosen
			// port, both of which int.Parse rejects here.
			m_listener = TcpListener.Create(int.Parse(localServiceName));
			m_listener.Start();
			Information = new StreamSocketListenerInformation(((IPEndPoint)m_listener.LocalEndpoint).Port.ToString());
			Task.Run(accept);
			return Task.CompletedTask;
		}

		async Task accept()
		{
			while (true)
			{
				Socket socket;
				try
				{
					socket = await m_listener.AcceptSocketAsync();
				}
				catch (Exception) when (m_disposed)
				{
					return;
				}
				ConnectionReceived?.Invoke(this, new StreamSocketListenerConnectionReceivedEventArgs(new StreamSocket(socket)));
			}
		}

		public void Dispose()
		{
			m_disposed = true;
			if (m_listener != null) m_listener.Stop();
		}
	}
}
