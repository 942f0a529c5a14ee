/*
 * Lets the signed-in user change their password. Page_Load sends anyone without a current user to
 * the error page with Login.aspx as the return page. Save first checks that the new and retyped
 * passwords match, then loads the password policy, calls User.SetPassword for the current user and
 * stores the reloaded user as the current user. On success it shows an information page that leads
 * back to the profile.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Data.SqlClient;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web.UserManage
{
	/// <summary>
	/// Summary description for ChangePassword.
	/// </summary>
	public class ChangePassword : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputText txtNewPassword;
		protected System.Web.UI.HtmlControls.HtmlInputText txtOldPassword;
		protected System.Web.UI.HtmlControls.HtmlInputText txtRetypepassword;

		string ERRORMESSAGEPEFIX = "Error changing password: ";
		string ERRORPREFIX = "Error: ";
		/// <summary>
		/// These are filled from the password policy only so that placeholders in ITAException
		/// messages can be replaced; they stay 0 if an exception is thrown before they are loaded.
		/// </summary>
		private int m_iPasswordMinLength;
		private int m_iPasswordMaxDay;
		private int m_iPasswordHistoryCount;

		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				User objCurrentUser = AccountController.GetCurrentUser();
				if (objCurrentUser == null)
				{
					throw new ITAException(EnumITAException.enumUserNotLogin);
				}

			}
			catch (ITAException ex)
			{
				if (ex.GetExceptionEnum() == EnumITAException.enumUserNotLogin)
				{
					UrlHelper.RedirectErrorPage("please login before changing your password.", "Login.aspx");
				}
				else
				{
					lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
				}
			}
			catch (Exception ex)
			{
				lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
				UrlHelper.RedirectErrorPage(lblErrMessage.Text);
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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

		private void btnSave_Click(object sender, System.EventArgs e)
		{

					// A mismatch clears all three boxes and returns before any database work.
					if(txtNewPassword.Value != txtRetypepassword.Value)
					{
						lblErrMessage.Text = ERRORMESSAGEPEFIX + "passwords don't match.";
						txtOldPassword.Value = "";
						txtNewPassword.Value = "";
						txtRetypepassword.Value = "";
						return;
					}
					

					DbProvider objDbProvider = null;
					EnumFlag m_enumFlag = EnumFlag.Init;
					try
					{
						objDbProvider = new DbProvider();
						UserPasswordPolicy objUserPasswordPolicy = new UserPasswordPolicy(objDbProvider);
						m_iPasswordMinLength = objUserPasswordPolicy.GetPasswordMinLength();
						m_iPasswordMaxDay = objUserPasswordPolicy.GetPasswordMaxDay();
						m_iPasswordHistoryCount = objUserPasswordPolicy.GetPasswordHistoryCount();
						
						int iCurrentUserId = AccountController.GetCurrentUser().GetUserId();
						User objUser = new User(iCurrentUserId, objDbProvider);
						// The retyped value is passed as the new password; by this point it equals
						// txtNewPassword.
						objUser.SetPassword(txtOldPassword.Value, txtRetypepassword.Value);
						// Replaces the stored current user with the freshly loaded object that
						// holds the new password.
						AccountController.SetCurrentUser(objUser);
				
						m_enumFlag = EnumFlag.Success;

					}
					catch(ITAException ex)
					{
						// Fills the policy numbers into the message, for example a minimum length
						// of 8 turns "at least %d characters" into "at least 8 characters", and
						// "%h" becomes the history count.
						string sTemp = ex.Message.Replace("%d", m_iPasswordMinLength.ToString());
						sTemp = sTemp.Replace("%h", m_iPasswordHistoryCount.ToString());
						
						lblErrMessage.Text = Server.HtmlEncode(ERRORMESSAGEPEFIX + sTemp);
						txtOldPassword.Value = "";
						txtNewPassword.Value = "";
						txtRetypepassword.Value = "";

						m_enumFlag = EnumFlag.ITAException;
					}
					catch(Exception ex)
					{
						lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
						m_enumFlag = EnumFlag.SystemException;
					}
					finally
					{
						if (objDbProvider != null) 
						{
							objDbProvider.CloseConnection();
						}
						// An ITAException causes no redirect, so the user stays on the page with
						// the message and empty boxes. Only success and other exceptions redirect,
						// after the connection has been closed.
						if (m_enumFlag == EnumFlag.Success)
						{
							string sUrl = "Information.aspx?Title=" + UrlHelper.Encode("Change Password") + "&Message=" + UrlHelper.Encode("Success : You have changed your password!");
							UrlHelper.Redirect(sUrl, "UserManage/Profile.aspx");
						}
						else if(m_enumFlag == EnumFlag.SystemException)
						{
							UrlHelper.RedirectErrorPage(lblErrMessage.Text, "UserManage/Profile.aspx");
						}
				
					}
			
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("UserManage/Profile.aspx");
		}

	}
}
