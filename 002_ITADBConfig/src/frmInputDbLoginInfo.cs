/*
 * Prompts for the application login on the caller's admin connection. The Load handler names the
 * target database in the prompt. OK checks that a name was given and looks it up on master; if the
 * name already exists or is 'sa', it asks whether to choose another before accepting. Closing
 * without OK asks for confirmation.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ITADBConfig
{
	/// <summary>
	/// Asks for the SQL Server login that the web application will connect with. On OK the
	/// name and password are left in publicFun.LoginUser and publicFun.loginPassword. The caller
	/// sets conn (an open admin connection) and dbName before showing it.
	/// </summary>
	public class frmInputDbLoginInfo : Form
	{
		private IContainer components;

		private Label Label1;

		private Label label2;

		private Label label3;

		private TextBox txtUser;

		private TextBox txtPassword;

		[AccessedThroughProperty("btnOk")]
		private Button _btnOk;

		[AccessedThroughProperty("btnCancel")]
		private Button _btnCancel;

		/// <summary>
		/// Must be open before OK is pressed; the lookup runs on it directly and leaves its current
		/// database set to master.
		/// </summary>
		public SqlConnection conn;

		public string dbName;

		[DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
		public static extern int _controlfp(int _EM_OVERFLOW, int _MCW_EM);

		public frmInputDbLoginInfo()
		{
			base.Load += this.InputDbLoginInfo_Load;
			base.Closing += this.InputDbLoginInfo_Closing;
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
			this.txtUser = new TextBox();
			this.label3 = new Label();
			this.txtPassword = new TextBox();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			base.SuspendLayout();
			this.Label1.Location = new Point(24, 16);
			this.Label1.Name = "Label1";
			this.Label1.Size = new Size(310, 52);
			this.Label1.TabIndex = 0;
			this.label2.Location = new Point(40, 88);
			this.label2.Name = "label2";
			this.label2.Size = new Size(98, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Login name:";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;
			this.txtUser.BorderStyle = BorderStyle.FixedSingle;
			this.txtUser.Location = new Point(144, 86);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new Size(172, 21);
			this.txtUser.TabIndex = 1;
			this.label3.Location = new Point(40, 123);
			this.label3.Name = "label3";
			this.label3.Size = new Size(98, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Password:";
			this.label3.TextAlign = ContentAlignment.MiddleLeft;
			this.txtPassword.BorderStyle = BorderStyle.FixedSingle;
			this.txtPassword.Location = new Point(144, 121);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new Size(172, 21);
			this.txtPassword.TabIndex = 2;
			this.btnOk.Location = new Point(157, 180);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(86, 24);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "&OK";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(253, 180);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(86, 24);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "&Cancel";
			base.AutoScale = false;
			this.AutoScaleBaseSize = new Size(6, 14);
			this.ClientSize = new Size(352, 215);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.btnOk);
			base.Controls.Add(this.txtPassword);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.txtUser);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.Label1);
			this.Font = new Font("Arial", 8.5f);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.Name = "frmInputDbLoginInfo";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Input Database Login Information";
			base.ResumeLayout(false);
		}

		private void InputDbLoginInfo_Load(object sender, EventArgs e)
		{
			this.Label1.Text = "Please input the login name and password " + publicFun.ITA + " will use to connect to the database '" + this.dbName + "':";
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// The name is checked trimmed but stored as typed, so surrounding spaces reach
			// LoginUser.
			string login = this.txtUser.Text;
			if (login.Trim().Equals(""))
			{
				MessageBox.Show(this, "Please enter Login name.", publicFun.ITA, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			DataSet dataSet = new DataSet();
			try
			{
				// Switching to master changes the database context of the caller's connection, and
				// it stays there after the dialog closes.
				new SqlCommand("USE MASTER", this.conn).ExecuteNonQuery();
				SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
				sqlDataAdapter.SelectCommand = new SqlCommand("EXEC sp_helplogins @LoginNamePattern", this.conn);
				// The name goes in as a parameter value, not spliced into the SQL text; any rows
				// in the first result set mean a matching login exists.
				sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@LoginNamePattern", login);
				sqlDataAdapter.Fill(dataSet);
			}
			catch (Exception ex)
			{
				// Yes keeps the dialog open for another try; No gives up like Cancel.
				if (MessageBox.Show(ex.Message + "\r\nDo you want to try again?", publicFun.ITA, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
				{
					base.DialogResult = DialogResult.Cancel;
					this.Close();
				}
				return;
			}
			// An existing login is kept and its password is set to the one entered here.
			if (dataSet.Tables[0].Rows.Count > 0)
			{
				// The 'sa' check ignores case through ToLower; Yes keeps the dialog open for
				// another name, and No accepts this one.
				string question = login.ToLower() == "sa" ? "The login name 'sa' is not recommended for " + publicFun.ITA + ".\r\nDo you want to input another?" : "The login name '" + login + "' already exists on the database \r\nDo you want to input another?";
				if (MessageBox.Show(question, publicFun.ITA, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					return;
				}
			}
			// The password is not checked and may be empty.
			publicFun.LoginUser = login;
			publicFun.loginPassword = this.txtPassword.Text;
			base.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void InputDbLoginInfo_Closing(object sender, CancelEventArgs e)
		{
			// A close without OK, whether from Cancel, the No answer in the error prompt or the
			// close box, asks for confirmation; Enter picks Cancel and keeps the form open.
			if (base.DialogResult != DialogResult.OK && MessageBox.Show(publicFun.cancelInfo, publicFun.ITA, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
			{
				e.Cancel = true;
			}
		}
	}
}
