/*
 * Clicks two kinds of control through their automation peers. Buttons are focused and then
 * invoked. List box items are selected, and when the current page is a ListPickerPage, the
 * picker's selection is copied to the page and the page is closed by navigating back.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Newtonsoft.Json;

namespace TelriTra.Web.JSON
{
	class ButtonClicker : iClicker
	{
		bool iClicker.canExecute(FrameworkElement e)
		{
			return (e is System.Windows.Controls.Button);
		}
		void iClicker.Execute(FrameworkElement e)
		{
			var btn = e as System.Windows.Controls.Button;
			btn.Focus();
			var pr = FrameworkElementAutomationPeer.CreatePeerForElement(btn) as ButtonAutomationPeer;
			IInvokeProvider ip = pr;
			ip.Invoke();
		}
	}
	class ListBoxItemClicker : iClicker
	{
		bool iClicker.canExecute(FrameworkElement e)
		{
			return (e is System.Windows.Controls.ListBoxItem);
		}
		void iClicker.Execute(FrameworkElement e)
		{
			var itm = e as System.Windows.Controls.ListBoxItem;
			var pr = FrameworkElementAutomationPeer.CreatePeerForElement(itm) as ListBoxItemAutomationPeer;
			// set the item
			ISelectionItemProvider sip = pr;
			sip.Select();

			// then - set it on the list picker
			var root = Global.findRootVisual();
			var frame = root as Microsoft.Phone.Controls.PhoneApplicationFrame;
			if (null == frame)
				return;
			var page = frame.Content;
			// The page type is matched by its full name and reached through dynamic, so FindName,
			// SelectedItem and NavigationService are resolved at run time.
			if (null == page || page.GetType().FullName != "Microsoft.Phone.Controls.ListPickerPage")
				return;
			dynamic d = page;
			var lb = (System.Windows.Controls.ListBox)d.FindName("Picker");
			d.SelectedItem = lb.SelectedItem;

			// and - go back
			d.NavigationService.GoBack();
		}
	}
}
