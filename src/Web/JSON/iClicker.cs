/*
 * Pairs a type test with the click action for one element kind.
 */
using System.Windows;

namespace TelriTra.Web.JSON
{
	interface iClicker
	{
		bool canExecute( FrameworkElement e );
		void Execute( FrameworkElement e );
	}
}
