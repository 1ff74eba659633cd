/*
 * Writes newValue into a text box or password box through ValueProviders, which also pushes the
 * new text to any bound source.
 */
using System.Windows;
using System.Windows.Automation.Provider;
using Newtonsoft.Json;

namespace TelriTra.Web.JSON
{
	[JsonObject]
	public class SetValueRequest : UiAutomationRequestBase
	{
		protected override bool canExecuteOnElement( FrameworkElement e )
		{
			return ValueProviders.isSupported( e );
		}

		protected override ActionResponse Execute( FrameworkElement elt )
		{
			IValueProvider vp = ValueProviders.create( elt );
			vp.SetValue( newValue );

			return ActionResponse.OK;
		}

		/// <summary>
		/// Filled from the JSON request; it is the text that gets written.
		/// </summary>
		[JsonProperty]
		public string newValue;
	}
}
