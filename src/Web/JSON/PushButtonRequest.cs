/*
 * Pushes a button by giving both the check and the action to one shared ButtonClicker, answering
 * ActionResponse.OK after the push.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Newtonsoft.Json;

namespace TelriTra.Web.JSON
{
	[JsonObject]
	public class PushButtonRequest : UiAutomationRequestBase
	{
		private static readonly iClicker s_clicker = new ButtonClicker();

		#region RequestBase Members

		protected override bool canExecuteOnElement( FrameworkElement e )
		{
			return s_clicker.canExecute( e );
		}

		protected override ActionResponse Execute( FrameworkElement btn )
		{
			s_clicker.Execute( btn );

			return ActionResponse.OK;
		}

		#endregion
	}
}
