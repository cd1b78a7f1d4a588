/*
 * Handles unhandled exceptions from the application domain and from the Windows Forms thread hook.
 * Both handlers pass a location label to one routine. That routine writes the label and the
 * exception details to a new file in a VelsaVel folder under the temp path. It then shows a
 * message box naming the file or, if writing failed, why.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Meldanor.Utility;

namespace VelsaVel.AddUser
{
	/// <summary>Saves unhandled exceptions to a file under %TEMP%\VelsaVel and tells the user where, as the desktop app's ExceptionSaver does for WPF.</summary>
	public static class ExceptionSaver
	{
		public static void CurrentDomain_UnhandledException( Object sender, UnhandledExceptionEventArgs e ) => OnUnhandledException( "CurrentDomain_UnhandledException", (Exception)e.ExceptionObject );

		public static void Application_ThreadException( Object sender, ThreadExceptionEventArgs e ) => OnUnhandledException( "Application_ThreadException", e.Exception );

		private static void OnUnhandledException( String location, Exception ex )
		{
			String saved;
			try
			{
				String dir = Path.Combine( Path.GetTempPath(), "VelsaVel" );
				// Creates the folder if it is missing, so the first report on a machine can be
				// written.
				Directory.CreateDirectory( dir );
				String fileName = PathUtility.GetUnusedFileName( Path.Combine( dir, ex.GenerateFileName( generateNameFromMessageInput: false ) ) );
				// The writer is closed before the path is reported, so the file is complete when
				// the user is told about it.
				using( StreamWriter writer = new StreamWriter( fileName ) )
				{
					writer.WriteLine( "Location: " + location );
					writer.WriteLine();
					ex.WriteTo( writer );
				}
				saved = "Details have been saved to \"" + fileName + "\".";
			}
			catch( Exception loggingException )
			{
				saved = "Details could not be saved because:\r\n\r\n" + loggingException.ToString();
			}

			MessageBox.Show( "An unhandled exception occurred: \"" + ex.Message + "\".\r\n\r\n" + saved, "DALREVO Connector", MessageBoxButtons.OK, MessageBoxIcon.Hand );
		}
	}
}
