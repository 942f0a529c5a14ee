/*
 * Form for adding a user. Page_Load clears the error label on every request, and Save runs
 * AddUser. AddUser rejects mismatched passwords, then calls Users.AddUser with a trimmed name and
 * email and an HTML-decoded description. On success it redirects to UserAddInfo.aspx. An
 * ITAException keeps the form open with an encoded message, and any other exception goes to the
 * error page.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for frmUserAdd.
	/// </summary>
	public class frmUserAdd : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.LinkButton btnSave;

		protected System.Web.UI.HtmlControls.HtmlInputText txtUserName;
		protected System.Web.UI.HtmlControls.HtmlInputText txtPassword;
		protected System.Web.UI.HtmlControls.HtmlInputText txtRetypePassword;
		protected System.Web.UI.HtmlControls.HtmlInputText txtEmail;
		protected System.Web.UI.HtmlControls.HtmlTextArea txtDescription;
		protected System.Web.UI.HtmlControls.HtmlInputText txtAddress;
		protected System.Web.UI.HtmlControls.HtmlInputText txtTelephone;
		protected System.Web.UI.HtmlControls.HtmlInputText txtCellphone;


		private void Page_Load(object sender, System.EventArgs e)
		{		
			ClearErrorMessage();

		}
		private void ClearErrorMessage()
		{
			lblErrMessage.Text="";
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion		
		
		private string ERRORMESSAGEPREFIX = "Error adding user: ";
		private string ERRORPREFIX = "Error: ";
		
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			AddUser();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("UserManage/UserList.aspx");
		}
		/// <summary> 
		/// exception handle
		/// </summary>
		private void AddUser()
		{
			DbProvider DbProvider = null;
			EnumFlag Flag = EnumFlag.Init;

			try
			{
				// On a mismatch, both password boxes are blanked. The thrown ITAException then
				// shows "Error adding user: passwords don't match" before any database connection
				// is opened.
				if (this.txtPassword.Value != this.txtRetypePassword.Value)
				{
					this.txtPassword.Value = "";
					this.txtRetypePassword.Value = "";
					throw new ITAException("passwords don't match");
				}
				DbProvider = new DbProvider();
				Users Users = new Users(DbProvider);
				Users.AddUser(this.txtUserName.Value.Trim(), this.txtPassword.Value, this.txtEmail.Value.Trim(),
					this.txtAddress.Value, this.txtTelephone.Value, this.txtCellphone.Value, HttpUtility.HtmlDecode(this.txtDescription.Value));
				Flag = EnumFlag.Success;
			}
			catch (ITAException ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORMESSAGEPREFIX + ex.Message);
				Flag = EnumFlag.ITAException;
			}
			catch (Exception ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
				Flag = EnumFlag.SystemException;
			}
			finally
			{
				if (DbProvider != null)
				{
					DbProvider.CloseConnection();
				}

				// Redirects run after the connection is closed; an ITAException leaves the user on
				// the form.
				if (Flag == EnumFlag.Success)
				{
					UrlHelper.Redirect("UserManage/UserAddInfo.aspx");
				}
				else if (Flag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
			}

		}

	}
}
