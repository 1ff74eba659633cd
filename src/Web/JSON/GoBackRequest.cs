using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Newtonsoft.Json;

namespace TelriTra.Web.JSON
{
	[JsonObject]
	public class GoBackRequest : RequestBase
	{
		#region RequestBase Members

		public override ActionResponse Execute()
		{
			UIElement root = Global.findRootVisual();
			if ( null == root )
				throw new Exception( "Unable to get the root visual" );

			// The root visual should be a frame
			Frame mainFrame = root as Frame;
			// Each check throws with its own message so the caller learns why going back was
			// refused.
			if ( !mainFrame.CanGoBack )
				throw new Exception( "CanGoBack property of the main frame is false." );

			// At least in case of PhoneApplicationFrame the 'CanGoBack' property
			// doesn't guarantee there is something to go back to.
			if ( mainFrame is PhoneApplicationFrame )
			{
				PhoneApplicationFrame pMainFrame = mainFrame as PhoneApplicationFrame;
				if ( !pMainFrame.BackStack.Any() )
					throw new Exception( "PhoneApplicationFrame.BackStack collection is empty." );
			}

			// Reached only when CanGoBack is true and, for a phone frame, the back stack has at
			// least one entry.
			mainFrame.GoBack();

			return ActionResponse.OK;
		}

		#endregion
	}
}
