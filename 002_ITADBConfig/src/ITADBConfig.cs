using System;

using System.Windows.Forms;

namespace ITADBConfig
{
    /// <summary>
    /// Declaring the Class ITADBConfig -DataBase Configuration.
    /// which installs the tables,procedures and functions.
    /// </summary>
    public class ITADBConfig : ISetup
    {

        /// <summary>
        /// returns the installation of tables, procedures and functions.
        /// return 1 for success.
        /// return 0 for failure.
        /// </summary>
        /// <param name="HWND"></param>
        /// <param name="szSrcDir"></param>
        /// <param name="szSupport"></param>
        /// <param name="szInst"></param>
        /// <param name="szDbase"></param>
        /// <returns></returns>
        public long ITAInstall(System.IntPtr HWND, string szSrcDir, string szSupport, string szInst, string szDbase)
        {
            // Wrapping the installer's handle makes the dialog modal to the installer's window, so
            // the installer waits until the dialog closes.
            Iwin32 wndHandle = new Iwin32(HWND);
            frmInstallTitle frmInst = new frmInstallTitle();

            // The settings must be assigned before ShowDialog, because the form only sees values
            // set before it is shown.
            frmInst.szDbase = szDbase;
            frmInst.szSrcDir = szSrcDir;
            frmInst.szSupport = szSupport;
            frmInst.szInst = szInst;

            // Any result other than OK, including Cancel or closing the window, is reported as 0.
            if (frmInst.ShowDialog(wndHandle) == DialogResult.OK)
            {
                return (1);
            }

            // Only two values are ever returned: 1 when the dialog closes with OK and 0 otherwise.
            return 0;

        }

        /// <summary>
        /// returns the uninstallation of tables, procedures and functions.
        /// return 1 for success.
        /// return 0 for failure.
        /// </summary>
        /// <param name="HWND"></param>
        /// <param name="szSrcDir"></param>
        /// <param name="szSupport"></param>
        /// <param name="szInst"></param>
        /// <param name="szDbase"></param>
        /// <returns></returns>
        public long ITAUnInstall(System.IntPtr HWND, string szSrcDir, string szSupport, string szInst, string szDbase)
        {
            Iwin32 wndHandle = new Iwin32(HWND);
            frmUnInstallTitle frmUnInst = new frmUnInstallTitle();

            frmUnInst.szDbase = szDbase;
            frmUnInst.szSrcDir = szSrcDir;
            frmUnInst.szSupport = szSupport;
            frmUnInst.szInst = szInst;

            // As with install, any non-OK close of the dialog is reported to the installer as 0.
            if (frmUnInst.ShowDialog(wndHandle) == DialogResult.OK)
            {
                return (1);
            }

            return 0;

        }



    }
}
