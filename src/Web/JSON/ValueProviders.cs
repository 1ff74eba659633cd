/*
 * Gives text boxes and password boxes one IValueProvider for reading and writing their text.
 * create wraps the element in Provider, whose underlying provider is an automation peer. SetValue
 * goes through the peer and then forces bindings to update their source. Value reads through the
 * peer, except for password boxes, which are read directly.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelriTra.Web.JSON
{
	static class ValueProviders
	{
		/// <summary>
		/// Must accept the same types as createValueProvider, or create throws for an element
		/// accepted here.
		/// </summary>
		public static bool isSupported( FrameworkElement elt )
		{
			return elt is TextBox || elt is PasswordBox;
		}

		public static IValueProvider create( FrameworkElement elt )
		{
			return new Provider( elt );
		}

		internal class Provider : IValueProvider
		{
			/// <summary>
			/// UpdateSource copies the control's value to the bound source at once, instead of
			/// waiting for the binding's own trigger, such as a text box losing focus; an unbound
			/// property has no expression and is skipped.
			/// </summary>
			static void UpdateBindings( FrameworkElement element, DependencyProperty property )
			{
				BindingExpression be = element.GetBindingExpression( property );
				if ( null != be )
					be.UpdateSource();
			}

			void UpdateValueBinding()
			{
				if ( element is TextBox )
					UpdateBindings( element, TextBox.TextProperty );
				else if ( element is PasswordBox )
					UpdateBindings( element, PasswordBox.PasswordProperty );
			}

			#region IValueProvider Members

			bool IValueProvider.IsReadOnly
			{
				// Always reports the element as writable.
				get { return false; }
			}

			void IValueProvider.SetValue( string value )
			{
				provider.SetValue( value );
				UpdateValueBinding();
			}

			string IValueProvider.Value
			{
				get
				{
					if ( element is PasswordBox )
					{
						// The standard AutomationPeer of a PasswordBox returns empty string as the Value,
						// because IsPassword=true, so we have to do it by ourselves.
						PasswordBox pwd = element as PasswordBox;
						return pwd.Password;
					}

					return provider.Value;
				}
			}

			#endregion

			static private IValueProvider createValueProvider( FrameworkElement elt )
			{
				if ( elt is TextBox )
					return FrameworkElementAutomationPeer.CreatePeerForElement( elt ) as IValueProvider;
				if ( elt is PasswordBox )
					return new PasswordBoxAutomationPeer( elt as PasswordBox );

				// Any other element type ends here.
				throw new Exception( "Unsupported type {0}".FormatWith( elt.GetType().Name ) );
			}

			public Provider( FrameworkElement elt )
			{
				element = elt;
				provider = createValueProvider( elt );
			}

			private readonly FrameworkElement element;
			private readonly IValueProvider provider;
		}
	}
}
