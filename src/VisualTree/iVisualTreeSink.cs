/*
 * Callbacks for walking a visual tree, each returning a bool.
 */
using System.Windows;

namespace TelriTra.VisualTree
{
	interface iVisualTreeSink
	{
		bool onStartElement( DependencyObject obj, string name );
		bool onRootAttributes();
		bool onAttributeString( string prefix, string localName, string value );
		bool onEndElement();
	}
}
