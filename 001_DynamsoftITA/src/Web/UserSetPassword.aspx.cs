/*
 * Lets a user set a new password from a link that carries an authentication code in the "code"
 * query parameter and, for hosted installations, an organization id in "id". Each load first
 * points the database configuration at the organization's "ITA"+id database when hosted, then
 * reads the password policy, and on the first GET checks the code by loading its Authentication
 * record. Saving loads the same record, sets the password on the user it names and deletes the
 * record. A general exception redirects to the error page, while ITAException messages stay on the
 * page.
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
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for UserSetPassword.
	/// </summary>
	public class UserSetPassword : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputText txtNewPassword;
		protected System.Web.UI.HtmlControls.HtmlInputText txtRetypepassword;

		private string ERRORPREFIX = "Error: ";
		/// <summary>
		/// Set from CommonHosted on each load, and set to true by InitInfo when an organization id
		/// is present.
		/// </summary>
		protected bool IsHosted;

		protected System.Web.UI.WebControls.Label lblInfo;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdNarrowContent;
		protected System.Web.UI.HtmlControls.HtmlTable tblInfo;

		/// <summary>
		/// Policy values read on every load; the minimum length and the history count fill the %d
		/// and %h placeholders in error messages.
		/// </summary>
		private int m_iPasswordMinLength;
		private int m_iPasswordMaxDay;
		private int m_iPasswordHistoryCount;
		/// <summary>
		/// Order matters: in hosted mode SetDBConfig stores the organization's database settings
		/// before InitPasswordPolicy and InitInfo create their default DbProvider. Error text and
		/// the info table are reset first so that messages from an earlier request don't stay on
		/// the page.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			IsHosted = CommonHosted.CheckIsHosted();

			tblInfo.Visible = false;
			lblErrMessage.Text = "";
			if (IsHosted)
			{
				SetDBConfig();
			}
			InitPasswordPolicy();
			if (!IsPostBack)
			{
				InitInfo();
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
			EnumFlag enumFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;
			lblErrMessage.Text = "";
			try
			{
				// A mismatch is raised as ITAException so that it shows in lblErrMessage like the
				// other validation errors.
				if (txtNewPassword.Value != txtRetypepassword.Value)
				{
					throw new ITAException(EnumITAException.enumUserPasswordConfirmFail);
				}

				objDbProvider = new DbProvider();


				Dynamsoft.ITA.Business.Authentication objAuthentication = new Dynamsoft.ITA.Business.Authentication(this.GetAuthenticationCode(), objDbProvider);
				Dynamsoft.ITA.Business.User objUser = new Dynamsoft.ITA.Business.User(objAuthentication.GetUserID(), objDbProvider);

				objUser.SetPassword(txtNewPassword.Value);
				// The record is deleted only after SetPassword returns, so a rejected password
				// leaves the code usable for another attempt.
				objAuthentication.Delete();
				enumFlag = EnumFlag.Success;

			}
			catch (ITAException exp)
			{
				// Fills the policy placeholders; for example, with a minimum length of 8, "at
				// least %d characters" becomes "at least 8 characters".
				string strEM = exp.Message.Replace("%d", m_iPasswordMinLength.ToString());
				strEM = strEM.Replace("%h", m_iPasswordHistoryCount.ToString());
				lblErrMessage.Text = ERRORPREFIX + strEM;
				enumFlag = EnumFlag.ITAException;
			}
			catch (System.Exception exp)
			{
				lblErrMessage.Text = exp.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
					objDbProvider.CloseConnection();
				// On success the form is hidden and Cancel becomes Return, which still redirects
				// to Login.aspx.
				if (enumFlag == EnumFlag.Success)
				{
					tblInfo.Visible = true;
					tdNarrowContent.Visible = false;
					lblInfo.Text = "Success: your password has been changed.";
					this.btnCancel.Text = "Return";
					this.btnSave.Visible = false;
				}
			}
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Dynamsoft.ITA.Framework.UrlHelper.Redirect("Login.aspx");
		}

		/// <summary>
		/// Only checks that the code can be loaded; the Authentication object is not kept. An
		/// organization id above 0 points the database at that organization here as well, even when
		/// CheckIsHosted returned false.
		/// </summary>
		private void InitInfo()
		{
			DbProvider objDbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				if (this.GetOrganizationID() > 0)
				{
					this.IsHosted = true;
					objDbProvider = new DbProvider(CommonHosted.GetHostedDBConfig());
					long lOrgId = this.GetOrganizationID();
					Dynamsoft.ITA.Business.Organization organization = new Dynamsoft.ITA.Business.Organization(lOrgId, objDbProvider);
					string strDBServerIP = organization.GetDBServerIP();
					string strDBName = "ITA" + organization.GetOrganizationId();
					Dynamsoft.ITA.Framework.CommonHosted.SetITADBConfig(strDBServerIP, strDBName);
				}

				objDbProvider = new DbProvider();
				Dynamsoft.ITA.Business.Authentication objAuthentication = new Dynamsoft.ITA.Business.Authentication(this.GetAuthenticationCode(), objDbProvider);

				enumFlag = EnumFlag.Success;
			}
			catch (ITAException exp)
			{
				lblErrMessage.Text = ERRORPREFIX + exp.Message;
				enumFlag = EnumFlag.ITAException;
			}
			catch (System.Exception exp)
			{
				lblErrMessage.Text = exp.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
					objDbProvider.CloseConnection();

				// Only a SystemException redirects; an ITAException stays as a message on the
				// page.
				if (enumFlag == EnumFlag.SystemException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Login.aspx");
				}
			}
		}

		/// <summary>
		/// Returns an empty string when the parameter is missing or empty; otherwise the value
		/// comes from UrlHelper.GetParameter.
		/// </summary>
		private string GetAuthenticationCode()
		{
			string strReturn = "";
			if (Request.QueryString["code"] != null && Request.QueryString["code"] != "")
			{
				strReturn = Dynamsoft.ITA.Framework.UrlHelper.GetParameter("code");
			}
			return strReturn;
		}

		/// <summary>
		/// Returns 0 when "id" is absent. A non-numeric value makes Convert.ToInt64 throw
		/// FormatException, which the callers' general catch turns into an error-page redirect.
		/// </summary>
		private long GetOrganizationID()
		{
			long lReturn = 0;
			if (Request.QueryString["id"] != null && Request.QueryString["id"] != "")
			{
				lReturn = Convert.ToInt64(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("id"));
			}
			return lReturn;
		}

		/// <summary>
		/// Any failure inside the inner block while loading the organization or storing its
		/// settings becomes enumOrganizationNotExist, so it shows on the page instead of
		/// redirecting.
		/// </summary>
		private void SetDBConfig()
		{

			DbProvider objDbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				if (IsHosted)
				{
					objDbProvider = new DbProvider(CommonHosted.GetHostedDBConfig());
					long lOrgId = Convert.ToInt64(GetOrganizationID());

					Dynamsoft.ITA.Business.Organization objOrg = null;
					try
					{
						objOrg = new Dynamsoft.ITA.Business.Organization(lOrgId, objDbProvider);
						string strSEVER = objOrg.GetDBServerIP();
						string strDBName = "ITA" + objOrg.GetOrganizationId();
						CommonHosted.SetITADBConfig(strSEVER, strDBName);
					}
					catch
					{
						throw new ITAException(EnumITAException.enumOrganizationNotExist);
					}
				}
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException exp)
			{
				lblErrMessage.Text = ERRORPREFIX + exp.Message;
				enumFlag = EnumFlag.ITAException;
			}
			catch (System.Exception exp)
			{
				lblErrMessage.Text = exp.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
					objDbProvider.CloseConnection();

				if (enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Login.aspx");
				}
			}
		}

		/// <summary>
		/// Runs on every request, postbacks included, because the fields are not kept between
		/// requests and btnSave_Click needs them.
		/// </summary>
		private void InitPasswordPolicy()
		{
			DbProvider objDbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				objDbProvider = new DbProvider();
				UserPasswordPolicy objPasswordPolicy = new UserPasswordPolicy(objDbProvider);
				m_iPasswordMinLength = objPasswordPolicy.GetPasswordMinLength();
				m_iPasswordMaxDay = objPasswordPolicy.GetPasswordMaxDay();
				m_iPasswordHistoryCount = objPasswordPolicy.GetPasswordHistoryCount();
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException exp)
			{
				lblErrMessage.Text = ERRORPREFIX + exp.Message;
				enumFlag = EnumFlag.ITAException;
			}
			catch (System.Exception exp)
			{
				lblErrMessage.Text = exp.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
					objDbProvider.CloseConnection();

				if (enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Login.aspx");
				}
			}
		}

	}
}
