using System;
using System.IO;
using System.Collections;
using System.DirectoryServices;
using System.Windows.Forms;

namespace ITADBConfig
{
    public partial class SetupWeb
    {
        /// <summary>
        /// Returns true once the virtual directory is committed, and false on a failed IIS user
        /// check, no website, a cancelled dialog or any exception in the main sequence. szInst
        /// becomes the directory's physical path.
        /// </summary>
        public bool CreateWeb(IWin32Window HWND, string szSrcDir, string szSupport, string szInst, string szDbase)
        {
            object objAppRoot = null;
            string szComputerName = publicFun.GetComputerName();

            try
            {
                string szValue = null;

                // A false result ends setup before any dialog is shown or any metabase change is
                // made.
                if (publicFun.GetIISProcessUser(true, ref szValue) == false)
                {
                    return false;
                }

                Microsoft.VisualBasic.Collection webSite = this.getWebSite();
                if (webSite.Count == 0)
                {
                    publicFun.setLogInfo("Website can not be found!");
                    MessageBox.Show(HWND, "Website can not be found!", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    string strTempWebsitename;
                    // With several sites the user must choose one, and cancelling the dialog
                    // aborts setup with false.
                    if (webSite.Count > 1)
                    {
                        publicFun.setLogInfo("Ask for selecting website.");
                        frmSelectVirtualDir frm = new frmSelectVirtualDir();
                        frm.websiteTemp = webSite;
                        if (frm.ShowDialog(HWND) == DialogResult.OK)
                        {
                            strTempWebsitename = frm.selectwebsitename;
                        }
                        else
                        {
                            publicFun.setLogInfo("Canceling Dynamsoft Issue Tracking Anywhere Installation!");
                            return false;
                        }
                    }
                    else
                    {
                        // A VB Collection is 1-based, so webSite[1] is the only entry; its "name"
                        // member is read by late binding.
                        strTempWebsitename = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(webSite[1], null, "name", new object[0], null, null, null));
                    }

                    // Must be set before the metabase paths below are built, since each one embeds
                    // webhostName.
                    publicFun.webhostName = strTempWebsitename;

                    frmInputWebName frmvd = new frmInputWebName();

                    publicFun.setLogInfo("Asking for Inputing Web Virtual Directory Name.");
                    if (frmvd.ShowDialog(HWND) == DialogResult.OK)
                    {
                        publicFun.WebVirtualDir = frmvd.virtualDirName;
                    }
                    else
                    {
                        publicFun.setLogInfo("Canceling Dynamsoft Issue Tracking Anywhere Installation!");
                        return false;
                    }
                }

                // Service-level node whose ScriptMaps the new directory copies through
                // ScriptArray.
                string szISSVCDir = "IIS://" + szComputerName + "/W3SVC";

                object objIISRoot = Microsoft.VisualBasic.Interaction.GetObject("IIS://" + szComputerName + "/W3SVC/" + publicFun.webhostName + "/ROOT", null);
                // Binding to a virtual directory that does not exist throws. The catch leaves
                // objAppRoot null, which later means there is nothing to delete.
                try
                {
                    objAppRoot = Microsoft.VisualBasic.Interaction.GetObject("IIS://" + szComputerName + "/W3SVC/" + publicFun.webhostName + "/ROOT/" + publicFun.WebVirtualDir, null);
                }
                catch (Exception ex)
                {
                    // The SetProjectError/ClearProjectError pair only records and clears the VB
                    // Err state, so the exception is discarded.
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }


                string strPoolName = "IIS://" + szComputerName + "/W3SVC/AppPools";
                // The result is ignored, and CreateAppPool catches its own exceptions and returns
                // false, so setup continues whether or not the pool was added.
                this.CreateAppPool(HWND, strPoolName, publicFun.WebVirtualDir);

                // An existing directory is deleted from its parent and created again, so none of
                // its old settings remain.
                if (objAppRoot != null)
                {
                    Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(objIISRoot, null, "delete", new object[]
				{
					"IIsWebVirtualDir",
					publicFun.WebVirtualDir
				}, null, null, new bool[]
				{
					false,
					true
				}, true);
                }
                objAppRoot = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(objIISRoot, null, "Create", new object[]
			{
				"IIsWebVirtualDir",
				publicFun.WebVirtualDir
			}, null, null, new bool[]
			{
				false,
				true
			});

                // Collapses doubled backslashes and adds a trailing one. For example, C:\\ITA\\web
                // becomes C:\ITA\web\.
                string VirtualDirPath = Microsoft.VisualBasic.Strings.Replace(szInst, "\\\\", "\\", 1, -1, Microsoft.VisualBasic.CompareMethod.Binary);
                if (Microsoft.VisualBasic.CompilerServices.StringType.StrCmp(Microsoft.VisualBasic.Strings.Right(VirtualDirPath, 1), "\\", false) != 0)
                {
                    VirtualDirPath = VirtualDirPath + "\\";
                }

                // ScriptMaps takes an object array holding the edited mapping strings.
                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(objAppRoot, null, "ScriptMaps", new object[]
					{
						this.ScriptArray(szISSVCDir).ToArray()
					}, null, null);
                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(objAppRoot, null, "Path", new object[]
					{
						VirtualDirPath
					}, null, null);
                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(objAppRoot, null, "AccessRead", new object[]
					{
						true
					}, null, null);
                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(objAppRoot, null, "AccessWrite", new object[]
					{
						false
					}, null, null);
                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(objAppRoot, null, "EnableDirBrowsing", new object[]
					{
						false
					}, null, null);
                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(objAppRoot, null, "EnableDefaultDoc", new object[]
					{
						true
					}, null, null);
                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(objAppRoot, null, "AccessScript", new object[]
					{
						true
					}, null, null);

                // Registers the directory as an IIS application, which the AppFriendlyName written
                // next belongs to.
                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(objAppRoot, null, "AppCreate", new object[]
					{
						true
					}, null, null, null, true);

                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(objAppRoot, null, "AppFriendlyName", new object[]
					{
						publicFun.WebVirtualDir
					}, null, null);

                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(objAppRoot, null, "DefaultDoc", new object[]
					{
						"login.aspx"
					}, null, null);

                // Writes the property changes above to the metabase; without SetInfo none of them
                // would persist.
                Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(objAppRoot, null, "SetInfo", new object[0], null, null, null, true);

                objAppRoot = null;
                objIISRoot = null;

                try
                {
                    // strPoolName is reused here to hold the virtual directory path. The pool name
                    // passed alongside it is the virtual directory name, matching the pool added
                    // earlier.
                    strPoolName = "IIS://" + szComputerName + "/W3SVC/" + publicFun.webhostName + "/ROOT/" + publicFun.WebVirtualDir;
                    this.AssignVDirToAppPool(strPoolName, publicFun.WebVirtualDir);
                }
                catch (Exception ex)
                {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                }


                publicFun.setLogInfo("Creating IIS Web Virtual Directory ... Succeed.");
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in the main sequence is logged and shown with its message, and
                // CreateWeb returns false.
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                Exception e = ex;

                publicFun.setLogInfo("Error creating IIS Web Virtual Directory.");
                publicFun.setLogInfo("The Dynamsoft Issue Tracking Anywhere installation will be canceled.");
                MessageBox.Show(HWND, "Error creating IIS Web Virtual Directory.\r\n" + e.Message, "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                return false;
            }
        }

        /// <summary>
        /// Binds to metabasePath and acts only when its schema class name ends in "VirtualDir"; for
        /// any other node it returns false and changes nothing.
        /// </summary>
        private bool AssignVDirToAppPool(string metabasePath, string appPoolName)
        {
            string schemaClass;

            DirectoryEntry vDir = new DirectoryEntry(metabasePath);
            schemaClass = vDir.SchemaClassName.ToString();
            if (schemaClass.EndsWith("VirtualDir"))
            {
                object[] parameters = new Object[3] { 0, appPoolName, true };
                // AppCreate3 receives the arguments in order: 0, the pool name and true.
                vDir.Invoke("AppCreate3", parameters);
                // Writes "2" into the first AppIsolated value of the entry's property cache.
                vDir.Properties["AppIsolated"][0] = "2";
                vDir = null;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a child of class IIsApplicationPool named appPoolName. It returns true only when
        /// the path ends in "/W3SVC/AppPools" and the commit succeeds. Every exception is swallowed
        /// and yields false.
        /// </summary>
        private bool CreateAppPool(IWin32Window HWND, string metabasePath, string appPoolName)
        {
            bool result = false;
            System.DirectoryServices.DirectoryEntry objApplicationPools, objAppPool;

            try
            {
                // Pools are only added under the AppPools node. Any other path is logged and false
                // is returned without contacting IIS.
                if (metabasePath.EndsWith("/W3SVC/AppPools"))
                {
                    objApplicationPools = new System.DirectoryServices.DirectoryEntry(metabasePath);
                    objAppPool = objApplicationPools.Children.Add(appPoolName, "IIsApplicationPool");
                    objAppPool.Properties["AppPoolIdentityType"][0] = 2; //2 = Network Service
                    // The child and its identity type reach the metabase only through this commit.
                    objAppPool.CommitChanges();
                    objAppPool = null;
                    objApplicationPools = null;
                    result = true;
                }
                else
                {
                    publicFun.setLogInfo("Failed in CreateAppPool: application pools can only be created in the /W3SVC/AppPools node.");
                }
            }
            catch (Exception ex)
            {
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }
            finally
            {
                // Clears the references on every path out, including after an exception.
                objAppPool = null;
                objApplicationPools = null;
            }

            return result;
        }

        /// <summary>
        /// Reads the ScriptMaps of the node at szSrcDir, which CreateWeb passes the W3SVC service
        /// path for. It returns each entry as a string with "v1.1.4322" replaced by "v2.0.50727".
        /// An entry naming ...\v1.1.4322\aspnet_isapi.dll comes back as
        /// ...\v2.0.50727\aspnet_isapi.dll. When the node has no ScriptMaps, the list is empty.
        /// </summary>
        private ArrayList ScriptArray(string szSrcDir)
        {
            DirectoryEntry Site = new DirectoryEntry(szSrcDir);

            ArrayList arrScriptMaps = new ArrayList();
            string szScriptMapsItem;

            foreach (string szKey in Site.Properties.PropertyNames)
            {
                // Both sides are lowercased, so the property matches however its name is cased.
                if (Microsoft.VisualBasic.CompilerServices.StringType.StrCmp(szKey.ToLower(), "ScriptMaps".ToLower(), false) == 0)
                {
                    PropertyValueCollection Maps = Site.Properties[szKey];
                    int nMaps = Maps.Count;
                    // Copies every value from index 0 to nMaps - 1 in order, so the output keeps
                    // the source order.
                    for (int i = 0; i <= nMaps - 1; i++)
                    {
                        szScriptMapsItem = Maps[i].ToString();
                        // The replacement is case-sensitive and changes every occurrence in the
                        // entry, and entries without it pass through unchanged.
                        szScriptMapsItem = Microsoft.VisualBasic.Strings.Replace(szScriptMapsItem, "v1.1.4322", "v2.0.50727", 1, -1, Microsoft.VisualBasic.CompareMethod.Binary);
                        arrScriptMaps.Add(szScriptMapsItem);
                    }
                }
            }

            return arrScriptMaps;
        }
    }
}
