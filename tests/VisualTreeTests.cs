/*
 * Starts the bot against the example app and checks two features: the XML dump of the visual tree
 * at /v, and element queries posted to /json/getValue.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Windows.Controls;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TelriTra.Tests
{
	public class VisualTreeTests
	{
		static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
		static readonly XNamespace et = "http://welsarex.com/xmldump";

		[Fact]
		public void DumpsTheVisualTree()
		{
			using (Bot bot = new Bot())
			{
				HttpResponseMessage response = bot.Send(HttpMethod.Get, "/v");
				Assert.Equal("application/xml", response.Content.Headers.ContentType.MediaType);
				XElement root = XElement.Parse(Bot.Text(response));
				// Looks up an element by its x:Name attribute; Single throws if the name is
				// missing or repeated, so each name used here must be unique in the dump.
				Func<string, XElement> named = name => root.Descendants().Single(e => (string)e.Attribute(x + "Name") == name);

				Assert.Equal("PhoneApplicationFrame", root.Name.LocalName);
				Assert.Equal(x.NamespaceName, (string)root.Attribute(XNamespace.Xmlns + "x"));
				Assert.Equal(et.NamespaceName, (string)root.Attribute(XNamespace.Xmlns + "et"));
				XElement ok = named("okButton");
				// Ancestors runs from the parent up to the root, so Reverse lists them root first.
				Assert.Equal(new[] { "PhoneApplicationFrame", "PhoneApplicationPage", "Grid" }, ok.Ancestors().Reverse().Select(e => e.Name.LocalName));
				Assert.Equal("0,0,100,40", (string)ok.Attribute(et + "screenRect"));
				Assert.Equal("OK", (string)ok.Attribute("Content"));
				Assert.Equal("100", (string)ok.Attribute("Width"));
				Assert.Equal("0,0,100,40; corner radius 4 x 4", (string)ok.Attribute("Clip"));
				Assert.Null(ok.Attribute("Visibility"));
				Assert.Null(ok.Attribute("Grid.Row"));
				Assert.Equal("#FF202020", (string)named("layoutRoot").Attribute("Background"));
				Assert.Equal("Ann", (string)named("nameBox").Attribute("Text"));
				Assert.Equal("2", (string)named("nameBox").Attribute("Grid.Row"));
				Assert.Equal("1", (string)named("nextButton").Attribute("Grid.Column"));
			}
		}

		[Fact]
		public void QueriesFindTheirElement()
		{
			using (Bot bot = new Bot())
			{
				// Sets the text on the control itself, so the queries must read the live value,
				// including characters that need escaping inside a query.
				bot.Find<TextBox>("noteBox").Text = "a\"b&c";
				Func<string, JObject> get = query => bot.Post("getValue", new { query });

				Assert.Equal("a\"b&c", (string)get("TextBox")["value"]);
				Assert.Equal("Ann", (string)get("TextBox[1]")["value"]);
				Assert.Equal("Ann", (string)get("TextBox[@x:Name=nameBox]")["value"]);
				// Inside the query the attribute value is XML-escaped, yet it matches the raw
				// text.
				Assert.Equal("a\"b&c", (string)get("TextBox[@Text='a&quot;b&amp;c']")["value"]);
				Assert.Equal("Ann", (string)get("TextBox[@et:screenRect=\"0,0,0,0\"][1]")["value"]);
				JObject invalid = get("TextBox[");
				// A query that fails to parse gives a negative statusCode and a description that
				// names the query.
				Assert.True((int)invalid["statusCode"] < 0);
				Assert.Equal("Invalid query string TextBox[", (string)invalid["statusDescription"]);
			}
		}
	}
}
