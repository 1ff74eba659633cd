/*
 * Clicks a ListPicker by calling Open late-bound; the type is matched by full name, so subclasses
 * are not accepted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace TelriTra.Web.JSON
{
	internal class ListPickerClicker : iClicker
	{
		#region iClicker

		bool iClicker.canExecute( FrameworkElement e )
		{
			if ( e.GetType().FullName != "Microsoft.Phone.Controls.ListPicker" )
				return false;

			return true;
		}

		void iClicker.Execute( FrameworkElement e )
		{
			dynamic listPicker = e;
			// This turns a missing Open into a clear message instead of a runtime binder error.
			if ( null == listPicker.GetType().GetMethod( "Open" ) )
				throw new Exception( "This ListPicker object does not support 'Open' method." );

			listPicker.Open();
		}

		#endregion
	}
}
