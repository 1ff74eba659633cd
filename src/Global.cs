using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace TelriTra
{
	static class Global
	{
		/// <summary>
		/// The app's root visual, or null while there is no app or it has set none.
		/// </summary>
		public static UIElement findRootVisual()
		{
			Application app = Application.Current;
			return null == app ? null : app.RootVisual;
		}

		public static IEnumerable<DependencyObject> getChildren( DependencyObject obj )
		{
			int count = VisualTreeHelper.GetChildrenCount( obj );
			for ( int i = 0; i < count; i++ )
				yield return VisualTreeHelper.GetChild( obj, i );
		}

		/// <summary>
		/// Runs func on the UI dispatcher, since controls may only be touched there. Its result, or
		/// its exception, reaches the awaiting caller, which goes on off the UI thread.
		/// </summary>
		public static Task<T> runOnGuiThread<T>( Func<T> func )
		{
			TaskCompletionSource<T> tcs = new TaskCompletionSource<T>( TaskCreationOptions.RunContinuationsAsynchronously );
			Deployment.Current.Dispatcher.BeginInvoke( () =>
				{
					try
					{
						tcs.SetResult( func() );
					}
					catch ( Exception ex )
					{
						tcs.SetException( ex );
					}
				} );
			return tcs.Task;
		}

		public static Task WriteAsync( this Stream stream, byte[] data )
		{
			return stream.WriteAsync( data, 0, data.Length );
		}

		public static string FormatWith( this string format, params object[] args )
		{
			return string.Format( format, args );
		}
	}
}
