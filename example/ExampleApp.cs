// Plays the phone app's part and no more: an Application whose root frame shows a page of named
// controls, a console trace listener so that the bot's log shows, then the bot, until it is stopped.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace TelriTra.Example
{
	public class Contact
	{
		public string Name { get; set; }
	}

	/// <summary>
	/// Creating it is enough for the bot to find the UI: Global.findRootVisual reads
	/// Application.Current.RootVisual, which this constructor sets to the frame as its last step.
	/// </summary>
	public class ExampleApp : Application
	{
		public readonly PhoneApplicationFrame Frame = new PhoneApplicationFrame();
		public readonly PhoneApplicationPage MainPage = new PhoneApplicationPage { Name = "mainPage" };
		/// <summary>
		/// Bound to nameBox, so a value the tester sets in that box can be checked here once it has
		/// been written back through the binding.
		/// </summary>
		public readonly Contact Contact = new Contact { Name = "Ann" };

		public ExampleApp()
		{
			Grid grid = new Grid { Name = "layoutRoot", Background = new SolidColorBrush(Color.FromArgb(255, 32, 32, 32)) };
			Button okButton = new Button { Name = "okButton", Content = "OK", Width = 100, Height = 40 };
			okButton.Clip = new RectangleGeometry { Rect = new Rect(0, 0, 100, 40), RadiusX = 4, RadiusY = 4 };
			okButton.Click += (sender, e) => Console.WriteLine("OK was pushed");
			Button nextButton = new Button { Name = "nextButton", Content = "Next" };
			// Each push shows a fresh page and leaves MainPage on the frame's back stack, which is
			// what lets a later goBack succeed.
			nextButton.Click += (sender, e) => Frame.Navigate(new PhoneApplicationPage { Name = "secondPage" });
			TextBox nameBox = new TextBox { Name = "nameBox" };
			nameBox.SetBinding(TextBox.TextProperty, new Binding("Name") { Source = Contact });
			ListBox colourList = new ListBox { Name = "colourList", Items = { "Red", "Green", "Blue" } };
			ListPicker sizePicker = new ListPicker { Name = "sizePicker", Items = { "Small", "Medium", "Large" }, SelectedItem = "Small" };
			ComboBox fruitBox = new ComboBox { Name = "fruitBox", Items = { "Apple", "Pear" } };

			place(grid, okButton, 0, 0);
			place(grid, nextButton, 0, 1);
			// noteBox is added before nameBox among the grid's children, and the tests that query
			// a bare TextBox expect noteBox.
			place(grid, new TextBox { Name = "noteBox", Text = "hello" }, 1, 0);
			place(grid, nameBox, 2, 0);
			place(grid, new PasswordBox { Name = "passwordBox", Password = "secret" }, 3, 0);
			place(grid, colourList, 4, 0);
			place(grid, sizePicker, 5, 0);
			place(grid, fruitBox, 5, 1);
			MainPage.Content = grid;
			// The frame has no content yet, so nothing is pushed and the back stack starts empty.
			Frame.Navigate(MainPage);
			RootVisual = Frame;
		}

		static void place(Grid grid, FrameworkElement element, int row, int column)
		{
			// Row and column are only stored as attached values; the order of the Add calls
			// decides the order of the grid's children.
			Grid.SetRow(element, row);
			Grid.SetColumn(element, column);
			grid.Children.Add(element);
		}

		static void Main()
		{
			Trace.Listeners.Add(new ConsoleTraceListener());
			new ExampleApp();
			using (TestBot bot = new TestBot())
			{
				bot.AppCreated();
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
