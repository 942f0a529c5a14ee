/*
 * Shows and edits the user password policy held by UserPasswordPolicy. The first request fills the
 * checkboxes and number boxes from the stored policy, and later requests keep what was posted.
 * Changing the enable checkbox saves the enabled flag at once and turns the other inputs on or
 * off. Save validates the two numbers, then writes the full policy when the policy is enabled or
 * only the flag when it is not. Each handler opens its own DbProvider, closes it in finally, and
 * shows errors HTML-encoded in lblErrMessage.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for PasswordPolicy.
	/// </summary>
	public class PasswordPolicy : System.Web.UI.Page
	{
		/// <summary>
		/// Put before every message shown in lblErrMessage. The message itself is HTML-encoded
		/// because a Label writes its text into the page unescaped.
		/// </summary>
		private string ERRORMESSAGEPEFIX = "Error: ";
		private string ERRORPREFIX = "Error: ";
				
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblPasswordPolicy;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkPasswordComplexityRequired;
		protected System.Web.UI.HtmlControls.HtmlInputText txtMinimumPasswordLength;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblEnforcePasswordHistory;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblMinimumPasswordLength;
		protected System.Web.UI.HtmlControls.HtmlInputText txtEnforcePasswordHistory;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkEnablePasswordPolicy;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Reset on every request so an earlier error is not shown again; the non-breaking
			// space keeps the label from rendering empty.
			lblErrMessage.Text="&nbsp;";

			// Only the first request loads from the database. On postback the controls keep what
			// the user posted, which the save handlers then read.
			if (! IsPostBack)
			{
				LoadData();
			}

		}

		override protected void OnInit(System.EventArgs e)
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
			this.chkEnablePasswordPolicy.ServerChange += new System.EventHandler(this.chkEnablePasswordPolicy_ServerChange);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		

		private void LoadData()
		{
			DbProvider dbProvider = null;

			try
			{
				dbProvider = new DbProvider();

				UserPasswordPolicy upp = new UserPasswordPolicy(dbProvider);
				
				int userPasswordPolicyId = upp.GetUserPasswordPolicyId();
				bool isPasswordComplexityRequired = upp.GetIsPasswordComplexityRequired();						
				int passwordMinLength = upp.GetPasswordMinLength();
				int passwordMaxDay = upp.GetPasswordMaxDay();
				int passwordHistoryCount = upp.GetPasswordHistoryCount();
				bool isEnableSecurity = upp.GetIsEnableSecurity();
				
				//set value into control
				txtMinimumPasswordLength.Value = passwordMinLength.ToString();
				txtEnforcePasswordHistory.Value = passwordHistoryCount.ToString();

				if (isPasswordComplexityRequired)
				{
					chkPasswordComplexityRequired.Checked = true;
				}
				else
				{
					chkPasswordComplexityRequired.Checked = false;
				}

				if (isEnableSecurity)
				{
					chkEnablePasswordPolicy.Checked = true;
				}
				else
				{					
					chkEnablePasswordPolicy.Checked = false;
				}

			}
			catch(ITAException dbException)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX + HttpUtility.HtmlEncode(dbException.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX + HttpUtility.HtmlEncode(ex.Message);
			}
			finally
			{
				if( dbProvider != null )
					dbProvider.CloseConnection();
			}
		}

		/// <summary>
		/// ASP.NET raises change events before a button click in the same postback. If the box
		/// changed, the enabled flag is therefore written here even when a Save in that postback
		/// later fails validation.
		/// </summary>
		private void chkEnablePasswordPolicy_ServerChange(object sender, System.EventArgs e)
		{
			DbProvider dbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();

				UserPasswordPolicy upp = new UserPasswordPolicy(dbProvider);
				bool isEnableSecurity = chkEnablePasswordPolicy.Checked;

				// Only the enabled flag is saved here; the other stored fields are left as they
				// are.
				upp.SetUserPasswordPolicyInfo(isEnableSecurity, dbProvider);
				
				// The three inputs are disabled while the policy is off, so they cannot be edited
				// until it is turned back on.
				if (isEnableSecurity==true)
				{
					txtMinimumPasswordLength.Disabled = false;
					txtEnforcePasswordHistory.Disabled = false;
					chkPasswordComplexityRequired.Disabled = false;

				}
				else
				{
					txtMinimumPasswordLength.Disabled = true;
					txtEnforcePasswordHistory.Disabled = true;
					chkPasswordComplexityRequired.Disabled = true;
				}		
				
				enumFlag = EnumFlag.Success;
			}
			catch(ITAException dbException)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX + HttpUtility.HtmlEncode(dbException.Message);

				enumFlag = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX + HttpUtility.HtmlEncode(ex.Message);

				enumFlag = EnumFlag.SystemException;
			}	
			finally
			{
				if(dbProvider != null)
					dbProvider.CloseConnection();
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
            // Stays disabled for the rest of the request and is re-enabled only in the catch
            // blocks, so after an error the user can try again.
            btnSave.Enabled = false;
			DbProvider dbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();

				UserPasswordPolicy upp = new UserPasswordPolicy(dbProvider);
				int userPasswordPolicyId = upp.GetUserPasswordPolicyId();
				bool isEnableSecurity = chkEnablePasswordPolicy.Checked;

				// An empty box counts as 0, so it passes validation and is saved as 0.
				if(txtEnforcePasswordHistory.Value=="")
				{
					txtEnforcePasswordHistory.Value=0.ToString();
				}
				if(txtMinimumPasswordLength.Value=="")
				{
					txtMinimumPasswordLength.Value=0.ToString();
				}
				// Throws ITAException on a bad value; the ITAException catch then shows the
				// message and the page stays put with no redirect.
				ValidateFields();

				// When the policy is off only the flag is saved and the typed numbers are ignored,
				// just as ValidateFields skips them.
				if (isEnableSecurity==true)
				{
					int passwordMinLength = Convert.ToInt32(txtMinimumPasswordLength.Value);
					int passwordHistoryCount = Convert.ToInt32(txtEnforcePasswordHistory.Value);
					bool isPasswordComplexityRequired = chkPasswordComplexityRequired.Checked;					
				
					upp.SetUserPasswordPolicyInfo(
						userPasswordPolicyId, 
						isPasswordComplexityRequired, 
						passwordMinLength,
						passwordHistoryCount,
						isEnableSecurity,
						dbProvider);
				}
				else
				{
					upp.SetUserPasswordPolicyInfo(
						isEnableSecurity,
						dbProvider);				
				}

				enumFlag = EnumFlag.Success;

			}
			catch(ITAException dbException)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX + HttpUtility.HtmlEncode(dbException.Message);
				btnSave.Enabled = true;
				enumFlag = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX + HttpUtility.HtmlEncode(ex.Message);
				btnSave.Enabled = true;
				enumFlag = EnumFlag.SystemException;
			}	
			finally
			{
				if(dbProvider != null)
					dbProvider.CloseConnection();

				// Redirects run here, after the connection is closed. Success goes to the
				// information page, and any other exception goes to the error page with this page
				// as the return path. An ITAException leaves the user on this page with its
				// message.
				if(enumFlag == EnumFlag.Success)
                {
					string strRedirectUrl="Information.aspx?Title="+ UrlHelper.Encode("Password Policy")+"&Message="+UrlHelper.Encode("Success : you have modified Password Policy!");
					UrlHelper.Redirect(strRedirectUrl, true);
                }
                else if (enumFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "SystemSettingManage/PasswordPolicy.aspx");
                }
			}
		}

		public void ValidateFields()
		{			
			// The checks run only when the policy is enabled, the one case in which Save uses the
			// numbers.
			if(chkEnablePasswordPolicy.Checked==true)
			{
				IsValidPasswordMinLength();
				
				IsValidPasswordHistoryCount();			
			}
		}
		public void IsValidPasswordMinLength()
		{
			string strValue = txtMinimumPasswordLength.Value;
			// A null or non-numeric value raises the min-length error. A numeric value of 32768 or
			// more, such as 40000, raises the range error, and anything else returns normally.
			if(strValue == null || !Common.IsNumeric(strValue))
			{
				throw new ITAException(EnumITAException.enumPasswordPolicyMinLengthError);
			}
			else if (Convert.ToInt32(strValue) >= 32768)
			{
				throw new ITAException(@"""Minimum password length"" must be less then 32768");
			}
			else{
				return;
			}
		}
		private void IsValidPasswordHistoryCount()
		{
			string strValue = txtEnforcePasswordHistory.Value;
			// Same checks as for the minimum length, but with the history-count error code and
			// message.
			if(strValue == null || !Common.IsNumeric(strValue))
			{
				throw new ITAException(EnumITAException.enumPasswordPolicyHistoryCountError);
			}
			else if (Convert.ToInt32(strValue) >= 32768)
			{
				throw new ITAException(@"""passwords remembered"" must be less then 32768");
			}
			else{
				return;
			}
		}
		
	}
}
