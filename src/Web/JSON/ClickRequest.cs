/*
 * Clicks an element by trying the clickers in array order and using the first that accepts it;
 * canExecuteOnElement and Execute apply the same test.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Newtonsoft.Json;

namespace TelriTra.Web.JSON
{
	[JsonObject]
	public class ClickRequest : UiAutomationRequestBase
	{
		/// <summary>
		/// Order matters: when more than one clicker accepts an element, the earlier entry wins.
		/// </summary>
		private static readonly iClicker[] s_arrClickers = new iClicker[]
			{
				new ButtonClicker(),
				new FocusClicker(),
				new ListPickerClicker(),
				new ListBoxItemClicker(),
			};

		protected override bool canExecuteOnElement( FrameworkElement e )
		{
			return s_arrClickers.Any( ic => ic.canExecute( e ) );
		}

		protected override ActionResponse Execute( FrameworkElement e )
		{
			iClicker clicker = s_arrClickers.FirstOrDefault( ic => ic.canExecute( e ) );
			if ( null == clicker )
				throw new Exception( "Don't know how to click on an element of type {0}".FormatWith( e.GetType().FullName ) );

			clicker.Execute( e );

			return ActionResponse.OK;
		}
	}
}
