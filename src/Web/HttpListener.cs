using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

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

	class WebApplication : iRawWebHandler, IDisposable
	{
		public WebApplication()
		{
			m_listener = new HttpListener( this );
			m_json = new JsonRpc();

			Task.Run( () => m_listener.initialize() );
		}

		public void Dispose()
		{
			m_listener.Dispose();
		}

		async Task iRawWebHandler.serveRequest( HttpRequest request, Stream response )
		{
			Debug.WriteLine( "{0} {1}", request.method.ToString().ToUpper(), request.requestUri );

			if ( request.requestUri == "/v" )
			{
				await HttpResponse.serveDynamic( response, dumpVisualTree, "application/xml" );
			}
			else if ( request.requestUri.StartsWith( "/json/" ) )
			{
				await HttpResponse.serveDynamic( response, stm => m_json.call( request, stm )
					, "application/json" );
			}
			else if ( request.requestUri.StartsWith( "/" ) )
			{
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
			await Global.runOnGuiThread( () =>
				{
					VisualTree.VisualTreeXmlWriter.Write( dest );
					return true;
				} );
		}

		readonly HttpListener	m_listener;
		readonly JsonRpc		m_json;

		static readonly Dictionary<string, string> s_staticContent = new Dictionary<string, string>()
		{
			{ "index.html", "text/html" },
			{ "json.html", "text/html" },
			{ "logo.jpg", "image/jpeg" },
			{ "favicon.ico", "image/x-icon" }
		};
	}
}
