namespace ITADBConfig
{
    /// <summary>
    /// The calls an installer program makes on a setup component it loads: install or uninstall,
    /// each returning 1 for success and 0 for failure.
    /// </summary>
    public interface ISetup
    {
        long ITAInstall(System.IntPtr HWND, string szSrcDir, string szSupport, string szInst, string szDbase);

        long ITAUnInstall(System.IntPtr HWND, string szSrcDir, string szSupport, string szInst, string szDbase);
    }
}
