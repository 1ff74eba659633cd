// Stands in for the phone's frame and pages and for the phone toolkit's ListPicker, which picks its
// item on a page of its own.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
	public class PhoneApplicationFrame : Frame
	{
		public IEnumerable<object> BackStack { get { return m_backStack; } }
	}

	public class PhoneApplicationPage : Page { }

	public class ListPicker : ItemsControl
	{
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(ListPicker), null);

		public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

		// Shows the items on a ListPickerPage in the root frame.
		public void Open()
		{
			((Frame)Application.Current.RootVisual).Navigate(new ListPickerPage(this));
		}
	}

	// Lists the picker's items in a ListBox named "Picker"; when the page is left, the picker takes
	// the page's SelectedItem.
	public class ListPickerPage : PhoneApplicationPage
	{
		readonly ListPicker m_picker;

		internal ListPickerPage(ListPicker picker)
		{
			m_picker = picker;
			ListBox list = new ListBox { Name = "Picker" };
			foreach (object item in picker.Items) list.Items.Add(item);
			Content = list;
		}

		public object SelectedItem { get; set; }

		protected internal override void OnNavigatedFrom()
		{
			if (SelectedItem != null) m_picker.SelectedItem = SelectedItem;
		}
	}
}
