/*
 * Drives the example app through the bot's HTTP interface and checks both the JSON replies and the
 * app's state afterwards. Each test creates a Bot and disposes it at its end; Post sends a command
 * by name with an object as its JSON body and returns the parsed reply, Send sends a raw request
 * and returns the HTTP response, and Find returns a control by its name for direct inspection. A
 * reply's statusCode is 0 on success and negative on failure, with the reason in
 * statusDescription, while malformed requests get an HTTP 500 with a message in the body.
 */
using System.Net;
using System.Net.Http;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TelriTra.Tests
{
	public class ActionTests
	{
		static int status(JObject reply) { return (int)reply["statusCode"]; }

		[Fact]
		public void PushButtonClicksOnce()
		{
			using (Bot bot = new Bot())
			{
				int clicks = 0;
				bot.Find<Button>("okButton").Click += (sender, e) => clicks++;
				Assert.Equal(0, status(bot.Post("pushButton", new { query = "Button[@x:Name=okButton]" })));
				Assert.Equal(1, clicks);
			}
		}

		[Fact]
		public void SetValuePushesTheBindingAndSetsThePassword()
		{
			using (Bot bot = new Bot())
			{
				bot.Post("setValue", new { query = "TextBox[@x:Name=nameBox]", newValue = "Bob" });
				bot.Post("setValue", new { query = "PasswordBox", newValue = "hunter2" });
				// The stub's SetValue never writes to a binding source, so Bob reaches the Contact
				// only if setValue also pushes the binding to its source.
				Assert.Equal("Bob", bot.App.Contact.Name);
				Assert.Equal("hunter2", bot.Find<PasswordBox>("passwordBox").Password);
			}
		}

		[Fact]
		public void GetValueReadsTextAndPassword()
		{
			using (Bot bot = new Bot())
			{
				Assert.Equal("hello", (string)bot.Post("getValue", new { query = "TextBox" })["value"]);
				// The password peer's Value is always empty, so getting secret back shows that
				// getValue reads the Password itself.
				Assert.Equal("secret", (string)bot.Post("getValue", new { query = "PasswordBox" })["value"]);
			}
		}

		[Fact]
		public void AppendValueAppliesBackspaces()
		{
			using (Bot bot = new Bot())
			{
				// On noteBox's hello, the two backspaces remove lo, leaving hel, and p! then makes
				// help!.
				bot.Post("appendValue", new { query = "TextBox", value = "\b\bp!" });
				// Six backspaces delete "secret"; the seventh, at the start, deletes only itself.
				bot.Post("appendValue", new { query = "PasswordBox", value = "\b\b\b\b\b\b\bx" });
				Assert.Equal("help!", bot.Find<TextBox>("noteBox").Text);
				Assert.Equal("x", bot.Find<PasswordBox>("passwordBox").Password);
			}
		}

		[Fact]
		public void ClickTapsButtonsAndFocusesFields()
		{
			using (Bot bot = new Bot())
			{
				int clicks = 0;
				bot.Find<Button>("okButton").Click += (sender, e) => clicks++;
				bot.Post("click", new { query = "Button" });
				Assert.Equal(1, clicks);
				foreach (string query in new[] { "TextBox", "PasswordBox", "ComboBox" })
				{
					Assert.Equal(0, status(bot.Post("click", new { query })));
					// A click on a field or on the ComboBox must focus it: the focused element's
					// type name has to equal the query.
					Assert.Equal(query, FocusManager.GetFocusedElement().GetType().Name);
				}
			}
		}

		[Fact]
		public void ClickPicksAnItemOfAListPicker()
		{
			using (Bot bot = new Bot())
			{
				bot.Post("click", new { query = "ListPicker" });
				// Clicking the picker navigates to its ListPickerPage; picking an item must bring
				// the frame back to MainPage, since the picker takes the item only when that page
				// is left.
				Assert.IsType<ListPickerPage>(bot.App.Frame.Content);
				bot.Post("click", new { query = "ListBoxItem[@Content=Large]" });
				Assert.Same(bot.App.MainPage, bot.App.Frame.Content);
				Assert.Equal("Large", bot.Find<ListPicker>("sizePicker").SelectedItem);
			}
		}

		[Fact]
		public void GoBackShowsThePreviousPage()
		{
			using (Bot bot = new Bot())
			{
				// MainPage was the first page shown, so the back stack is empty and goBack fails.
				JObject nowhere = bot.Post("goBack", new { });
				Assert.True(status(nowhere) < 0);
				Assert.Equal("CanGoBack property of the main frame is false.", (string)nowhere["statusDescription"]);
				bot.Post("pushButton", new { query = "Button[@x:Name=nextButton]" });
				Assert.NotSame(bot.App.MainPage, bot.App.Frame.Content);
				Assert.Equal(0, status(bot.Post("goBack", new { })));
				Assert.Same(bot.App.MainPage, bot.App.Frame.Content);
			}
		}

		[Fact]
		public void BadRequestsAnswerServerErrors()
		{
			using (Bot bot = new Bot())
			{
				HttpResponseMessage get = bot.Send(HttpMethod.Get, "/json/pushButton");
				HttpResponseMessage empty = bot.Send(HttpMethod.Post, "/json/pushButton");
				HttpResponseMessage unknown = bot.Send(HttpMethod.Post, "/json/nope", "{}");
				Assert.Equal(HttpStatusCode.InternalServerError, get.StatusCode);
				Assert.Contains("Only the POST HTTP verb is supported.", Bot.Text(get));
				Assert.Equal(HttpStatusCode.InternalServerError, empty.StatusCode);
				Assert.Contains("The request has no body.", Bot.Text(empty));
				Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
				Assert.Contains("Unknown request.", Bot.Text(unknown));
			}
		}

		[Fact]
		public void ABodyLargerThanTheReadBufferArrivesWhole()
		{
			using (Bot bot = new Bot())
			{
				// A 5000-character body must reach the command whole, however many reads the
				// server needs for it.
				string text = new string('x', 5000);
				bot.Post("setValue", new { query = "TextBox", newValue = text });
				Assert.Equal(text, bot.Find<TextBox>("noteBox").Text);
			}
		}

		// A TextBox named noteBox follows the Buttons: the filter rejects it, and its name must not
		// match the Button query.
		[Fact]
		public void AQueryDoesNotMatchARejectedElement()
		{
			using (Bot bot = new Bot())
			{
				JObject reply = bot.Post("pushButton", new { query = "Button[@x:Name=noteBox]" });
				Assert.True(status(reply) < 0);
				Assert.Equal("The query \"Button[@x:Name=noteBox]\" returned no suitable elements", (string)reply["statusDescription"]);
			}
		}
	}
}
