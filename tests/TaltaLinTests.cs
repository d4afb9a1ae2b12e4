using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Summit.Framework
{
	/// <summary>
	/// Each test runs TaltaLin.Main on a background thread and finds its windows in Application.OpenForms.
	/// </summary>
	public class TaltaLinTests
	{
		private readonly string _config = Path.GetTempFileName();

		#region Helpers

		private static Thread Start( params string[] args )
		{
			Thread t = new Thread( () => TaltaLin.Main( args ) ) { IsBackground = true };
			t.Start();
			return t;
		}

		private static Form WaitForForm( string title )
		{
			for ( int i = 0; i < 200; i++ ) {
				Form f = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault( x => x.Text == title );
				if ( f != null ) {
					return f;
				}
				Thread.Sleep( 50 );
			}
			throw new TimeoutException( title );
		}

		private static void Close( Form f, Thread main )
		{
			f.Invoke( new Action( f.Close ) );
			Assert.True( main.Join( 10000 ) );
		}

		#endregion

		[Fact]
		public void StartsTheDesktopAndEndsWhenItCloses()
		{
			Thread main = Start( "-c", _config, "-p", Path.GetTempPath(), "-NOQUIT" );
			Assert.IsType<ING_Desktop>( WaitForForm( _config ) );
			Close( WaitForForm( _config ), main );
		}
	}
}
