using System;
using System.Diagnostics;

namespace TelriTra
{
	/// <summary>
	/// Writes each message with its level to the debug output, as WebApplication writes its
	/// requests, so that the app's trace listeners show the bot's log.
	/// </summary>
	static class Logger
	{
		public static void log( Exception ex )
		{
			write( eLogLevel.Error, ex.ToString() );
		}

		public static void log( Exception ex, string message )
		{
			write( eLogLevel.Error, message + ": " + ex );
		}

		public static void info( string format, params object[] args )
		{
			write( eLogLevel.Information, format.FormatWith( args ) );
		}

		public static void logWarning( Exception ex, string format, params object[] args )
		{
			write( eLogLevel.Warning, format.FormatWith( args ) + ": " + ex );
		}

		static void write( eLogLevel level, string message )
		{
			Debug.WriteLine( level + ": " + message );
		}
	}
}
