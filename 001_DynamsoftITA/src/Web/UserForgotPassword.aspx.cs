using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for UserForgotPassword.
	/// </summary>
	public class UserForgotPassword : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputText txtUserName;
		protected System.Web.UI.HtmlControls.HtmlInputText txtEmail;
		protected System.Web.UI.WebControls.RadioButton radUserName;
		protected System.Web.UI.WebControls.RadioButton radEmail;
		protected System.Web.UI.HtmlControls.HtmlInputText txtOrganizationID;
		protected bool IsHosted = false;
		protected bool IsOrgnizationIdError = false;
        protected System.Web.UI.WebControls.Label lblInfo;
		protected System.Web.UI.HtmlControls.HtmlTable tblInfo;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdNarrowContent;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessageTitle;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessage;
		protected System.Web.UI.WebControls.LinkButton btnReturn;
		protected System.Web.UI.WebControls.Label lblOrgErrorMessage;
		protected System.Web.UI.WebControls.Label lblUserErrorMessage;
		protected System.Web.UI.WebControls.Label lblEmailErrorMessage;
		protected System.Web.UI.WebControls.TextBox txtVerify;
		protected System.Web.UI.WebControls.Label lblErrVerify;
		protected System.Web.UI.WebControls.Label lblMessage;

		private string ERRORPREFIX = "Error: ";

		private void Page_Load(object sender, System.EventArgs e)
		{
			//init control hosted setting
			IsHosted = Dynamsoft.ITA.Framework.CommonHosted.CheckIsHosted();
			clearErrorMessage();		//Clear the Error message
			tblInfo.Visible = false;
			btnReturn.Visible = false;

			if(!IsPostBack)
			{
				InitMessage();
				radUserName.Checked = true;
				txtEmail.Disabled = true;
			}
		}

		//<summary>
		// Function: clearErrorMessage
		//Description: clear the error message
		//Parameters:
		//Return: 
		//Memo: 
		//</summary>
		private void clearErrorMessage()
		{
			this.lblErrMessage.Text = "";
			this.lblOrgErrorMessage.Text = "";
			this.lblUserErrorMessage.Text = "";
			this.lblEmailErrorMessage.Text = "";	
			lblErrVerify.Text = "";
		}

		//<summary>
		// Function: InitMessage
		//Description: init the hint message
		//Parameters:
		//Return: 
		//Memo: 
		//</summary>
		private void InitMessage()
		{
			if(IsHosted)
			{
				this.lblMessage.Text = "In order to recover your password, we need to confirm your identity. Please enter your organization ID and user name or Email address.";
			}
			else
			{
				this.lblMessage.Text = "In order to recover your password, we need to confirm your identity. Please enter your user name or Email address.";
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
			this.btnReturn.Click += new System.EventHandler(this.btnReturn_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

       
		//<summary>
		// Function: GetForgetPasswordUserInfo
		//Description: Return the user object whose password need to be reset
		//Parameters: 
		//Return: Return the user object
		//Memo: 
		//</summary>
		private User GetForgetPasswordUserInfo(out string strCode)
		{
			DbProvider objDbProvider = null;
			User objUser = null;
            strCode = "";

			try
			{
				//Init database
				objDbProvider = new DbProvider();

				Users users = new Users(objDbProvider);
				
				//Get the user's Id
				if(this.radUserName.Checked == true)
				{
					this.txtEmail.Value = "";		//email is blank
                    objUser = users.GetForgetPasswordUser(txtUserName.Value.Trim(), true);
      			}
				else
				{
					this.txtUserName.Value = "";	//username is blank
					objUser = users.GetForgetPasswordUser(txtEmail.Value.Trim(), false);
     			}

                Dynamsoft.ITA.Business.Authentications objAuthentications = new Authentications(objDbProvider);
                //add it
                strCode = objAuthentications.Add(objUser.GetUserId());
			}
			catch(System.Exception exp)
			{
				throw exp;
			}
			finally
			{
				//Close database connection
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}
			return objUser;
		}

		#region Click Event
		//<summary>
		// Function: btnSave_Click
		//Description: Save button on click event
		//Parameters: sender, e
		//Return:
		//Memo:
		//</summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			DbProvider objDbProvider = null;
			this.clearErrorMessage();
            EnumFlag flag = EnumFlag.Init;

			try
			{
				Validation();
		
				if (IsHosted)
				{
					//other part do not change,
					//get organization db config.Then access the organization db to update user's table.
					objDbProvider = new DbProvider(CommonHosted.GetHostedDBConfig());
					long organizationId = Convert.ToInt64(txtOrganizationID.Value.Trim());

					Organization organization = null;
					try
					{
						// Any failure to load the organization is reported as "organization does
						// not exist", so the org error label shows it.
						organization = new Organization(organizationId, objDbProvider);
					}
					catch(System.Exception)
					{
						throw new ITAException(EnumITAException.enumOrganizationNotExist);
					}
			
					if (!organization.GetIsActive() || organization.GetIsDBDelete())
					{
						throw new ITAException(EnumITAException.enumOrganizationIsNotActive);
					}
					
					//set the ITA config, so that then can do the user operation under the user database.
					string serverIp = organization.GetDBServerIP();
					string dbName="ITA"+organization.GetOrganizationId();
					CommonHosted.SetITADBConfig(serverIp, dbName);

                    //get current nor hosted user info
                    string strCode = "";
                    Dynamsoft.ITA.Business.User objUser = GetForgetPasswordUserInfo(out strCode);
                    int lUserId = objUser.GetUserId();
                    string sEmail = objUser.GetEmail();
                    string sUserName = objUser.GetUserName();

                    // The first hosted provider is replaced here and closed once ForgotPassword
                    // is done; the replacement is closed in finally.
                    DbProvider objFirstDbProvider = objDbProvider;
                    objDbProvider = new DbProvider(CommonHosted.GetHostedDBConfig());
                    try
                    {
                        organization.ForgotPassword(lUserId, sEmail, sUserName, strCode);
                    }
                    finally
                    {
                        objFirstDbProvider.CloseConnection();
                    }

                    //Because the DBHostedSetting is create in ForgotPassword, so here reset it.
					serverIp = organization.GetDBServerIP();
					dbName="ITA"+organization.GetOrganizationId();
					CommonHosted.SetITADBConfig(serverIp, dbName);
				}
				else	//IsHosted == false
				{
					objDbProvider = new DbProvider();
					Users users = new Users(objDbProvider);
	    
					//Connect the forget password user function!
					if(this.radUserName.Checked == true)
					{
						this.txtEmail.Value = "";		//email is blank
                        users.ForgotPassword(txtUserName.Value.Trim(), true);
           			}
					else
					{
						this.txtUserName.Value = "";	//username is blank
						users.ForgotPassword(txtEmail.Value.Trim(), false);
     				}
				}
                flag = EnumFlag.Success;			//Set flag
			}
			catch (ITAException	exp)
			{
                flag = EnumFlag.ITAException;		//Set flag
                HandleITAException(exp);
			}
			catch(System.Exception exp)
			{
				// Unlike the ITA path, this message is set without HTML encoding.
				this.lblErrMessage.Text = exp.Message;;
                flag = EnumFlag.SystemException;	//Set flag
			}
			finally
			{
				//Close database connection
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			    
                //Show confirm information!
                if (flag == EnumFlag.Success)
				{
                    tblInfo.Visible = true;
                    tdNarrowContent.Visible = false;
                    btnReturn.Visible = true;
					if(this.radUserName.Checked == true)
					{
					   lblInfo.Text = "An Email has been sent to the Email address associated with the given user name with further instructions on how to reset your password. Please check your Email account.";
					}
					else
					{
					   lblInfo.Text = "An Email has been sent to the Email address you have provided with further instructions on how to reset your password. Please check your Email account.";
					}
				}
			}
		}

		//<summary>
		// Function: btnCancel_Click
		//Description: Clear the field when click the given button
		//Parameters: sender, e
		//Return:
		//Memo:
		//</summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.txtOrganizationID.Value = "";
			this.txtEmail.Value = "";
			lblErrMessage.Text = "";
			UrlHelper.Redirect("Login.aspx");
		}
		#endregion

		//<summary>
		// Function: Validation
		//Description: Validation input
		//Parameters:
		//Return:
		//Memo:
		//</summary>
		private void Validation()
		{
			//Validation Organization
			if(IsHosted) 
			{     
				if(this.txtOrganizationID.Value == null || this.txtOrganizationID.Value.Trim() == "" )
				{
					throw new ITAException(EnumITAException.enumOrganizationIDEmpty);
				}
				// IsNumeric alone is not enough; the Int64 conversion also catches values too
				// large for the organization id.
				if(Dynamsoft.ITA.Framework.Common.IsNumeric(this.txtOrganizationID.Value.Trim()))
				{
					try
					{
						Convert.ToInt64(this.txtOrganizationID.Value.Trim());
					}
					catch
					{
						throw new ITAException(EnumITAException.enumOrganizationFormatError);
					}
				}
				else
				{
					throw new ITAException(EnumITAException.enumOrganizationFormatError);
				}
			}
			if(this.radUserName.Checked == true)
			{
				if(this.txtUserName.Value == null || this.txtUserName.Value.Trim() == "" )
				{
					throw new ITAException(EnumITAException.enumUserNameEmpty);
				}
			}
			if(this.radEmail.Checked == true)
			{
				if(this.txtEmail.Value == null || this.txtEmail.Value.Trim() == "" )
				{
					throw new ITAException(EnumITAException.enumUserEmailEmpty);
				}
			}
			if (this.IsHosted == true)
			{
				// Only hosted mode checks the verification code. A missing Session["VNum"] makes
				// ToString throw a NullReferenceException, which btnSave_Click shows as a system
				// error.
				if (txtVerify.Text != Session["VNum"].ToString())
				{
					throw new ITAException(EnumITAException.enumAuthenticationNotMatch);
				}
			}
		}
		
		
		/// <summary>
		/// Builds a hosted forgot-password mail for the user chosen by the radio button, blanking
		/// the unused input box in the same way as GetForgetPasswordUserInfo.
		/// </summary>
		private OpenSmtp.Mail.MailMessage GetMail(long lOrganizationID)
		{
			DbProvider objDbProvider = null;
			OpenSmtp.Mail.MailMessage objMail = new OpenSmtp.Mail.MailMessage();
			
			try
			{
				//Init database
				objDbProvider = new DbProvider();

				Users users = new Users(objDbProvider);				

				//Get the user's Id
				if(this.radUserName.Checked == true)
				{
					this.txtEmail.Value = "";		//email is blank
					objMail = users.ForgotPasswordHosted(txtUserName.Value.Trim(), true, lOrganizationID);
				}
				else
				{
					this.txtUserName.Value = "";	//username is blank
					objMail = users.ForgotPasswordHosted(txtEmail.Value.Trim(), false, lOrganizationID);
				}

                return objMail;
			}

			catch(System.Exception exp)
			{
				throw exp;
			}
			finally
			{
				//Close database connection
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}

		#region Event Hanlde
		//<summary>
		// Function: btnReturn_Click
		//Description: return to login page
		//Parameters: sender, e
		//Return: 
		//Memo: 
		//</summary>
		private void btnReturn_Click(object sender, System.EventArgs e)
		{
		    UrlHelper.Redirect("Login.aspx");
		}
		#endregion
		/// <summary>
		/// Routes each exception kind to the label of the field it concerns. Organization errors
		/// and unknown errors also set IsOrgnizationIdError.
		/// </summary>
		private void HandleITAException(ITAException exp)
		{
			switch(exp.GetExceptionEnum())
			{
				case EnumITAException.enumOrganizationNotExist:
				case EnumITAException.enumOrganizationIsNotActive:
				case EnumITAException.enumOrganizationIDEmpty:
				case EnumITAException.enumOrganizationFormatError:
					this.lblOrgErrorMessage.Text = ERRORPREFIX + exp.GetExceptionMessage();
					this.IsOrgnizationIdError = true;
					break;
				case EnumITAException.enumUserNameEmpty:
					this.lblUserErrorMessage.Text = ERRORPREFIX + exp.GetExceptionMessage();
					break;
				// "User not found" is shown beside whichever input the user chose to search by.
				case EnumITAException.enumUserNotExist:
					if(this.radUserName.Checked == true)
					{
						this.lblUserErrorMessage.Text = ERRORPREFIX + exp.GetExceptionMessage();
					}
					else
					{
						this.lblEmailErrorMessage.Text = ERRORPREFIX + exp.GetExceptionMessage();
					}
					break;
				case EnumITAException.enumUserEmailEmpty:
				case EnumITAException.enumUserEmailFormatError:
				case EnumITAException.enumUserEmailExist:
					this.lblEmailErrorMessage.Text = ERRORPREFIX + exp.GetExceptionMessage();
					break;
				case EnumITAException.enumAuthenticationNotMatch:
					lblErrVerify.Text = ERRORPREFIX + exp.GetExceptionMessage();
					break;
				default:	//for system error
					this.lblErrMessage.Text = ERRORPREFIX + exp.GetExceptionMessage();
					this.IsOrgnizationIdError = true;
					break;
			}
		}
	}
}
