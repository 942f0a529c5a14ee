using System.Windows.Forms;

namespace ITADBConfig
{
    /// <summary>
    /// Wraps a native window handle for the Install and Uninstall forms.
    /// </summary>
    public class Iwin32 : IWin32Window
    {
        /// <summary>
        /// The handle is stored as given and never checked, so a zero handle is passed on to
        /// ShowDialog unchanged.
        /// </summary>
        private System.IntPtr _handle;


        /// <summary>
        /// Constructor for setting the handle.
        /// </summary>
        /// <param name="hWnd"></param>
        public Iwin32(System.IntPtr hWnd)
        {
            this._handle = hWnd;
        }

        /// <summary>
        /// Getting the Handle Value.
        /// </summary>
        public System.IntPtr Handle
        {
            get
            {
                return (this._handle);
            }
        }
    }
}
