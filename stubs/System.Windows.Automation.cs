// Stands in for the phone's Silverlight runtime (System.Windows.Automation): the automation peers
// through which a tester reads, sets, taps and picks controls.
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace System.Windows.Automation.Provider
{
	public interface IValueProvider
	{
		bool IsReadOnly { get; }
		string Value { get; }
		void SetValue(string value);
	}

	public interface IInvokeProvider
	{
		void Invoke();
	}

	public interface ISelectionItemProvider
	{
		void Select();
	}
}

namespace System.Windows.Automation.Peers
{
	public abstract class AutomationPeer { }

	public class FrameworkElementAutomationPeer : AutomationPeer
	{
		public FrameworkElementAutomationPeer(FrameworkElement owner) { Owner = owner; }

		public UIElement Owner { get; }

		public static AutomationPeer CreatePeerForElement(UIElement element)
		{
			if (element is TextBox) return new TextBoxAutomationPeer((TextBox)element);
			if (element is PasswordBox) return new PasswordBoxAutomationPeer((PasswordBox)element);
			if (element is Button) return new ButtonAutomationPeer((Button)element);
			if (element is ListBoxItem) return new ListBoxItemAutomationPeer((ListBoxItem)element);
			return new FrameworkElementAutomationPeer((FrameworkElement)element);
		}
	}

	public class TextBoxAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
	{
		public TextBoxAutomationPeer(TextBox owner) : base(owner) { }

		public bool IsReadOnly { get { return false; } }
		public string Value { get { return ((TextBox)Owner).Text; } }
		public void SetValue(string value) { ((TextBox)Owner).Text = value; }
	}

	// As on the phone, the peer does not tell the password: its Value is empty.
	public class PasswordBoxAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
	{
		public PasswordBoxAutomationPeer(PasswordBox owner) : base(owner) { }

		public bool IsReadOnly { get { return false; } }
		public string Value { get { return ""; } }
		public void SetValue(string value) { ((PasswordBox)Owner).Password = value; }
	}

	public class ButtonAutomationPeer : FrameworkElementAutomationPeer, IInvokeProvider
	{
		public ButtonAutomationPeer(Button owner) : base(owner) { }

		public void Invoke() { ((Button)Owner).onClick(); }
	}

	// Selects the item in the list that holds it: the item itself, or the content of its container.
	public class ListBoxItemAutomationPeer : FrameworkElementAutomationPeer, ISelectionItemProvider
	{
		public ListBoxItemAutomationPeer(ListBoxItem owner) : base(owner) { }

		public void Select()
		{
			ListBoxItem item = (ListBoxItem)Owner;
			ListBox list = (ListBox)item.m_parent;
			list.SelectedItem = list.Items.Contains(item) ? item : item.Content;
		}
	}
}
