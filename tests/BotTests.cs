/*
 * Checks that a started bot serves its pages over HTTP, answers 404 for unknown paths, and stops
 * listening once it is disposed.
 */
using System.Net;
using System.Net.Http;
using Xunit;

namespace TelriTra.Tests
{
	public class BotTests
	{
		[Fact]
		public void ServesItsPagesUntilDisposed()
		{
			using (Bot bot = new Bot())
			{
				HttpResponseMessage index = bot.Send(HttpMethod.Get, "/index.html");
				Assert.Equal(HttpStatusCode.OK, index.StatusCode);
				Assert.Equal("text/html", index.Content.Headers.ContentType.MediaType);
				Assert.Contains("json.html", Bot.Text(index));
				Assert.Equal(HttpStatusCode.OK, bot.Send(HttpMethod.Get, "/favicon.ico").StatusCode);
				Assert.Equal(HttpStatusCode.NotFound, bot.Send(HttpMethod.Get, "/nothing.html").StatusCode);
			}
			// Accepts opens a raw TCP connection, so false here shows that Dispose closed the
			// listener.
			Assert.False(Bot.Accepts());
		}
	}
}
