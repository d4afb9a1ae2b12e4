using System;

using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using System.Diagnostics;
using System.Timers;

using System.Runtime.Remoting;
using Summit.Framework.Desktop;



using System.Globalization;
using System.Collections;

using Summit.Framework;


using Summit.Framework.DesktopContent;
using Summit.Framework.Configuration;

namespace Summit.Framework
{
	/// <summary>
	/// Summary description for Startup.
	/// </summary>
	/// 
	
	public class TaltaLin
	{

	//
	// Main entry point for TaltaLin
	// 

	[STAThread]
	public static void Main(string[] args) {

		// Options are matched case-sensitively except where both spellings are listed. Unknown
		// arguments are ignored.
		for (int i=0; i< args.Length; i++) {
			switch (args[i]) {

				//
				// -c <ConfigFileName>
				// 
				
				case "-c" :case "-C" :
					// A value option given as the last argument has no value to take, so it is
					// skipped and the default stays null.
					if ( i < ( args.Length -1 )) {
						i++;
						_configFileName = args[i];
					}
					break;

				//
				// -p <PathToDLLs>
				// 
				
				case "-p" :case "-P" :
					if ( i < ( args.Length -1 )) {
						i++;
						_dllPathName = args[i];
					}
					break;

				//
				// -HTTPLOG <Path>
				//
				// Starts file logging on a seperate thread of all OverWire messages
				// with Service Container
				
				case "-HTTPLOG" :
					if ( i < ( args.Length -1 )) {
						i++;
						Desktop.Desktop.StartFileLog ( args[i] );
					}
					break;
				//
				// -NOTOOLTIPS
				// 

				case "-NOTOOLTIPS" :
					DesktopPreferences.Preferences.ShowTooltips = false;
					DesktopPreferences.Preferences.ShowTextFieldIndicators = false;
					break;

				//
				// -DESIGNER
				//
				// Starts TaltaLin with the ability to move controls around for simple layout purposes.
				
				case "-DESIGNER":
					DesktopPreferences.Preferences.AllowDragControls = true;
					break;

				//
				// -NOQUIT
				//
				// Starts TaltaLin without the automatic exit at a set time.

				case "-noquit" : case "-NOQUIT" :
					// This sets the year that RunMe treats as "no auto-exit", so no exit timer is
					// started.
					m_ExitDateTime = new DateTime ( 1999, 1, 1 );
					break;
 		   	}
		}

		// The GUI runs on its own STA thread. The apartment state must be set before Start, and
		// Join keeps Main alive until the message loop ends.
		Thread t = new Thread ( new ThreadStart(RunMe ) );
		Thread.CurrentThread.Name = "OS Thread For Main Application";
		t.SetApartmentState ( ApartmentState.STA );

		t.Start();
		t.Join();
	}

	///<summary>
	/// This function is called when the current thread throws an unhandled exception.
	/// This function logs an error with the EventLogHandler.
	///</summary>

	private static void OnThreadException ( object sender, System.Threading.ThreadExceptionEventArgs e ) {
		Thread cur = sender as Thread;
		string msg = "";
		// The sender is usually not a Thread, so the prefix is often empty.
		if ( cur != null && cur.Name != null && cur.Name != "") {
			msg = cur.Name + " : ";
		}
		msg = msg + "Thread execption occured. " + e.Exception.Message;
		EventLogHandler.LogError ( "TaltaLinDesktop", msg, EventLogHandler.NextID );
	}

	///<summary>
	/// Timer callback that quits the application at the configured exit time.
	/// </summary>
	
	public static void OnElapsed ( object o, ElapsedEventArgs args ) {
		// Only the hour and minute of the exit time are compared, so the exit repeats daily at
		// that clock time. With exit 23:59 at 23:58:59, min is 1, so there is no exit. At 23:59:58
		// and 23:59:59 min is 0, and sec is 1 or 0.
		int min = m_ExitDateTime.Minute - DateTime.Now.Minute;
		int sec = 59 - DateTime.Now.Second;
			
		if ( min < 0 ) {
			min = min + 60;
		}

		// Seconds 58 and 59 are both taken, so a once-a-second timer whose ticks drift still has
		// a tick in which to fire.
		if ( m_ExitDateTime.Hour == DateTime.Now.Hour && min == 0 && sec <= 1) {
			EventLogHandler.LogWarning("TaltaLinDesktop", 
				"Quitting TaltaLin at " + m_ExitDateTime.ToLongTimeString(), 
				EventLogHandler.NextID );
			Application.Exit();
		}
	}

	private static void RunMe() 
	{
		Thread.CurrentThread.Name = "TaltaLin Main GUI Thread";

		// This handler only sees exceptions raised on Windows Forms message loops. It is attached
		// on the GUI thread, before its message loop starts.
		System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException);

		#region "Referencing a set of culture info from the config ..., if we run into trouble log and recover"
		try 
		{
			// use the current culture, optionally with US number formatting
			CultureInfo cul = new CultureInfo ( Thread.CurrentThread.CurrentCulture.Name, true );
			// The "regionalSettings" section is optional. When it is null, the plain current
			// culture is applied.
			System.Collections.IDictionary h = (System.Collections.IDictionary) System.Configuration.ConfigurationSettings.GetConfig ( "regionalSettings" );
			// The UI culture takes the unmodified culture, so only CurrentCulture gets US number
			// formatting.
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

			if ( h != null ) {
				string str = (string) h["forceUSNumberFormat"];

				if ( str != null && str == "true" ) {
					CultureInfo US = new CultureInfo ("en-US");
					if ( cul != null && US != null) {
						cul.NumberFormat = US.NumberFormat;
					}
				}
			}

			// This replaces the culture only if nothing above threw. On failure, the error is
			// logged and the original culture is kept.
			Thread.CurrentThread.CurrentCulture =  cul;
		}
		catch (Exception e) {
			EventLogHandler.LogError ( "TaltaLinDesktop", "Caught exception while setting thread culture " + e.ToString(), 
				EventLogHandler.NextID );
		}
		#endregion

		#region Starting up TaltaLin
		try {
			System.Timers.Timer autoExit = null;
			using ( new VisualStyles(true) ) {
				// Plug-in content types must be registered before the desktop is built from the
				// configuration.
				Summit.Framework.DesktopContent.PaneContentTypeManager.Manager.RegisterUserAssemblies();

				// The timer is created only when the exit date is not in the sentinel year set by
				// -NOQUIT.
				if ( 1999 != m_ExitDateTime.Year ) {
					autoExit = new System.Timers.Timer(dBASEINTERVAL);
					autoExit.Elapsed += new ElapsedEventHandler(OnElapsed);
					autoExit.AutoReset=true;
					autoExit.Start();
				}
				ING_Desktop d = new ING_Desktop ( _configFileName, _dllPathName );
				

				System.Windows.Forms.Application.Run ( d );
			}
		}
		catch (Exception e) {
			EventLogHandler.LogError( "TaltaLinDesktop", "Unrecoverable Error.  Closing TaltaLin " + e.ToString(),
				EventLogHandler.NextID );
			MessageBox.Show ( "An unrecoverable error has occurred. Closing TaltaLin. \n" +
				"Error (" + e.GetType().ToString() + "):" +
				e.Message + "\n" + e.StackTrace,
				"TaltaLin Desktop",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error );
		}
		#endregion

	}
	
	/// <summary>
	/// The interval is in milliseconds, so each Elapsed fires once a second on a thread-pool
	/// thread.
	/// </summary>
	private const double dBASEINTERVAL = 1000.0f; // One Second

	// Used to change the exit time for the desktop
		static DateTime m_ExitDateTime = new DateTime(2009, 4, 1,23, 59, 0);
	static private string _configFileName = null;
	static private string _dllPathName = null;

	}
}
