// Stands in for the phone's Silverlight runtime (System.Windows.Controls, .Input, .Navigation): the
// controls as plain objects in a visual tree, with focus and page navigation; nothing is drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
	public class Control : FrameworkElement
	{
		/// <summary>
		/// Always succeeds here and records this control as the focused element; in Silverlight,
		/// Focus returns false and changes nothing when the control cannot take focus, for instance
		/// when it is not visible or not in the visual tree.
		/// </summary>
		public bool Focus()
		{
			FocusManager.s_focusedElement = this;
			return true;
		}
	}

	public class ContentControl : Control
	{
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), null);

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); adopt(value); }
		}

		internal override IList<UIElement> visualChildren() { return childrenOf(Content); }
	}

	public class UserControl : Control
	{
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), null);

		public UIElement Content
		{
			get { return (UIElement)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); adopt(value); }
		}

		internal override IList<UIElement> visualChildren() { return childrenOf(Content); }
	}

	public class Page : UserControl
	{
		public NavigationService NavigationService { get { return new NavigationService((Frame)m_parent); } }

		// Called when the frame shows another page instead of this one.
		protected internal virtual void OnNavigatedFrom() { }
	}

	public class Frame : ContentControl
	{
		internal readonly Stack<object> m_backStack = new Stack<object>();

		public bool CanGoBack { get { return m_backStack.Count > 0; } }

		// Shows the page and keeps the one it leaves for GoBack.
		public void Navigate(UIElement page)
		{
			// The page object is shown at once here; Silverlight's Frame.Navigate takes a Uri and
			// navigates asynchronously.
			if (Content != null) m_backStack.Push(Content);
			show(page);
		}

		public void GoBack()
		{
			if (!CanGoBack) throw new InvalidOperationException("There is no page to go back to.");
			show(m_backStack.Pop());
		}

		void show(object page)
		{
			Page left = Content as Page;
			Content = page;
			if (left != null) left.OnNavigatedFrom();
		}
	}

	public class UIElementCollection : Collection<UIElement>
	{
		readonly UIElement m_owner;

		internal UIElementCollection(UIElement owner) { m_owner = owner; }

		protected override void InsertItem(int index, UIElement item)
		{
			item.m_parent = m_owner;
			base.InsertItem(index, item);
		}
	}

	public class Panel : FrameworkElement
	{
		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);

		public Panel() { Children = new UIElementCollection(this); }

		public UIElementCollection Children { get; }
		public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }

		internal override IList<UIElement> visualChildren() { return Children; }
	}

	public class Grid : Panel
	{
		public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), 0);
		public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), 0);

		public static int GetRow(FrameworkElement element) { return (int)element.GetValue(RowProperty); }
		public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
		public static int GetColumn(FrameworkElement element) { return (int)element.GetValue(ColumnProperty); }
		public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
	}

	public class TextBox : Control
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), "");

		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
	}

	public class PasswordBox : Control
	{
		public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), "");

		public string Password { get { return (string)GetValue(PasswordProperty); } set { SetValue(PasswordProperty, value); } }
	}

	public class Button : ContentControl
	{
		public event RoutedEventHandler Click;

		internal void onClick()
		{
			if (Click != null) Click(this, new RoutedEventArgs());
		}
	}

	// Shows each item in a container of its own; an item that is an element is its own container.
	public class ItemsControl : Control
	{
		readonly Dictionary<object, UIElement> m_containers = new Dictionary<object, UIElement>();

		public IList<object> Items { get; } = new List<object>();

		internal override IList<UIElement> visualChildren()
		{
			List<UIElement> containers = new List<UIElement>();
			foreach (object item in Items)
			{
				UIElement container;
				// Containers are kept per item value, so equal items, such as two identical
				// strings, share one container here, while Silverlight generates a container for
				// each entry.
				if (!m_containers.TryGetValue(item, out container))
				{
					container = item as UIElement ?? createContainer(item);
					container.m_parent = this;
					m_containers[item] = container;
				}
				containers.Add(container);
			}
			return containers;
		}

		internal virtual ContentControl createContainer(object item) { return new ContentControl { Content = item }; }
	}

	public class ListBox : ItemsControl
	{
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(ListBox), null);

		public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

		internal override ContentControl createContainer(object item) { return new ListBoxItem { Content = item }; }
	}

	public class ListBoxItem : ContentControl { }

	public class ComboBox : ItemsControl { }
}

namespace System.Windows.Input
{
	public static class FocusManager
	{
		internal static object s_focusedElement;

		public static object GetFocusedElement() { return s_focusedElement; }
	}
}

namespace System.Windows.Navigation
{
	public sealed class NavigationService
	{
		readonly System.Windows.Controls.Frame m_frame;

		internal NavigationService(System.Windows.Controls.Frame frame) { m_frame = frame; }

		public void GoBack() { m_frame.GoBack(); }
	}
}
