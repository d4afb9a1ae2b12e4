/*
 * Tests for TaltaLin.Main, each started on a background thread with a temporary config file, then
 * watched through the forms it opens, its standard error and the preferences it sets. Each test
 * locates the desktop window by its title, acts on it through Invoke on the GUI thread, closes it
 * and waits for Main to return.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Summit.Framework.Configuration;
using Xunit;

namespace Summit.Framework
{
	/// <summary>
	/// Each test runs TaltaLin.Main on a background thread and finds its windows in Application.OpenForms.
	/// </summary>
	public class TaltaLinTests
	{
		/// <summary>
		/// GetTempFileName creates an empty file, so the Desktop constructor finds it, and the path
		/// becomes the window title that FindForm looks for.
		/// </summary>
		private readonly string _config = Path.GetTempFileName();
		private readonly StringWriter _err = new StringWriter();

		public TaltaLinTests()
		{
			// Errors logged by EventLogHandler go to standard error, so redirecting it lets tests
			// read what was logged.
			Console.SetError( _err );
		}

		#region Helpers

		private static Thread Start( params string[] args )
		{
			// A background thread cannot keep the test process alive if Main never returns.
			Thread t = new Thread( () => TaltaLin.Main( args ) ) { IsBackground = true };
			t.Start();
			return t;
		}

		private static void WaitFor( Func<bool> done )
		{
			// Polls at most 200 times, 50 ms apart, so it gives up after about 10 seconds without
			// failing by itself.
			for ( int i = 0; i < 200 && !done(); i++ ) {
				Thread.Sleep( 50 );
			}
		}

		private static Form FindForm( string title )
		{
			Form f = null;
			// ToArray copies OpenForms first, because the GUI thread may open forms while this
			// thread reads the collection.
			WaitFor( () => ( f = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault( x => x.Text == title ) ) != null );
			Assert.NotNull( f );
			return f;
		}

		private static void Close( Form f, Thread main )
		{
			// Invoke runs Close on the form's own GUI thread; Main must then return within 10
			// seconds.
			f.Invoke( new Action( f.Close ) );
			Assert.True( main.Join( 10000 ) );
		}

		/// <summary>
		/// Sets the exit time to the coming minute and returns how long until just past its second 59.
		/// </summary>
		private static TimeSpan SetExitTime()
		{
			DateTime exit = DateTime.Now.AddSeconds( 10 );
			typeof( TaltaLin ).GetField( "m_ExitDateTime", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, exit );
			// If exit is 12:01:07, adding 61 - 7 = 54 seconds gives 12:02:01, and the span is
			// measured from the current time.
			return exit.AddSeconds( 61 - exit.Second ) - DateTime.Now;
		}

		#endregion

		[Fact]
		public void StartsTheDesktopAndEndsWhenItCloses()
		{
			Thread main = Start( "-c", _config, "-p", Path.GetTempPath(), "-NOQUIT" );
			Form f = FindForm( _config );
			Assert.IsType<ING_Desktop>( f );
			Close( f, main );
		}

		[Fact]
		public void TakesTheOptionsAndSkipsATrailingValueOption()
		{
			string log = _config + ".log";
			// The trailing "-p" has no value, and the run must still reach the desktop.
			Thread main = Start( "-c", _config, "-HTTPLOG", log, "-NOTOOLTIPS", "-DESIGNER", "-NOQUIT", "-p" );
			Form f = FindForm( _config );
			Assert.True( File.Exists( log ) );
			Assert.False( DesktopPreferences.Preferences.ShowTooltips );
			Assert.False( DesktopPreferences.Preferences.ShowTextFieldIndicators );
			Assert.True( DesktopPreferences.Preferences.AllowDragControls );
			Close( f, main );
		}

		/// <summary>
		/// Under Mono, Application.Exit on the timer's pool thread posts its quit message to the first GUI thread of
		/// the AppDomain, so the auto-exit runs in a domain of its own, as in the program's own process.
		/// </summary>
		[Fact]
		public void QuitsByItselfAtTheExitTime()
		{
			// Domains share nothing, so SetData and GetData carry the config path in and the log
			// out.
			AppDomain domain = AppDomain.CreateDomain( "AutoExit", null, AppDomain.CurrentDomain.SetupInformation );
			domain.SetData( "config", _config );
			domain.DoCallBack( AutoExit );
			Assert.Contains( "Quitting TaltaLin at", (string) domain.GetData( "log" ) );
		}

		private static void AutoExit()
		{
			StringWriter err = new StringWriter();
			Console.SetError( err );
			TimeSpan wait = SetExitTime();
			Thread main = Start( "-c", (string) AppDomain.CurrentDomain.GetData( "config" ) );
			// Waits five seconds past the computed span; a timeout stores a text that fails the
			// Contains check.
			AppDomain.CurrentDomain.SetData( "log", main.Join( wait + TimeSpan.FromSeconds( 5 ) ) ? err.ToString() : "Main did not return" );
		}

		[Fact]
		public void NoQuitKeepsTheDesktopOpenPastTheExitTime()
		{
			TimeSpan wait = SetExitTime();
			Thread main = Start( "-c", _config, "-NOQUIT" );
			Form f = FindForm( _config );
			Thread.Sleep( wait );
			Assert.False( f.IsDisposed );
			Close( f, main );
		}

		[Fact]
		public void FormatsNumbersTheUSWayOnTheGuiThreadOnly()
		{
			// This default applies to threads created later, including the GUI thread, and the
			// finally block clears it for other tests.
			CultureInfo.DefaultThreadCurrentCulture = new CultureInfo( "de-DE" );
			try {
				Thread main = Start( "-c", _config, "-NOQUIT" );
				Form f = FindForm( _config );
				string seen = null;
				// Idle runs on the GUI thread, and the expected text shows the culture named de-DE
				// printing 1.5 while the UI culture prints 1,5.
				EventHandler idle = ( o, e ) => seen = Thread.CurrentThread.CurrentCulture.Name + " " + 1.5 + " " + 1.5.ToString( Thread.CurrentThread.CurrentUICulture );
				Application.Idle += idle;
				f.Invoke( new Action( f.Invalidate ) );
				WaitFor( () => seen != null );
				Application.Idle -= idle;
				Assert.Equal( "de-DE 1.5 1,5", seen );
				Close( f, main );
			}
			finally {
				CultureInfo.DefaultThreadCurrentCulture = null;
			}
		}

		[Fact]
		public void LogsErrorsOnTheGuiMessageLoopAndGoesOn()
		{
			Thread main = Start( "-c", _config, "-NOQUIT" );
			Form f = FindForm( _config );
			bool thrown = false;
			// Throws only on the first paint, so later paints succeed and the loop can go on.
			f.Paint += ( o, e ) => { if ( !thrown ) { thrown = true; throw new InvalidOperationException( "paint failed" ); } };
			f.Invoke( new Action( f.Invalidate ) );
			WaitFor( () => _err.ToString().Contains( "paint failed" ) );
			Assert.Matches( "Error .*Thread execption occured. paint failed", _err.ToString() );
			// Main still running after 500 ms shows the exception did not end the loop.
			Assert.False( main.Join( 500 ) );
			Close( f, main );
		}

		[Fact]
		public void ShowsAnErrorBoxWhenTheDesktopCannotStart()
		{
			// A missing config file makes the Desktop constructor throw FileNotFoundException.
			Thread main = Start( "-c", _config + ".missing", "-NOQUIT" );
			Form box = FindForm( "TaltaLin Desktop" );
			Assert.Contains( "Unrecoverable Error.  Closing TaltaLin", _err.ToString() );
			Close( box, main );
		}
	}
}
