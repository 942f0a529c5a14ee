/*
 * Shows and saves the logged-in user's own profile. On the first request, Page_Load reloads the
 * user from the database, fills the inputs and stores that fresh copy as the current user. Without
 * a login, it sends the user to the error page, which points back to Login.aspx. btnSave_Click
 * writes the edited values through SetUserInfo, then redirects to an information page on success.
 * Both methods record their outcome in an EnumFlag inside the catch blocks and act on it in
 * finally, after the connection is closed.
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
	public class Profile : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;

		protected System.Web.UI.HtmlControls.HtmlInputText txtUserName;
		protected System.Web.UI.HtmlControls.HtmlInputText txtEmail;
		protected System.Web.UI.HtmlControls.HtmlInputText txtAddress;
		protected System.Web.UI.HtmlControls.HtmlInputText txtTelephone;
		protected System.Web.UI.HtmlControls.HtmlInputText txtCellphone;
		protected System.Web.UI.WebControls.LinkButton btnChangePassword;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblProfile;
		protected System.Web.UI.HtmlControls.HtmlTextArea txtDescription;
		protected System.Web.UI.WebControls.LinkButton btnSave;


		private string ERRORMESSAGEPEFIX = "Error editing user profile: ";
		private string ERRORPREFIX = "Error: ";

		private void Page_Load(object sender, System.EventArgs e)
		{	
			// Init means no outcome has been recorded, and then finally performs no redirect.
			EnumFlag Flag = EnumFlag.Init;
			DbProvider DbProvider = null;

			try
			{
				User LoginUser = AccountController.GetCurrentUser();

				if (LoginUser != null)
				{
					if (!this.Page.IsPostBack)
					{
						DbProvider = new DbProvider();

						User CurUser = new User(LoginUser.GetUserId(), DbProvider);

						// Admin accounts get a disabled user-name box.
						if (CurUser.GetIsAdmin())
						{
							// Is admin then can't modify username.
							this.txtUserName.Disabled = true;
						}
						this.lblProfile.InnerText = "User Profile \"" + CurUser.GetUserName() + "\"";
						this.txtUserName.Value = CurUser.GetUserName();
						this.txtEmail.Value = CurUser.GetEmail();
						this.txtTelephone.Value = CurUser.GetTelephone();
						this.txtCellphone.Value = CurUser.GetCellphone();
						this.txtAddress.Value = CurUser.GetAddress();
						this.txtDescription.Value = CurUser.GetDescription();

						// Replaces the stored current user with the copy just read from the
						// database.
						AccountController.SetCurrentUser(CurUser);
					}
				}
				else
				{
					// Throwing here sends the missing login through the same catch and finally
					// redirect path as other failures.
					throw new ITAException(EnumITAException.enumUserNotLogin);
				}
			}
			catch (ITAException ex)
			{
				if (ex.GetExceptionEnum() == EnumITAException.enumUserNotLogin)
				{
					this.lblErrMessage.Text = this.ERRORPREFIX + "please login before viewing or editting your profile.";
					Flag = EnumFlag.NotExistException;
				}
				else
				{
					this.lblErrMessage.Text =  HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
					// Other ITAExceptions stay on the page with the message, with no redirect.
					Flag = EnumFlag.ITAException;
				}
			}
			catch (Exception ex)
			{
				this.lblErrMessage.Text =  HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
				Flag = EnumFlag.SystemException;
			}
			finally
			{
				if (DbProvider != null)
				{
					DbProvider.CloseConnection();
				}

				// Redirects happen only after the connection above has been closed.
				if (Flag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
				else if (Flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Login.aspx");
				}
			}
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
			this.btnChangePassword.Click += new System.EventHandler(this.btnChangePassword_Click);
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion		

		/// <summary> 
		/// exception handle
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			DbProvider DbProvider = null;
			EnumFlag Flag = EnumFlag.Init;

			try
			{
				DbProvider = new DbProvider();
				// With no logged-in user, this line throws a NullReferenceException, which the
				// general handler turns into an error-page redirect.
				int LoginUserId = AccountController.GetCurrentUser().GetUserId();
				User CurUser = new User(LoginUserId, DbProvider);

				// User name and email are trimmed, and the description is HTML-decoded before
				// saving. The active flag is passed through unchanged from the stored record.
				CurUser.SetUserInfo(this.txtUserName.Value.Trim(),this.txtEmail.Value.Trim(),
					this.txtAddress.Value,this.txtTelephone.Value,this.txtCellphone.Value,
					HttpUtility.HtmlDecode(this.txtDescription.Value), CurUser.GetIsActive());

				AccountController.SetCurrentUser(CurUser);

				Flag = EnumFlag.Success;
			}
			catch (ITAException ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORMESSAGEPEFIX + ex.Message);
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

				if (Flag == EnumFlag.Success)
				{
					// Title and message are URL-encoded because they travel as query-string
					// values.
					string InformationUrl = "Information.aspx?Title=" + UrlHelper.Encode("Modify User") + "&Message="+ UrlHelper.Encode("Success : You have modified your information!");
					UrlHelper.Redirect(InformationUrl,true);
				}
				else if (Flag == EnumFlag.SystemException)
				{
					// An ITAException sets no redirect, so the form stays up with the message
					// above it.
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "UserManage/UserList.aspx");
				}
			}
		}

		private void btnChangePassword_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("UserManage/ChangePassword.aspx");
		}
	}
}
