/*
 * Accepts HTTP connections on a fixed port through SocketServer, reads a minimal request into
 * HttpRequest and passes it, with the output stream, to an iRawWebHandler. WebApplication is that
 * handler. It sends "/v" to an XML dump of the visual tree and "/json/" paths to JsonRpc. A short
 * list of file names goes to HttpResponse.serveResource, and everything else gets a 404. Its
 * constructor starts the listener in the background, and Dispose hands off to the listener's
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Windows.Networking.Sockets;

namespace TelriTra.Web
{
	enum eRequestMethod : byte
	{
		GET,
		POST
	}

	interface iRawWebHandler
	{
		Task serveRequest( HttpRequest request, Stream response );
	}

	/// <summary>
	/// Serves HTTP on a constant port and hands each request, with the connection's output
	/// stream, to the handler.
	/// </summary>
	class HttpListener : SocketServer
	{
		/// <summary>
		/// Passed to the base constructor, so every instance listens on this same port.
		/// </summary>
		public const ushort port = 8088;

		public HttpListener( iRawWebHandler handler )
			: base( port )
		{
			m_handler = handler;
		}

		/// <summary>
		/// One request a connection: the request line, the headers, then a body of Content-Length
		/// bytes. The socket is closed once the handler has answered.
		/// </summary>
		protected override async Task ServeConnection( StreamSocket socket )
		{
			using ( HttpStreamReader reader = new HttpStreamReader( socket ) )
			using ( Stream response = socket.OutputStream.AsStreamForWrite() )
			{
				// For example "POST /json/click HTTP/1.1".
				string[] requestLine = ( await reader.ReadLineAsync() ).Split( ' ' );
				HttpRequest request = new HttpRequest();
				// Only the exact text GET or POST parses; any other method, or "get" in lower
				// case, makes Enum.Parse throw before the handler is called.
				request.method = (eRequestMethod)Enum.Parse( typeof( eRequestMethod ), requestLine[ 0 ] );
				request.requestUri = requestLine[ 1 ];

				int contentLength = 0;
				string header;
				// The headers end at the first empty line, and the body follows it.
				while ( ( header = await reader.ReadLineAsync() ).Length > 0 )
				{
					int colon = header.IndexOf( ':' );
					// The name is trimmed and compared without case, so "content-length : 42"
					// counts; int.Parse accepts the spaces around " 42". Without the header the
					// body is read as zero bytes.
					if ( colon > 0 && header.Substring( 0, colon ).Trim().Equals( "Content-Length", StringComparison.OrdinalIgnoreCase ) )
						contentLength = int.Parse( header.Substring( colon + 1 ) );
				}
				request.body = await reader.readBytesAsync( contentLength );

				await m_handler.serveRequest( request, response );
			}
		}

		readonly iRawWebHandler m_handler;
	}

	class WebApplication : iRawWebHandler, IDisposable
	{
		public WebApplication()
		{
			m_listener = new HttpListener( this );
			m_json = new JsonRpc();

			// The constructor returns without waiting for the listener to be set up.
			Task.Run( () => m_listener.initialize() );
		}

		public void Dispose()
		{
			m_listener.Dispose();
		}

		async Task iRawWebHandler.serveRequest( HttpRequest request, Stream response )
		{
			Debug.WriteLine( "{0} {1}", request.method.ToString().ToUpper(), request.requestUri );

			// Exact match, so "/v/" or "/v?a=1" go to the static lookup and get a 404.
			if ( request.requestUri == "/v" )
			{
				await HttpResponse.serveDynamic( response, dumpVisualTree, "application/xml" );
			}
			else if ( request.requestUri.StartsWith( "/json/" ) )
			{
				// The lambda captures request, so JsonRpc sees the URI and body.
				await HttpResponse.serveDynamic( response, stm => m_json.call( request, stm )
					, "application/json" );
			}
			else if ( request.requestUri.StartsWith( "/" ) )
			{
				// "/logo.jpg" becomes the key "logo.jpg"; the dictionary compares
				// case-sensitively, so "/Logo.jpg" gets a 404.
				string relPath = request.requestUri.Substring( 1 );
				string mimeType;

				if ( s_staticContent.TryGetValue( relPath, out mimeType ) )
				{
					await HttpResponse.serveResource( response, relPath, mimeType );
				}
				else // it's a bird! It's a plane! It's a 404!
				{
					await HttpResponse.http404( response );
				}
			}
			else
			{
				await HttpResponse.http404( response );
			}
		}

		async Task dumpVisualTree( Stream dest )
		{
			// UI objects belong to the GUI thread, so the writer runs there.
			await Global.runOnGuiThread( () =>
				{
					VisualTree.VisualTreeXmlWriter.Write( dest );
					return true;
				} );
		}

		readonly HttpListener	m_listener;
		readonly JsonRpc		m_json;

		/// <summary>
		/// Only these names can be served as files, each with its Content-Type.
		/// </summary>
		static readonly Dictionary<string, string> s_staticContent = new Dictionary<string, string>()
		{
			{ "index.html", "text/html" },
			{ "json.html", "text/html" },
			{ "logo.jpg", "image/jpeg" },
			{ "favicon.ico", "image/x-icon" }
		};
	}
}
