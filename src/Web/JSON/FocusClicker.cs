/*
 * Treats a click on a text box, password box or combo box as moving keyboard focus to it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace TelriTra.Web.JSON
{
	internal class FocusClicker : iClicker
	{
		#region iClicker

		bool iClicker.canExecute( FrameworkElement e )
		{
			return e is TextBox || e is PasswordBox || e is ComboBox;
		}

		void iClicker.Execute( FrameworkElement e )
		{
			Control ctrl = e as Control;
			ctrl.Focus();
		}

		#endregion
	}
}
