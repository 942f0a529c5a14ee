/*
 * A modal dialog asks for a SQL Server login name and password and opens a SQL-authenticated
 * connection with them to the server and database that the caller puts in strDataBaseServer and
 * strDatabase. Test Connection checks the login name, then opens a connection and closes it again.
 * OK stores the credentials in publicFun, opens a connection, and runs sp_helplogins in master to
 * see whether the login in strNewUser already exists. The outcome reaches the caller through
 * DialogResult together with bRetry, which marks a cancel where the user asked to enter another
 * value. The Closing handler asks the user to confirm any other close that is not OK.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;


namespace ITADBConfig
{
    public class frmInputDbOwnerInfo:Form
	{
		private System.Windows.Forms.Label _Label4;

		private System.Windows.Forms.TextBox _txtPassword;

		private System.Windows.Forms.Button _btnCancel;

		private System.Windows.Forms.Button _btnOk;

		private System.Windows.Forms.Button _btnTestLink;

		private Label label2;

		private Label label3;

		private TextBox txtUser;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Set from outside before the dialog is shown, and passed with the typed login to
		/// publicFun.strCreateConnStirng.
		/// </summary>
		public string strDataBaseServer;

		public string strDatabase;

		/// <summary>
		/// The login looked up with sp_helplogins in btnOk_Click; this form reads it but does not
		/// set it.
		/// </summary>
		public string strNewUser;

		/// <summary>
		/// Set true only when the user answers Yes to an "input another" or "try again" question;
		/// the Closing handler then skips its cancel prompt.
		/// </summary>
		public bool bRetry;


		/// <summary>
		/// Binding to the C runtime's _controlfp, called once at the start of InitializeComponent
		/// with fixed arguments, before any control is created.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="_controlfp", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		  public static extern int _controlfp(int _EM_OVERFLOW, int _MCW_EM);

		/// <summary>
		/// Load and Closing are hooked before InitializeComponent runs; with bRetry false, every
		/// close that is not OK asks for confirmation.
		/// </summary>
		public frmInputDbOwnerInfo()
		{
            base.Load += new System.EventHandler(this.InputDbInfo_Load);
		    base.Closing += new CancelEventHandler(this.AdminUser_Closing);
			this.components = null;
			this.bRetry = false;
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
		/// <summary>
		/// Each button property's setter moves its Click handler from the old button to the new
		/// one, so the assignments in InitializeComponent are what wire up the click events.
		/// </summary>
		internal virtual System.Windows.Forms.Button btnTestLink
		{
			get
			{
				return this._btnTestLink;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnTestLink != null)
				{
					this._btnTestLink.Click -= new System.EventHandler(this.btnTestLink_Click);
				}
				this._btnTestLink = value;
				if (this._btnTestLink != null)
				{
					this._btnTestLink.Click += new System.EventHandler(this.btnTestLink_Click);
				}
			}
		}
		internal virtual System.Windows.Forms.Button btnCancel
		{
			get
			{
				return this._btnCancel;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnCancel != null)
				{
					this._btnCancel.Click -= new System.EventHandler(this.btnCancel_Click);
				}
				this._btnCancel = value;
				if (this._btnCancel != null)
				{
					this._btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
				}
			}
		}
		/// <summary>
		/// No events are attached to the text boxes and label, so their setters only store the
		/// control.
		/// </summary>
		private System.Windows.Forms.TextBox txtPassword
		{
			get
			{
				return this._txtPassword;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (this._txtPassword != null)
				{
				}
				this._txtPassword = value;
				if (this._txtPassword != null)
				{
				}
			}
		}
		internal virtual System.Windows.Forms.Label Label4
		{
			get
			{
				return this._Label4;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (this._Label4 != null)
				{
				}
				this._Label4 = value;
				if (this._Label4 != null)
				{
				}
			}
		}
		internal virtual System.Windows.Forms.Button btnOk
		{
			get
			{
				return this._btnOk;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (this._btnOk != null)
				{
					this._btnOk.Click -= new System.EventHandler(this.btnOk_Click);
				}
				this._btnOk = value;
				if (this._btnOk != null)
				{
				    this._btnOk.Click += new System.EventHandler(this.btnOk_Click);
				}
			}
		}
		/// <summary>
		/// Lays out the login box with the default text "sa" and the masked password box; btnCancel
		/// carries DialogResult.Cancel.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			frmInputDbOwnerInfo._controlfp(524319, 16);
			this.label2 = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnTestLink = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.Label4 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(40, 88);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(98, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Login name:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.txtUser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtUser.Location = new System.Drawing.Point(144, 86);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(172, 21);
			this.txtUser.TabIndex = 1;
			this.txtUser.Text = "sa";
			this.txtPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtPassword.Location = new System.Drawing.Point(144, 121);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(172, 21);
			this.txtPassword.TabIndex = 2;
			this.txtPassword.Text = "";
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Location = new System.Drawing.Point(40, 123);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(98, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Password:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnTestLink.Location = new System.Drawing.Point(15, 180);
			this.btnTestLink.Name = "btnTestLink";
			this.btnTestLink.Size = new System.Drawing.Size(132, 24);
			this.btnTestLink.TabIndex = 3;
			this.btnTestLink.Text = "&Test Connection";
			this.btnOk.Location = new System.Drawing.Point(157, 180);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(86, 24);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "&OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(253, 180);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(86, 24);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "&Cancel";
			this.Label4.Location = new System.Drawing.Point(24, 16);
			this.Label4.Name = "Label4";
			this.Label4.Size = new System.Drawing.Size(298, 52);
			this.Label4.TabIndex = 0;
			this.Label4.Text = "Please input information of login user which is member of the sysadmin and securityadmin fixed server roles:";
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(352, 215);
			this.Controls.Add(this.Label4);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnTestLink);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Font = new System.Drawing.Font("Arial", 8.5f);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmInputDbOwnerInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Input Database Admin Information";
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Only the login name is checked, and only for being blank after trimming; an empty
		/// password passes. A blank name shows a warning and returns false.
		/// </summary>
		private bool blnCheckInputData()
		{
			bool result;
			if (this.txtUser.Text.Trim().Equals(""))
			{
				MessageBox.Show(this, "Please enter Login name.", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Returns an open connection that the caller owns and must close. If Open throws, the
		/// error text is shown and the method returns null; it also returns null when Open
		/// completes but the state is not Open.
		/// </summary>
		private SqlConnection pgetSqlConnection()
		{
			string strLoginUser = this.txtUser.Text;
			string strLoginPassword = this.txtPassword.Text;
            string strSqlCon = publicFun.strCreateConnStirng(publicFun.authenticationType.sql, this.strDataBaseServer,
                                                    strLoginUser, strLoginPassword, this.strDatabase);
        
			try
			{
				SqlConnection sqlConnection = new SqlConnection(strSqlCon);
				sqlConnection.Open();
				if (sqlConnection.State == System.Data.ConnectionState.Open)
				{
					return sqlConnection;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MessageBox.Show(this, ex.Message, "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ProjectData.ClearProjectError();
			}
			return null;
		}
		/// <summary>
		/// True only if pgetSqlConnection returned a connection, which is closed at once; any error
		/// has already been shown to the user.
		/// </summary>
		private bool blnTestLink()
		{
			SqlConnection sqlConnection = this.pgetSqlConnection();
			bool result;
			if (sqlConnection != null)
			{
				sqlConnection.Close();
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// The &amp;&amp; short-circuits, so no connection is tried when the login name is blank.
		/// </summary>
		private void btnTestLink_Click(object sender, System.EventArgs e)
		{
			if (this.blnCheckInputData() && this.blnTestLink())
			{
				publicFun.setLogInfo("Test connection ... Succeed.");
				MessageBox.Show(this, "Test connection succeeded.", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}
		/// <summary>
		/// The credentials go into publicFun before the connection is tried, so they stay set even
		/// when it fails. A null connection leaves the dialog open with the error already shown.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			if (this.blnCheckInputData())
			{
				publicFun.LoginUser = this.txtUser.Text;
				publicFun.loginPassword = this.txtPassword.Text;
				SqlConnection sqlConnection = this.pgetSqlConnection();
				if (sqlConnection != null)
				{
					// Switches the connection to master before sp_helplogins is run.
					SqlCommand sqlCommand = new SqlCommand("USE MASTER", sqlConnection);
					sqlCommand.ExecuteNonQuery();
					string text = "EXEC sp_helplogins @LoginNamePattern";
					SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
					DataSet dataSet = new DataSet();
					sqlDataAdapter.SelectCommand = new SqlCommand(text, sqlConnection);
					// A null strNewUser is sent as DBNull rather than left out.
					sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@LoginNamePattern", (object)this.strNewUser ?? DBNull.Value);
					DialogResult value;
					try
					{
						sqlDataAdapter.Fill(dataSet);
					}
					catch (Exception ex)
					{
						ProjectData.SetProjectError(ex);
						// Either answer closes the form with Cancel; Yes also sets bRetry, and No
						// leaves it false, so the Closing handler asks for confirmation.
						value = MessageBox.Show(ex.Message + "\r\nDo you want to try again?", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
						if (value == DialogResult.Yes)
						{
							this.bRetry = true;
							base.DialogResult = DialogResult.Cancel;
							this.Close();
							ProjectData.ClearProjectError();
							return;
						}
						base.DialogResult = DialogResult.Cancel;
						this.Close();
						ProjectData.ClearProjectError();
						return;
					}
					// Any row in the first result table means the login exists. For example,
					// strNewUser "SA" lowercases to "sa" and gets the "not recommended" question,
					// while an existing "bob" gets the "already exists" question. Answering No in
					// either case falls through and accepts the login with OK.
					if (dataSet.Tables[0].Rows.Count > 0)
					{
						if (Operators.CompareString(this.strNewUser.ToLower(), "sa", false) == 0)
						{
							value = MessageBox.Show("The login name 'sa' is not recommended for Dynamsoft Issue Tracking Anywhere.\r\nDo you want to input another?", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
							if (value == DialogResult.Yes)
							{
								this.bRetry = true;
								base.DialogResult = DialogResult.Cancel;
								this.Close();
								return;
							}
						}
						else
						{
							value = MessageBox.Show(string.Concat("The login name '" + this.strNewUser, "' already exists on the database \r\nDo you want to input another?"), "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
							if (value == DialogResult.Yes)
							{
								this.bRetry = true;
								base.DialogResult = DialogResult.Cancel;
								this.Close();
								return;
							}
						}
					}
					// Reached when no matching login was found, or when the user chose to keep the
					// existing one.
					sqlConnection.Close();
					base.DialogResult = DialogResult.OK;
					this.Close();
				}
			}
		}
		/// <summary>
		/// Prompts only when the result is not OK and bRetry is false. Any answer other than OK
		/// sets e.Cancel and keeps the dialog open.
		/// </summary>
		private void AdminUser_Closing(object sender, CancelEventArgs e)
		{
			if (base.DialogResult != DialogResult.OK & !this.bRetry && MessageBox.Show("Are you sure you want to cancel?", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
			{
				e.Cancel = true;
			}
		}
		private void InputDbInfo_Load(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Setting Cancel before Close sends this path through the confirmation prompt in
		/// AdminUser_Closing.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		private void btnNewLogin_Click(object sender, System.EventArgs e)
		{
		}
	}
}
