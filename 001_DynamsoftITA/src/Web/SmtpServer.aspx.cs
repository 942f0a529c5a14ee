/*
 * Page for editing the SMTP settings. On the first request it fills the send-frequency list and
 * loads the stored settings into the inputs. Save validates every field and writes the settings
 * through the business SmtpServer. It then replaces the shared EmailController.SmtpServer under a
 * lock. Send validates the same fields plus a recipient and mails a test message with
 * System.Net.Mail using the typed values. Errors are shown HTML-encoded in lblErrMessage.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	public class SmtpServer : System.Web.UI.Page
	{
		#region C# desiper generated field
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;

		protected System.Web.UI.HtmlControls.HtmlGenericControl lblServerName;
		protected System.Web.UI.HtmlControls.HtmlInputText txtServerName;

		protected System.Web.UI.HtmlControls.HtmlGenericControl lblServerPort;
		protected System.Web.UI.HtmlControls.HtmlInputText txtServerPort;

		protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkAuthentication;

		protected System.Web.UI.HtmlControls.HtmlGenericControl lblUserName;
		protected System.Web.UI.HtmlControls.HtmlInputText txtUserName;

		protected System.Web.UI.HtmlControls.HtmlGenericControl lblPassword;
		protected System.Web.UI.HtmlControls.HtmlInputText txtPassword;

		protected System.Web.UI.HtmlControls.HtmlGenericControl lblReturnAddress;	
		protected System.Web.UI.HtmlControls.HtmlInputText txtReturnAddress;	

		protected System.Web.UI.HtmlControls.HtmlInputText txtSenderName;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblSenderName;

		protected System.Web.UI.HtmlControls.HtmlGenericControl lblConnectionTimeOut;
		
		protected System.Web.UI.WebControls.DropDownList ddlServerInternal;
		protected System.Web.UI.HtmlControls.HtmlInputText txtMaxFailTimes;

		protected System.Web.UI.WebControls.LinkButton btnTest;
		protected System.Web.UI.WebControls.LinkButton btnSend;
		protected System.Web.UI.HtmlControls.HtmlInputText txtConnectionTimeOut;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblSmtpMailServer;
		protected System.Web.UI.HtmlControls.HtmlInputText txtrecipientEmailAddress;

		protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkUseSSL;
		#endregion

		string	ERRORMESSAGEPEFIX	= "Error: ";
		string	ERRORPREFIX = "Error: ";

		/// <summary>
		/// Replaced by IsValidServerPort before any save, because a blank port is rejected there.
		/// </summary>
		int iServerPort = 25; //default to 25.
		/// <summary>
		/// Stays 30 when the timeout field is blank, because IsValidConnectionTimeOut parses only a
		/// non-empty value.
		/// </summary>
		int iConnectionTimeOut = 30; //default to 30.
		/// <summary>
		/// Replaced by IsValidMaxFailTimes, which rejects a blank value, so this default never
		/// reaches a save.
		/// </summary>
		int	iMaxFailTimes	= 5;	//default to 5.

		#region Handlers
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Cleared on every request so that a message from an earlier postback is not shown
			// again.
			lblErrMessage.Text		= "";

			// Runs only on the first request, so the list is filled once and the typed values are
			// not overwritten by stored ones when saving.
			if( !IsPostBack )
			{
				InitSendFrequency();
				LoadData();
			}
		}

		/// <summary>
		/// Initialize send frequences.
		/// </summary>
		private void InitSendFrequency()
		{
			// ListItem built from text alone uses that text as its value too. SelectedValue
			// therefore saves the visible label, for example "Every 5 Minutes".
			ListItem li= new ListItem("Never");
			ddlServerInternal.Items.Add(li);

			li = new ListItem("Every Minute");
			ddlServerInternal.Items.Add(li);
			li = new ListItem("Every 5 Minutes");
			ddlServerInternal.Items.Add(li);
			li = new ListItem("Every 10 Minutes");
			ddlServerInternal.Items.Add(li);
			li = new ListItem("Every 30 Minutes");
			ddlServerInternal.Items.Add(li);
		}

		/// <summary>
		/// Load data from DB and initialize controls on the page.
		/// </summary>
		private void LoadData()
		{
			DbProvider dbProvider = null;
			try 
			{
				dbProvider = new DbProvider();
				Business.SmtpServer objSmtpServer = new Dynamsoft.ITA.Business.SmtpServer(dbProvider);
				txtServerName.Value			= objSmtpServer.GetSmtpServerName();
				txtServerPort.Value			= objSmtpServer.GetServerPort().ToString();
				chkAuthentication.Checked	= objSmtpServer.GetIsNeedSmtpAuthentication();
				txtUserName.Value			= objSmtpServer.GetUserName();
				txtPassword.Value			= objSmtpServer.GetPassword();
				txtReturnAddress.Value		= objSmtpServer.GetReturnAddress();
				txtSenderName.Value = objSmtpServer.GetSenderName();
				txtConnectionTimeOut.Value	= objSmtpServer.GetConnectionTimeOut().ToString();
				chkUseSSL.Checked			= objSmtpServer.GetUseSSL();
				// The stored value is matched against the item values, which equal their texts.
				// When nothing matches, the first item, "Never", stays selected.
				if(ddlServerInternal.Items.FindByValue(objSmtpServer.GetServerInternal())!=null)
				{
					ddlServerInternal.Items.FindByValue(objSmtpServer.GetServerInternal()).Selected = true;
				}

				txtMaxFailTimes.Value		= objSmtpServer.GetMaxFailTimes().ToString();
			}
			catch(Dynamsoft.ITA.Framework.ITAException ite)
			{
				// Encoded because the exception message is rendered into the label.
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			finally
			{
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
			}
		}

		#endregion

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
			this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region btnSave Handler
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			SaveData();
		}

		/// <summary>
		/// Each check throws on the first bad field, so only one error is reported at a time. User
		/// name and password are checked only when authentication is ticked. SaveData depends on
		/// this running first, because the port, timeout and max-fail checks store their parsed
		/// numbers in the fields it saves.
		/// </summary>
		public void ValidateFields()
		{
			IsValidSmtpServerName();
			IsValidServerPort();
			if(chkAuthentication.Checked)
			{
				IsValidUserName();
				IsValidPassword();
			}

			IsValidReturnAddress();
			IsValidSenderName();
			IsValidConnectionTimeOut();
			IsValidMaxFailTimes();
		}

		public void IsValidSmtpServerName()
		{
			// The name is required and, once trimmed, must pass the shared 256-length check.
			if(txtServerName.Value.Trim()==null || txtServerName.Value.Trim()=="")
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpServerNameEmpty);
			}

			if(!Dynamsoft.ITA.Framework.Common.CheckLenIsNotLargerThan256(txtServerName.Value.Trim()))
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpServerLengthError);
			}
		}

		public void IsValidServerPort()
		{
			if(txtServerPort.Value.Trim()=="" || txtServerPort.Value.Trim()== null)
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpServerPortEmpty);
			}

			try
			{
				// Non-numeric or out-of-Int32 text makes Convert throw, which is reported as a
				// port format error.
				iServerPort = System.Convert.ToInt32( txtServerPort.Value );
			}
			catch(Exception ex)
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpServerPortFormatError);
			}

			// Accepts 1 to 65535; 0, -1 or 70000 raise the value error.
			if( iServerPort <= 0 || iServerPort > 65535 )
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpServerPortValueError);
			}
		}

		public void IsValidReturnAddress()
		{
			// Optional: blank passes, but a value that is given must pass both the length check
			// and the email check.
			if(txtReturnAddress.Value.Trim()!="" && txtReturnAddress.Value.Trim()!= null)
			{
				if(!Dynamsoft.ITA.Framework.Common.CheckLenIsNotLargerThan256(txtReturnAddress.Value.Trim()))
				{
					throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpReturnAddressLengthError);
				}

				if(!Dynamsoft.ITA.Framework.Common.IsValidEmail(txtReturnAddress.Value.Trim()))
				{
					throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpReturnAddressFormatError);
				}
			}
		}

		public void IsValidUserName()
		{
			if(txtUserName.Value.Trim()==null || txtUserName.Value.Trim()=="")
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpUserNameEmpty);
			}

			if(!Dynamsoft.ITA.Framework.Common.CheckLenIsNotLargerThan256(txtUserName.Value.Trim()))
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpUserNameLengthError);
			}
		}

		public void IsValidPassword()
		{
			// Not trimmed, so spaces around the password are kept as part of it.
			if(txtPassword.Value==null || txtPassword.Value=="")
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpPasswordEmpty);
			}

			if(!Dynamsoft.ITA.Framework.Common.CheckLenIsNotLargerThan256(txtPassword.Value))
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpPasswordLengthError);
			}
		}

		public void IsValidConnectionTimeOut()
		{
			// Optional; any integer is accepted, for example "-5" is stored as -5.
			if(txtConnectionTimeOut.Value.Trim()!="" && txtConnectionTimeOut.Value.Trim()!=null)
			{
				try
				{
					iConnectionTimeOut =  System.Convert.ToInt32(txtConnectionTimeOut.Value.Trim());
				}
				catch(Exception ex)
				{
					throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpConnectionTimeOutFormatError);
				}
			}
		}

		public void IsValidSenderName()
		{
			// Optional; only the length of the trimmed name is checked.
			if(!Dynamsoft.ITA.Framework.Common.CheckLenIsNotLargerThan256(txtSenderName.Value.Trim()) )
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpSenderNameLengthError);
			}
		}

		public void IsValidMaxFailTimes()
		{
			// Required; any integer is accepted once it parses.
			if(txtMaxFailTimes.Value.Trim()=="" || txtMaxFailTimes.Value.Trim()== null)
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpMaxFailTimesEmpty);
			}

			try
			{
				iMaxFailTimes =  System.Convert.ToInt32( txtMaxFailTimes.Value );
			}
			catch(Exception ex)
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpMaxFailTimesFormatError);
			}
		}

		/// <summary>
		/// Used only by the Send path: the recipient is required, must pass the length check and
		/// must be a valid email.
		/// </summary>
		private void IsValidRrecipientEmailAddress()
		{
			if(txtrecipientEmailAddress.Value.Trim()=="" || txtrecipientEmailAddress.Value.Trim() == null)
			{
				throw new Dynamsoft.ITA.Framework.ITAException( EnumITAException.enumSmtpRecipientAddressEmpty );
			}

			if( !Dynamsoft.ITA.Framework.Common.CheckLenIsNotLargerThan256(txtrecipientEmailAddress.Value.Trim()) )
			{
				throw new Dynamsoft.ITA.Framework.ITAException( EnumITAException.enumSmtpRecipientAddressLengthError );
			}

			if(!Dynamsoft.ITA.Framework.Common.IsValidEmail(txtrecipientEmailAddress.Value.Trim()))
			{
				throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumSmtpRecipientAddressFormatError);
			}
		}

		#endregion

		#region save data
		private void SaveData()
		{
			// Records the outcome for the code after finally. Success goes to the information
			// page, a system exception goes to the error page, and an ITAException stays on this
			// page with its message.
			EnumFlag enumFlag = EnumFlag.Init;
			DbProvider dbProvider = null;
			try 
			{
				// Validation runs before the database is opened, so bad input never opens a
				// connection.
				ValidateFields();
				dbProvider = new DbProvider();
				Business.SmtpServer objSmtpServer=new Dynamsoft.ITA.Business.SmtpServer(dbProvider);
				
				// Text fields are saved untrimmed, as typed, while port, timeout and max fail
				// times are the numbers parsed during validation.
				objSmtpServer.SetSmtpServerInfo(txtServerName.Value, iServerPort, txtReturnAddress.Value, 
					txtUserName.Value, txtPassword.Value, iConnectionTimeOut, ddlServerInternal.SelectedValue,
					chkAuthentication.Checked, txtSenderName.Value, iMaxFailTimes, chkUseSSL.Checked );

				enumFlag = EnumFlag.Success;

				// Locks on the EmailController type so that this replacement is serialized with
				// other code locking the same type object; concurrent requests share this setting.
				lock(typeof(EmailController))
				{
					EmailController.SmtpServer = objSmtpServer;
				}
			}
			catch(Dynamsoft.ITA.Framework.ITAException ite)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPEFIX + ite.Message);
				enumFlag = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
			}

			// Redirects happen after finally, so the connection is already closed. The
			// ITAException case leaves the page without a redirect.
			if(enumFlag == EnumFlag.Success)
			{
				// Title and message are URL-encoded because they are passed as query values.
				string strRedirectUrl = "Information.aspx?Title=" + 
					Dynamsoft.ITA.Framework.UrlHelper.Encode("SMTP Mail Server") + "&Message=" +
					Dynamsoft.ITA.Framework.UrlHelper.Encode("Success : you have modified SMTP mail server!");
				Dynamsoft.ITA.Framework.UrlHelper.Redirect(strRedirectUrl, true);
			}
			else if(enumFlag == EnumFlag.SystemException)
			{
				// Passes the already HTML-encoded message to the error page, with this page as the
				// return target.
				Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "SystemSettingManage" + "/" + "SmtpServer.aspx");
			}
		}

		#endregion

		/// <summary>
		/// Validates the fields, then sends a MailMessage with no addresses set through a client
		/// built from the form. The credential starts empty and is replaced only when
		/// authentication is ticked.
		/// </summary>
		private void btnTest_Click(object sender, System.EventArgs e)
		{
			try
			{
				ValidateFields();

				System.Net.Mail.SmtpClient objSmtpClient = new System.Net.Mail.SmtpClient();
				// int.Parse cannot fail here because ValidateFields has already parsed the same
				// port text.
				objSmtpClient.Port = int.Parse(txtServerPort.Value.Trim());
				objSmtpClient.Host = txtServerName.Value.Trim();
				objSmtpClient.Credentials = new System.Net.NetworkCredential();
				objSmtpClient.EnableSsl = chkUseSSL.Checked;
                
                System.Net.Mail.MailMessage objMailMessage = new System.Net.Mail.MailMessage();

				if(chkAuthentication.Checked)
				{
					objSmtpClient.Credentials = new System.Net.NetworkCredential(txtUserName.Value.Trim(), txtPassword.Value);
				}
                
				try
				{
					objSmtpClient.Send(objMailMessage);
				}
				catch(Exception exception)
				{
					// Rethrows into the outer handlers, which show the message in the label.
					throw exception;
				}

				objMailMessage.Dispose();

				UICommon.Alert("Success!");

			}
			catch(Dynamsoft.ITA.Framework.ITAException ite)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPEFIX + ite.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}

		/// <summary>
		/// Sends a real test message to the typed recipient using the form values rather than the
		/// saved settings, so the settings can be checked before saving.
		/// </summary>
		private void btnSend_Click(object sender, System.EventArgs e)
		{
			try
			{
				ValidateFields();
				IsValidRrecipientEmailAddress();


				string strHostName = txtServerName.Value.Trim();
				// Already checked by IsValidServerPort, so it parses.
				int port = int.Parse(txtServerPort.Value.Trim());
				bool needAuthentication = chkAuthentication.Checked;
				string strUserName = txtUserName.Value;
				string strPassword = txtPassword.Value;

				System.Net.Mail.SmtpClient objSmtpClient = new System.Net.Mail.SmtpClient(strHostName, port);

				if(needAuthentication)
				{
					objSmtpClient.Credentials = new System.Net.NetworkCredential(strUserName, strPassword);
				}

				objSmtpClient.EnableSsl = chkUseSSL.Checked;

				// MailAddress throws FormatException for an address it cannot parse, and the
				// general catch reports it.
				System.Net.Mail.MailAddress mailAddressTo = new System.Net.Mail.MailAddress(txtrecipientEmailAddress.Value.Trim());
				System.Net.Mail.MailAddress mailAddressFrom = null;

				// The sender is built from whichever of return address and sender name were
				// entered. If only a name is given, the recipient address is used with that name
				// as display name. If neither is given, the recipient address is used with a
				// fixed literal as display name.
				if( txtReturnAddress.Value.Trim()=="" && txtSenderName.Value.Trim() != "" )
					mailAddressFrom = new System.Net.Mail.MailAddress(txtrecipientEmailAddress.Value.Trim(), txtSenderName.Value.Trim());
				else if( txtSenderName.Value.Trim() == "" && txtReturnAddress.Value.Trim() != "" )
					mailAddressFrom = new System.Net.Mail.MailAddress(txtReturnAddress.Value.Trim());
				else if( txtSenderName.Value.Trim() != "" && txtReturnAddress.Value.Trim() != "" )
					mailAddressFrom = new System.Net.Mail.MailAddress(txtReturnAddress.Value.Trim(), txtSenderName.Value.Trim());
				else
					mailAddressFrom = new System.Net.Mail.MailAddress(txtrecipientEmailAddress.Value.Trim(),"IssueTrackingAnywhere");

				System.Net.Mail.MailMessage objMailMessage = new System.Net.Mail.MailMessage();
				objMailMessage.From = mailAddressFrom;
				objMailMessage.To.Add(mailAddressTo);
				objMailMessage.Subject = "Mail Server Testing";
				objMailMessage.Body = "Your Mail Server has been configured successfully.";
				// Sender and ReplyTo both point to the From address chosen above.
				objMailMessage.Sender = objMailMessage.From;
				objMailMessage.ReplyTo = objMailMessage.From;

				// Any send failure, such as a connection or authentication error, reaches the
				// general catch and is shown in the label without a redirect.
				objSmtpClient.Send(objMailMessage);

				UICommon.Alert( "Email has been sent, please check it!");
			}
			catch(Dynamsoft.ITA.Framework.ITAException ite)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPEFIX + ite.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}
	}
}
