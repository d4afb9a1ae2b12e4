#region Using directives

using System.ComponentModel;


using System.Windows.Forms;
using System.Runtime.Remoting;

using System.Xml.Schema;
using System.Xml.Serialization;

using Summit.Framework;

using Summit;


using Summit.Framework.Configuration;

using Summit.Framework.DesktopContent;


using MemberFilterDelegate = System.Reflection.MemberFilter;

using System.Reflection;

#endregion

namespace Summit.Framework
{
    /// <summary>
    /// 
    /// This is a subclass of the Summit.Framework.Desktop.Desktop class to 
    /// provide some customized features for the desktop
    /// 
    /// </summary>
	///
	
    public class ING_Desktop : Summit.Framework.Desktop.Desktop
    {
		/// <summary>
		/// The costructor
		/// 
		/// @param configName The path of the Desktop config file
		/// 
		/// </summary>


        public ING_Desktop( string configName, string dllPathName) 
            : base ( configName, dllPathName ) 
        {
        }


		/// <summary>
		/// 
		/// Overide this method to let the window close and perform the base cleanup
		/// 
		/// @param CancelEventArgs e
		/// 
		/// </summary>
		///
		
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) 
        {

			//
			// we allow the window to close and let the base class
			// perform its cleanup
			// 

			e.Cancel = false;
	        // Cancel is cleared before the base handler runs, so the window always closes unless
	        // the base class sets Cancel again. The base OnClosing then performs the desktop
	        // cleanup and raises the Closing event to any subscribers. Handlers attached to
	        // Closing can still veto the close, because they run after this assignment.
	        base.OnClosing(e);
        }

	}
}
