/*
 * Collects the server, database and authentication choices. The Load handler fills the boxes from
 * the public fields, or in mode 2 from the saved settings first. OK validates the entries and
 * writes them back to those fields, and mode 2 then applies them to the server and the settings
 * file before closing. The caller sets operatType and any default fields before showing the form
 * and reads the fields back after an OK result. Any close without OK asks for confirmation.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ITADBConfig
{
	/// <summary>
	/// Asks for the database server, the database name and a login. operatType 0 (install) and 1
	/// (uninstall) only hand the values back to the caller after OK; they are the admin
	/// credentials used on master. operatType 2 (run with no arguments) configures the
	/// connection itself: the login gets access to the database and DbConfigure is written in
	/// the program folder.
	/// </summary>
	public class frmInputDbInfo : Form
	{
		private IContainer components;

		private Label Label1;

		private Label label2;

		private Label label3;

		private Label label4;

		private Label label5;

		private TextBox txtServer;

		private TextBox txtDatabase;

		private TextBox txtUser;

		private TextBox txtPassword;

		[AccessedThroughProperty("rdoWindows")]
		private RadioButton _rdoWindows;

		private RadioButton rdoSql;

		[AccessedThroughProperty("btnOk")]
		private Button _btnOk;

		[AccessedThroughProperty("btnCancel")]
		private Button _btnCancel;

		/// <summary>
		/// 0 = install, 1 = uninstall, 2 = configure the connection of an installed system.
		/// </summary>
		public int operatType;

		/// <summary>
		/// These defaults are what the boxes show on Load unless mode 2 finds saved settings.
		/// </summary>
		public string strDatabaseServer = "";

		public string strDatabase = "ITA";

		public string strUser = "sa";

		public string strPwd = "";

		/// <summary>
		/// The value of publicFun.authenticationType: 0 = Windows, 1 = SQL Server.
		/// </summary>
		public int authentication = 1;

		[DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
		public static extern int _controlfp(int _EM_OVERFLOW, int _MCW_EM);

		public frmInputDbInfo()
		{
			base.Load += this.InputDbInfo_Load;
			base.Closing += this.InputDbInfo_Closing;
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

		internal virtual RadioButton rdoWindows
		{
			get
			{
				return this._rdoWindows;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (this._rdoWindows != null)
				{
					this._rdoWindows.CheckedChanged -= this.rdoWindows_CheckedChanged;
				}
				this._rdoWindows = value;
				if (this._rdoWindows != null)
				{
					this._rdoWindows.CheckedChanged += this.rdoWindows_CheckedChanged;
				}
			}
		}

		internal virtual Button btnOk
		{
			get
			{
				return this._btnOk;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnOk != null)
				{
					this._btnOk.Click -= this.btnOk_Click;
				}
				this._btnOk = value;
				if (this._btnOk != null)
				{
					this._btnOk.Click += this.btnOk_Click;
				}
			}
		}

		internal virtual Button btnCancel
		{
			get
			{
				return this._btnCancel;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnCancel != null)
				{
					this._btnCancel.Click -= this.btnCancel_Click;
				}
				this._btnCancel = value;
				if (this._btnCancel != null)
				{
					this._btnCancel.Click += this.btnCancel_Click;
				}
			}
		}

		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			_controlfp(524319, 16);
			this.Label1 = new Label();
			this.label2 = new Label();
			this.txtServer = new TextBox();
			this.label3 = new Label();
			this.txtDatabase = new TextBox();
			this.rdoWindows = new RadioButton();
			this.rdoSql = new RadioButton();
			this.label4 = new Label();
			this.txtUser = new TextBox();
			this.label5 = new Label();
			this.txtPassword = new TextBox();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			base.SuspendLayout();
			this.Label1.Location = new Point(24, 12);
			this.Label1.Name = "Label1";
			this.Label1.Size = new Size(310, 40);
			this.Label1.TabIndex = 0;
			this.label2.Location = new Point(24, 62);
			this.label2.Name = "label2";
			this.label2.Size = new Size(114, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Database server:";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;
			this.txtServer.BorderStyle = BorderStyle.FixedSingle;
			this.txtServer.Location = new Point(144, 60);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new Size(190, 21);
			this.txtServer.TabIndex = 1;
			this.label3.Location = new Point(24, 92);
			this.label3.Name = "label3";
			this.label3.Size = new Size(114, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Database name:";
			this.label3.TextAlign = ContentAlignment.MiddleLeft;
			this.txtDatabase.BorderStyle = BorderStyle.FixedSingle;
			this.txtDatabase.Location = new Point(144, 90);
			this.txtDatabase.Name = "txtDatabase";
			this.txtDatabase.Size = new Size(190, 21);
			this.txtDatabase.TabIndex = 2;
			this.rdoWindows.Location = new Point(24, 120);
			this.rdoWindows.Name = "rdoWindows";
			this.rdoWindows.Size = new Size(310, 20);
			this.rdoWindows.TabIndex = 3;
			this.rdoWindows.Text = "Windows authentication";
			this.rdoSql.Location = new Point(24, 142);
			this.rdoSql.Name = "rdoSql";
			this.rdoSql.Size = new Size(310, 20);
			this.rdoSql.TabIndex = 4;
			this.rdoSql.Text = "SQL Server authentication";
			this.label4.Location = new Point(40, 172);
			this.label4.Name = "label4";
			this.label4.Size = new Size(98, 16);
			this.label4.TabIndex = 0;
			this.label4.Text = "Login name:";
			this.label4.TextAlign = ContentAlignment.MiddleLeft;
			this.txtUser.BorderStyle = BorderStyle.FixedSingle;
			this.txtUser.Location = new Point(144, 170);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new Size(190, 21);
			this.txtUser.TabIndex = 5;
			this.label5.Location = new Point(40, 202);
			this.label5.Name = "label5";
			this.label5.Size = new Size(98, 16);
			this.label5.TabIndex = 0;
			this.label5.Text = "Password:";
			this.label5.TextAlign = ContentAlignment.MiddleLeft;
			this.txtPassword.BorderStyle = BorderStyle.FixedSingle;
			this.txtPassword.Location = new Point(144, 200);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new Size(190, 21);
			this.txtPassword.TabIndex = 6;
			this.btnOk.Location = new Point(157, 240);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(86, 24);
			this.btnOk.TabIndex = 7;
			this.btnOk.Text = "&OK";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(253, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(86, 24);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "&Cancel";
			base.AutoScale = false;
			this.AutoScaleBaseSize = new Size(6, 14);
			this.ClientSize = new Size(352, 276);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.btnOk);
			base.Controls.Add(this.txtPassword);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.txtUser);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.rdoSql);
			base.Controls.Add(this.rdoWindows);
			base.Controls.Add(this.txtDatabase);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.txtServer);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.Label1);
			this.Font = new Font("Arial", 8.5f);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.Name = "frmInputDbInfo";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Input Database Information";
			base.ResumeLayout(false);
		}

		private void InputDbInfo_Load(object sender, EventArgs e)
		{
			if (this.operatType == 2)
			{
				this.Label1.Text = "Please input the database and the login " + publicFun.ITA + " connects with:";
				// The current settings come from the DbConfigure file beside the program.
				if (publicFun.readInstallConfig())
				{
					this.strDatabaseServer = publicFun.DatabaseServer;
					this.strDatabase = publicFun.DatabaseName;
					// Only the trimmed value "yes" counts as Windows authentication; with Windows
					// the user and password fields keep their defaults ("sa" and empty), shown in
					// disabled boxes.
					this.authentication = publicFun.authentication.Trim() == "yes" ? 0 : 1;
					if (this.authentication == 1)
					{
						this.strUser = publicFun.LoginUser;
						this.strPwd = publicFun.loginPassword;
					}
				}
			}
			else
			{
				this.Label1.Text = "Please input information of login user which is member of the sysadmin and securityadmin fixed server roles:";
			}
			this.txtServer.Text = this.strDatabaseServer;
			this.txtDatabase.Text = this.strDatabase;
			this.txtUser.Text = this.strUser;
			this.txtPassword.Text = this.strPwd;
			this.rdoWindows.Checked = this.authentication == 0;
			this.rdoSql.Checked = this.authentication != 0;
			// Called directly so the login boxes match the chosen option even when setting Checked
			// above changed nothing and raised no event.
			this.rdoWindows_CheckedChanged(this, EventArgs.Empty);
		}

		private void rdoWindows_CheckedChanged(object sender, EventArgs e)
		{
			// A Windows login takes the account of the running process, so name and password
			// are not asked.
			this.txtUser.Enabled = !this.rdoWindows.Checked;
			this.txtPassword.Enabled = !this.rdoWindows.Checked;
		}

		/// <summary>
		/// Checks the server, then the database, then the login name (only for SQL Server
		/// authentication), and shows the first failure; the password may be empty.
		/// </summary>
		private bool blnCheckInputData()
		{
			string message = null;
			if (this.txtServer.Text.Trim().Equals(""))
			{
				message = "Please enter Database server.";
			}
			else if (this.txtDatabase.Text.Trim().Equals(""))
			{
				message = "Please enter Database name.";
			}
			else if (this.rdoSql.Checked && this.txtUser.Text.Trim().Equals(""))
			{
				message = "Please enter Login name.";
			}
			if (message != null)
			{
				MessageBox.Show(this, message, publicFun.ITA, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			return true;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (!this.blnCheckInputData())
			{
				return;
			}
			// The server name is kept as typed while the database name is trimmed; with Windows
			// authentication the user and password are stored empty.
			this.strDatabaseServer = this.txtServer.Text;
			this.strDatabase = this.txtDatabase.Text.Trim();
			this.authentication = this.rdoWindows.Checked ? 0 : 1;
			this.strUser = this.rdoWindows.Checked ? "" : this.txtUser.Text;
			this.strPwd = this.rdoWindows.Checked ? "" : this.txtPassword.Text;
			// In mode 2 a failed save returns with DialogResult unset, so the form stays open with
			// the entries for another try; btnOk has no DialogResult of its own, so only the next
			// line closes the form with OK.
			if (this.operatType == 2 && !this.blnSaveConfig())
			{
				return;
			}
			base.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Gives the login access to the database and writes DbConfigure in the program folder,
		/// keeping the web site and virtual directory read from the old file.
		/// </summary>
		private bool blnSaveConfig()
		{
			// The 0/1 value maps onto publicFun.authenticationType by its numeric value.
			publicFun.authenticationType type = (publicFun.authenticationType)this.authentication;
			SqlConnection conn = publicFun.getSqlConnection(this, type, this.strDatabaseServer, this.strUser, this.strPwd);
			// A null connection ends the save with false, which keeps the dialog open in
			// btnOk_Click.
			if (conn == null)
			{
				return false;
			}
			// The login is stored in publicFun before the later steps, so it stays there even if
			// one of them fails.
			publicFun.LoginUser = this.strUser;
			publicFun.loginPassword = this.strPwd;
			int result = publicFun.SetLoginUser(this, conn, type, this.strDatabase, this.operatType);
			// The connection is closed before the result is checked, so it is also closed when
			// SetLoginUser does not return 1.
			conn.Close();
			if (result != 1)
			{
				return false;
			}
			// Any result other than 1 from writeInstallConfig, as with SetLoginUser above, counts
			// as failure; the settings go to Application.StartupPath.
			if (publicFun.writeInstallConfig(type, this.strDatabaseServer, this.strDatabase, publicFun.webhostName, publicFun.WebVirtualDir, Application.StartupPath, this.operatType) != 1)
			{
				return false;
			}
			MessageBox.Show(this, "The database connection has been configured.", publicFun.ITA, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return true;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void InputDbInfo_Closing(object sender, CancelEventArgs e)
		{
			// Any close without an OK result, including Cancel and the title-bar close box, asks
			// for confirmation; the default button is Cancel, so pressing Enter keeps the form
			// open.
			if (base.DialogResult != DialogResult.OK && MessageBox.Show(publicFun.cancelInfo, publicFun.ITA, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
			{
				e.Cancel = true;
			}
		}
	}
}
