// A plain stand-in for the Summit.Framework desktop framework, the host that TaltaLin runs in.
// It is no rebuild of that framework: it has only the members that src/ calls, enough to let
// the program build and run.

using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Summit.Framework.Desktop
{
	/// <summary>
	/// The desktop's main window: an empty form titled with its config file.
	/// </summary>
	public class Desktop : Form
	{
		public Desktop( string configName, string dllPathName )
		{
			if ( !File.Exists( configName ) ) {
				throw new FileNotFoundException( "Desktop config file not found", configName );
			}
			Text = configName;
		}

		/// <summary>
		/// Starts file logging by appending a line to the file at path.
		/// </summary>
		public static void StartFileLog( string path )
		{
			File.AppendAllText( path, DateTime.Now + " file logging started" + Environment.NewLine );
		}
	}
}

namespace Summit.Framework.Configuration
{
	/// <summary>
	/// The desktop's shared preferences.
	/// </summary>
	public class DesktopPreferences
	{
		public static readonly DesktopPreferences Preferences = new DesktopPreferences();

		public bool ShowTooltips = true;
		public bool ShowTextFieldIndicators = true;
		public bool AllowDragControls = false;
	}
}

namespace Summit.Framework
{
	/// <summary>
	/// Writes the desktop's errors and warnings to standard error.
	/// </summary>
	public class EventLogHandler
	{
		private static int _nextID = 0;

		public static int NextID {
			get { return Interlocked.Increment( ref _nextID ); }
		}

		public static void LogError( string source, string message, int id )
		{
			Console.Error.WriteLine( "Error " + id + " " + source + ": " + message );
		}

		public static void LogWarning( string source, string message, int id )
		{
			Console.Error.WriteLine( "Warning " + id + " " + source + ": " + message );
		}
	}
}

namespace Summit.Framework.DesktopContent
{
	/// <summary>
	/// Turns visual styles on for the desktop's lifetime.
	/// </summary>
	public class VisualStyles : IDisposable
	{
		public VisualStyles( bool enable )
		{
			if ( enable ) {
				Application.EnableVisualStyles();
			}
		}

		public void Dispose() { }
	}

	/// <summary>
	/// Registers the plug-in content types; the stand-in has none.
	/// </summary>
	public class PaneContentTypeManager
	{
		public static readonly PaneContentTypeManager Manager = new PaneContentTypeManager();

		public void RegisterUserAssemblies() { }
	}
}
