using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelriTra.Example;
using Xunit;

// The bot listens on one constant port, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelriTra.Tests
{
	// Plays the app for a test: builds the example app, starts the bot as the app does, and talks
	// plain HTTP to it.
	sealed class Bot : IDisposable
	{
		const int Port = 8088;
		static readonly HttpClient s_client = new HttpClient { BaseAddress = new Uri("http://localhost:" + Port), DefaultRequestHeaders = { ConnectionClose = true } };

		public readonly ExampleApp App = new ExampleApp();
		readonly TestBot m_bot = new TestBot();

		public Bot()
		{
			m_bot.AppCreated();
			// The bot starts to listen in the background.
			Stopwatch watch = Stopwatch.StartNew();
			while (!Accepts())
			{
				if (watch.Elapsed > TimeSpan.FromSeconds(10)) throw new TimeoutException("The bot did not start to listen.");
				Thread.Sleep(50);
			}
		}

		public static bool Accepts()
		{
			try
			{
				using (new TcpClient("localhost", Port)) return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		public HttpResponseMessage Send(HttpMethod method, string uri, string body = null)
		{
			HttpRequestMessage request = new HttpRequestMessage(method, uri);
			if (body != null) request.Content = new StringContent(body);
			return s_client.SendAsync(request).Result;
		}

		public static string Text(HttpResponseMessage response) { return response.Content.ReadAsStringAsync().Result; }

		// Posts an action to /json/method and returns its JSON reply.
		public JObject Post(string method, object body)
		{
			return JObject.Parse(Text(Send(HttpMethod.Post, "/json/" + method, JsonConvert.SerializeObject(body))));
		}

		public T Find<T>(string name) { return (T)App.MainPage.FindName(name); }

		public void Dispose() { m_bot.Dispose(); }
	}
}
