/*
 * Registers ExceptionSaver for unhandled exceptions, sets up Windows Forms rendering, then runs
 * SqlServersListForm until it closes and returns 0.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using Meldanor.Utility;

namespace VelsaVel.AddUser
{
	public static class Program
	{
		private const Int32 EXIT_OK  = 0;

		/// <summary>The main entry point for the application.</summary>
		[STAThread]
		public static Int32 Main()
		{
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler( ExceptionSaver.CurrentDomain_UnhandledException );
			Application.ThreadException += new ThreadExceptionEventHandler( ExceptionSaver.Application_ThreadException );

			// SetCompatibleTextRenderingDefault must run before any window is created.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault( false );
			
			using( SqlServersListForm form = new SqlServersListForm() )
			{
				Application.Run( form );
			}

			return EXIT_OK;
		}
	}
}
