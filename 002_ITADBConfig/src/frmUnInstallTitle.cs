/*
 * Runs the uninstall dialog. Load resets the shared log text and registers the text box with
 * publicFun before the first message is logged. OK reads the saved install settings, asks for
 * database connection details, and lets the user keep or drop an existing database. It then
 * removes the IIS virtual directory and its app pool and swaps OK for Finish. Finish closes the
 * form with OK or Cancel, depending on the flag that the OK handler set.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.DirectoryServices;
using System.Drawing;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ITADBConfig
{
	public class frmUnInstallTitle : Form
	{
		[AccessedThroughProperty("btnOK")]
		private Button _btnOK;
		[AccessedThroughProperty("TextBox1")]
		private TextBox _TextBox1;
		[AccessedThroughProperty("btnFinish")]
		private Button _btnFinish;
		/// <summary>
		/// Set to true only once the OK handler reaches the web cleanup step; Finish reads it to
		/// choose between DialogResult.OK and Cancel.
		/// </summary>
		private bool returnvalue;
		private IContainer components;
		private int authentication;
		private string strUser;
		private string strPwd;
		private string strDatabaseServer;
		private string strDatabase;
		private bool blnDeleteDb;
		private string StrAdminPwd;
		public string szSrcDir;
		public string szSupport;
		public string szInst;
		public string szDbase;
		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "_controlfp", ExactSpelling = false, PreserveSig = true, SetLastError = false)]
		public static extern int _controlfp(int _EM_OVERFLOW, int _MCW_EM);
		internal virtual TextBox TextBox1
		{
			get
			{
				return this._TextBox1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (this._TextBox1 != null)
				{
				}
				this._TextBox1 = value;
				if (this._TextBox1 != null)
				{
				}
			}
		}
		/// <summary>
		/// The setter moves the Click handler from the old button to the new one, so the assignment
		/// in InitializeComponent is what wires btnOK_Click.
		/// </summary>
		internal virtual Button btnOK
		{
			get
			{
				return this._btnOK;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnOK != null)
				{
					this._btnOK.Click -= new EventHandler(this.btnOK_Click);
				}
				this._btnOK = value;
				if (this._btnOK != null)
				{
					this._btnOK.Click += new EventHandler(this.btnOK_Click);
				}
			}
		}
		internal virtual Button btnFinish
		{
			get
			{
				return this._btnFinish;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnFinish != null)
				{
					this._btnFinish.Click -= new EventHandler(this.btnFinish_Click);
				}
				this._btnFinish = value;
				if (this._btnFinish != null)
				{
					this._btnFinish.Click += new EventHandler(this.btnFinish_Click);
				}
			}
		}
		public frmUnInstallTitle()
		{
			base.Load += new EventHandler(this.Title_Load);
			this.InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			frmUnInstallTitle._controlfp(524319, 16);
			this.TextBox1 = new TextBox();
			this.btnOK = new Button();
			this.btnFinish = new Button();
			base.SuspendLayout();
			this.TextBox1.BackColor = SystemColors.Control;
			this.TextBox1.BorderStyle = BorderStyle.FixedSingle;
			this.TextBox1.Location = new Point(0, 9);
			this.TextBox1.Multiline = true;
			this.TextBox1.Name = "TextBox1";
			this.TextBox1.ReadOnly = true;
			this.TextBox1.Size = new Size(446, 219);
			this.TextBox1.TabIndex = 0;
			this.TextBox1.Text = "";
			this.btnOK.Location = new Point(182, 244);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(87, 24);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "&OK";
			this.btnFinish.Location = new Point(182, 244);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new Size(87, 24);
			this.btnFinish.TabIndex = 1;
			this.btnFinish.Text = "&Finish";
			this.btnFinish.Visible = false;
			base.AutoScale = false;
			base.AutoScaleBaseSize = new Size(6, 14);
			base.ClientSize = new Size(447, 280);
			base.Controls.Add(this.btnFinish);
			base.Controls.Add(this.btnOK);
			base.Controls.Add(this.TextBox1);
			base.Font = new Font("Arial", 8.5f);
			base.FormBorderStyle = FormBorderStyle.Fixed3D;
			base.MaximizeBox = false;
			base.Name = "frmUnInstallTitle";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Dynamsoft Issue Tracking Anywhere Uninstall Information";
			base.ResumeLayout(false);
		}
		private void Title_Load(object sender, EventArgs e)
		{
			publicFun.strLogInfoString = "";
			publicFun.showinfoobj = this.TextBox1;
			publicFun.setLogInfo("Dynamsoft Issue Tracking Anywhere uninstall ... Please press OK button to begin uninstall.");
		}
		/// <summary>
		/// Returns 0 for cancel, 1 when the database was deleted or not found, 2 when an error
		/// should offer a retry, and 3 when the user keeps it. An empty result set, or a delete
		/// result outside 0–2, falls through to 1.
		/// </summary>
		private int blnCheckDatabase(SqlConnection conn)
		{
			int result;
			try
			{
				string selectCommandText = "SELECT * FROM sysDatabases WHERE name = @name";
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
				DataSet DS = new DataSet();
				sqlDataAdapter.SelectCommand = new SqlCommand(selectCommandText, conn);
				// A null database name is sent as an empty string, so no row matches and the
				// method returns 1.
				sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@name", this.strDatabase ?? "");
				sqlDataAdapter.Fill(DS);
				if (DS.Tables[0].Rows.Count > 0)
				{
					publicFun.setLogInfo("Searching for an existing Dynamsoft Issue Tracking Anywhere database ... Find.");
					int answer = (int)MessageBox.Show(this, "Do you want to keep the existing Dynamsoft Issue Tracking Anywhere database on this server?", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					// Yes keeps the database.
					// No is the only answer that reaches the delete call.
					if (answer == (int)DialogResult.Yes)
					{
						publicFun.setLogInfo("Asking for database's fate ... Keep existing.");
						result = 3;
						return result;
					}
					if (answer == (int)DialogResult.Cancel)
					{
						publicFun.setLogInfo("Canceling Dynamsoft Issue Tracking Anywhere Uninstall!");
						result = 0;
						return result;
					}
					// Reached only on No. The delete helper's 0/1/2 result is passed through
					// unchanged; for example, 2 makes the caller relabel OK as Retry.
					object deleteResult = publicFun.blnDeleteDb(this, conn, this.strDatabase);
					if (Operators.ConditionalCompareObjectEqual(deleteResult, 1, false))
					{
						publicFun.setLogInfo("Asking for database's fate ... Deleted.");
						result = 1;
						return result;
					}
					if (Operators.ConditionalCompareObjectEqual(deleteResult, 2, false))
					{
						result = 2;
						return result;
					}
					if (Operators.ConditionalCompareObjectEqual(deleteResult, 0, false))
					{
						result = 0;
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MessageBox.Show(this, ex.Message, "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = 2;
				ProjectData.ClearProjectError();
				return result;
			}
			return 1;
		}
		/// <summary>
		/// Returns true when no site or virtual directory name was saved, because there is nothing
		/// to remove. It also returns true after a missing root entry has only been logged. It
		/// returns false only when an exception escapes.
		/// </summary>
		private bool DeleteWeb()
		{
			bool flag;
			string hostName = Dns.GetHostName();
			try
			{
				if (publicFun.webhostName == "" || Information.IsNothing(publicFun.webhostName) || publicFun.WebVirtualDir == "" || Information.IsNothing(publicFun.WebVirtualDir))
				{
					flag = true;
					return flag;
				}
				else
				{
					object rootEntry = RuntimeHelpers.GetObjectValue(Interaction.GetObject("IIS://" + hostName + "/W3SVC/" + publicFun.webhostName + "/ROOT", null));
					object virtualDirEntry = null;
					try
					{
						// Any failure to open the virtual directory itself is swallowed, so a
						// directory that is already gone does not stop the root-level delete.
						virtualDirEntry = RuntimeHelpers.GetObjectValue(Interaction.GetObject("IIS://" + hostName + "/W3SVC/" + publicFun.webhostName + "/ROOT/" + publicFun.WebVirtualDir, null));
					}
					catch (Exception ex)
					{
						ProjectData.SetProjectError(ex);
						ProjectData.ClearProjectError();
					}
					if (rootEntry != null)
					{
						// Only the second argument is marked copy-back, so a value written back by
						// the late-bound delete replaces WebVirtualDir before it is used as the
						// app pool name.
						bool[] copyBack = new bool[] { false, true };
						object[] arguments = new object[]
						{
							"IIsWebVirtualDir",
							publicFun.WebVirtualDir
						};
						LateBinding.LateCall(rootEntry, null, "delete", arguments, null, copyBack);
						if (copyBack[1])
						{
							publicFun.WebVirtualDir = Conversions.ToString(arguments[1]);
						}
						// The app pool is looked up by the virtual directory's name, and the
						// result of that lookup is not used here.
						this.DeleteAppPool(hostName, publicFun.WebVirtualDir);
						publicFun.setLogInfo("Deleting IIS Web Virtual Directory ... Succeed.");
					}
					else
					{
						publicFun.setLogInfo("Error: IIS Web Virtual Directory delete faild. Make sure IIS is running.");
					}
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				publicFun.setLogInfo("Deleting IIS Web Virtual Directory ... Failed.");
				publicFun.setLogInfo("The Dynamsoft Issue Tracking Anywhere installation will be canceled.");
				MessageBox.Show("Error deleting IIS Web Virtual Directory.\r\n" + ex.Message, "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				flag = false;
				ProjectData.ClearProjectError();
				return flag;
			}
			return true;
		}
		/// <summary>
		/// Walks the children of W3SVC/appPools and removes the first pool whose name matches
		/// without regard to case; for example, "ITA" matches "ita". Returns false when nothing
		/// matches.
		/// </summary>
		private bool DeleteAppPool(string serverName, string appPoolName)
		{
			DirectoryEntry directoryEntry = new DirectoryEntry("IIS://" + serverName + "/W3SVC/appPools");
			bool result = false;
			IEnumerator enumerator = null;
			try
			{
				enumerator = directoryEntry.Children.GetEnumerator();
				while (enumerator.MoveNext())
				{
					DirectoryEntry directoryEntry2 = (DirectoryEntry)enumerator.Current;
					if (appPoolName.ToLower().Equals(directoryEntry2.Name.ToLower()))
					{
						directoryEntry2.DeleteTree();
						result = true;
						break;
					}
				}
			}
			finally
			{
				// Disposes the enumerator even when DeleteTree or the name comparison throws.
				if (enumerator is IDisposable)
				{
					(enumerator as IDisposable).Dispose();
				}
			}
			directoryEntry = null;
			return result;
		}
		private void btnOK_Click(object sender, EventArgs e)
		{
			// Cleared at the start so that each cancel or retry path leaves Finish reporting
			// Cancel.
			this.returnvalue = false;
			// Lets the form repaint before the settings read and the database work block the UI
			// thread.
			Application.DoEvents();
			if (!publicFun.readInstallConfig())
			{
				// The cancel state hides OK, shows Finish relabelled Cancel, and records "0"
				// through SaveResult; the same steps appear at two more exits below.
				this.btnOK.Visible = false;
				this.btnFinish.Text = "Cancel";
				publicFun.SaveResult("0");
				this.btnFinish.Visible = true;
				return;
			}
			else
			{
				frmInputDbInfo frmInputDbInfo = new frmInputDbInfo();
				frmInputDbInfo.Text = "Remove Dynamsoft Issue Tracking Anywhere database";
				// The server and database fields are prefilled from the values that
				// readInstallConfig loaded into publicFun.
				frmInputDbInfo.operatType = 1;
				frmInputDbInfo.strDatabaseServer = publicFun.DatabaseServer;
				frmInputDbInfo.strDatabase = publicFun.DatabaseName;
				if (frmInputDbInfo.ShowDialog(this) == DialogResult.OK)
				{
					this.authentication = frmInputDbInfo.authentication;
					this.strDatabase = frmInputDbInfo.strDatabase;
					this.strDatabaseServer = frmInputDbInfo.strDatabaseServer;
					this.strPwd = frmInputDbInfo.strPwd;
					this.strUser = frmInputDbInfo.strUser;
					frmInputDbInfo = null;
					SqlConnection sqlConnection = publicFun.getSqlConnection(this, (publicFun.authenticationType)this.authentication, this.strDatabaseServer, this.strUser, this.strPwd);
					object checkResult = this.blnCheckDatabase(sqlConnection);
					if (Conversions.ToInteger(checkResult) == 0)
					{
						this.btnOK.Visible = false;
						this.btnFinish.Text = "Cancel";
						publicFun.SaveResult("0");
						this.btnFinish.Visible = true;
						return;
					}
					// On 2 the log is cleared and OK stays visible as Retry, so the next click
					// starts the whole sequence again from the settings read. Results 1 and 3 fall
					// through to the web cleanup.
					if (Conversions.ToInteger(checkResult) == 2)
					{
						publicFun.strLogInfoString = "";
						publicFun.setLogInfo("Dynamsoft Issue Tracking Anywhere uninstall ... Please press Retry button to retry uninstall.");
						this.btnOK.Text = "Retry";
						return;
					}
				}
				else
				{
					publicFun.setLogInfo("Canceling Dynamsoft Issue Tracking Anywhere Uninstall!");
					this.btnOK.Visible = false;
					this.btnFinish.Text = "Cancel";
					publicFun.SaveResult("0");
					this.btnFinish.Visible = true;
					return;
				}
			}
			// The web cleanup result is not checked; the form moves to the Finish state whatever
			// it returns.
			this.DeleteWeb();
			publicFun.setLogInfo("Please press Finish button to finish uninstall.");
			this.returnvalue = true;
			this.btnOK.Visible = false;
			this.btnFinish.Visible = true;
		}
		private void btnFinish_Click(object sender, EventArgs e)
		{
			// True only on the path that went through web cleanup; a button relabelled Cancel
			// always closes with DialogResult.Cancel.
			if (this.returnvalue)
			{
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				this.DialogResult = DialogResult.Cancel;
			}
			this.Close();
		}
	}
}
