using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Windows.Networking;
using Windows.Networking.Sockets;


namespace TelriTra {
	// -- Serves connections on a socket and calls protected abstract
	// -- methods for derived classes to use. The point of this class is
	// -- to make reading and serving packet easier.
	internal abstract class SocketServer : IDisposable {

		private readonly object syncRoot = new object();
		private readonly StreamSocketListener m_listener;
		private readonly ushort m_listenPort;
		private readonly HashSet<StreamSocket> m_sockets;

		public SocketServer(ushort listenPort) {
			m_listener = new StreamSocketListener();
			m_sockets = new HashSet<StreamSocket>();
			m_listenPort = listenPort;
		}

		public async Task<bool> initialize() {
			// -- Handle a connection
			m_listener.ConnectionReceived += listener_ConnectionReceived;
			try {
				// The port number goes in as a service name string; binding binds all local
				// addresses.
				await m_listener.BindServiceNameAsync(m_listenPort.ToString());
			}
			catch (Exception ex) {
				Logger.log(ex, "Listen failed");
				// On a failed bind the handler is detached again, so a later initialize call does
				// not subscribe it twice.
				m_listener.ConnectionReceived -= listener_ConnectionReceived;
				return false;
			}
			string addresses = string.Join(", ",
				findIpAddresses().Select((IPAddress ia) => ia.ToString()).Reverse().ToArray());
			Logger.info("Started to listen on port {0}, the addresses are {1}",
				m_listener.Information.LocalPort, addresses);
			return true;
		}

		protected abstract Task ServeConnection(StreamSocket socket);

		public void Dispose() {
			// The lock keeps the set from changing while it is walked, since handlers add and
			// remove sockets from pool threads.
			lock (syncRoot) {
				foreach (StreamSocket socket in m_sockets) {
					socket.Dispose();
				}
			  }
			  m_listener.Dispose();
		}

		private void listener_ConnectionReceived(StreamSocketListener sender, StreamSocketListenerConnectionReceivedEventArgs args) {
			// -- Handle the connection in another thread so the current one is not blocked
			Task.Run(() => ConnectionReceivedImpl(args.Socket));
		}

		/// <summary>
		/// The socket joins the set before serving so Dispose can close it mid-serve; the finally
		/// always disposes and removes it, even when the handler throws.
		/// </summary>
		private async Task ConnectionReceivedImpl(Windows.Networking.Sockets.StreamSocket socket) {
			try {
				try {
					lock (syncRoot) {
						m_sockets.Add(socket);
					}
					await ServeConnection(socket);
				} catch (Exception ex) {
					Logger.log(ex);
				}
			} finally {
				socket.Dispose();
				lock (syncRoot) {
					m_sockets.Remove(socket);
				}
			}
		}

		/// <summary>
		/// Finds all non-null ip addresses from local hosts.
		/// </summary>
		private static IEnumerable<IPAddress> findIpAddresses() {
			foreach (HostName hostName in Windows.Networking.Connectivity.NetworkInformation.GetHostNames()) {
				// Host names without IP information are skipped, as are names whose display text
				// does not parse as an address.
				if (hostName.IPInformation == null) { continue; }
				IPAddress addr;
				if (!IPAddress.TryParse(hostName.DisplayName, out addr)) { continue; }
				yield return addr;
			}
			yield break;
		}
	}
}
