/*
 * Runs a login page that passes the typed credentials to AccountController.Login, can sign a user
 * in again from remembered cookies, and refuses logins for an account after repeated failures.
 * Page_Load first sets IsHosted, fills the form from cookies on the first request, shows any trial
 * license warning and may then call AutoLogin. The login button goes through CheckFailLoginTime,
 * then, in hosted mode, InitHostedInfo, which looks up the organization and sets the database
 * config from it, and then AccountController.Login. Failure counts and lock times live in
 * application state, which every session shares, under keys built by LoginKey.
 */
using System;

namespace Dynamsoft.ITA.Web
{
	public class Login : System.Web.UI.Page
    {
        #region Controls
        protected System.Web.UI.WebControls.Label LoginLabel;
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.CheckBox chkboxRememberMeNextTime;
        protected System.Web.UI.HtmlControls.HtmlAnchor Topmenu_MainPageTemplate_LinkHelp;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnLogin;
        protected System.Web.UI.WebControls.TextBox txtUserName;
        protected System.Web.UI.WebControls.TextBox txtPassword;
        protected System.Web.UI.HtmlControls.HtmlInputHidden txtScreenWidth;
        protected System.Web.UI.HtmlControls.HtmlInputHidden txtIsLogin;
        protected System.Web.UI.WebControls.Label lbEdition;
        #endregion

        #region Code for ToolBar
        /// <summary>
        /// Gives the application's root path from the current request, read fresh on each access.
        /// </summary>
        protected string Path
        {get{return System.Web.HttpContext.Current.Request.ApplicationPath;}}
        #endregion
        /// <summary>
        /// Set at the start of each Page_Load; InitControls, InitHostedInfo, CheckFailLoginTime and
        /// AutoLogin all branch on it, so it has to be set before any of them runs.
        /// </summary>
        protected bool IsHosted;
        protected System.Web.UI.WebControls.TextBox txtOrganizationId;
        #region Page_Load
        protected System.Web.UI.HtmlControls.HtmlInputButton btnForgotPassword;
        protected string strHelpLink;

        #endregion
        /// <summary>
        /// Put before every message shown in lblMessage. For messages from exceptions, it is added
        /// before the whole string is HTML-encoded.
        /// </summary>
        private string ERRORPREFIX = "Error: ";
        #region Page_Load
        private void Page_Load(object sender, System.EventArgs e)
		{

            // Must come before InitControls, which reads IsHosted to decide whether the
            // organization box is filled from its cookie.
            IsHosted = Framework.CommonHosted.CheckIsHosted();    

            // reset label
            lblMessage.Text = "&nbsp;";

            InitControls();

            // The help link is built again on every request, postbacks included, and set as the
            // link target of the help anchor.
            strHelpLink = UICommon.GetHelpLink(false);
            Topmenu_MainPageTemplate_LinkHelp.HRef = strHelpLink;

            // record client screen width
            try
            {
                // If the hidden field does not hold a number, the conversion throws and the empty
                // catch skips recording the width.
                AccountController.SetScreenWidth(Convert.ToInt32(this.txtScreenWidth.Value));
            }
            catch{}

            if (!IsPostBack)
            {
                // license expiration alert
                bool bAlert = false;
                // The alert result is kept because a shown license warning blocks AutoLogin, so
                // the redirect cannot take the user off the page before the warning is seen.
                bAlert = this.LicenseExpireAlert();

                // Only the three listed action values set a message; any other value leaves the
                // label blank.
                if ( Request.QueryString["action"] != null ) 
                {
                    if (Request.QueryString["action"] == "timeout")
                    {
                        lblMessage.Text = ERRORPREFIX + "Time out. Please log in again.";
                    }
                    else if ((Request.QueryString["action"] == "notexist")) 
                    {
                        lblMessage.Text = ERRORPREFIX + "The user does not exist.";
                    } 
                    else if ((Request.QueryString["action"] == "inactive"))
                    {
                        lblMessage.Text = ERRORPREFIX + "The user is not active.";
                    }
                }
                // Auto Login if user select "Remember me next time" 
                if (!bAlert && (Request.QueryString["action"] == null || Request.QueryString["action"] == "" || Request.QueryString["action"] == "timeout"))
                {
                    // Runs only with no action, an empty action, or "timeout", so the "notexist"
                    // and "inactive" messages stay on the page instead of being replaced by a
                    // redirect.
                    AutoLogin();
                }
            }
            else
            {
                lblMessage.Text = "&nbsp;";
            }

            //Check if passed user name and password;If so,fill it.
            if (Request.QueryString["username"] != null && Request.QueryString["username"] != string.Empty)
            {
                // This runs on postbacks too, and Load runs before the button's click handler, so
                // a user name in the query string replaces the typed one before
                // btnLogin_ServerClick reads it.
                txtUserName.Text = Request.QueryString["username"].ToString();

                if (Request.QueryString["password"] != null && Request.QueryString["password"] != string.Empty)
                {
                    txtPassword.Text = Request.QueryString["password"].ToString();
                }
            }
        }
        #endregion
        
        #region InitControls
        /// <summary>
        /// Runs only on the first request, since on postbacks the controls keep their posted
        /// values. With the remember cookie set to AccountController.GetBoolTrue(), the checkbox is
        /// ticked and the user name is filled from its cookie. Otherwise the checkbox is cleared.
        /// </summary>
        private void InitControls()
        {
            if (!IsPostBack)
            {
                // Initialize "Remember me next time" checkbox
                if (AccountController.GetIsRememberFromCookie() != null && AccountController.GetIsRememberFromCookie() == AccountController.GetBoolTrue())
                {
                    chkboxRememberMeNextTime.Checked = true;
                    // Clicking the ticked box calls the page's client-side ClearCookie function.
                    chkboxRememberMeNextTime.Attributes.Add("onclick","javascript:ClearCookie()");
                    
                    if (AccountController.GetUserNameFromCookie() != null)
                    {
                        txtUserName.Text = AccountController.GetUserNameFromCookie();
                    }
                    else
                    {
                        txtUserName.Text = "";
                    }
                    if (this.IsHosted)
                    {
                        if (AccountController.GetOrganizationFromCookie() != null)
                        {
                            txtOrganizationId.Text = AccountController.GetOrganizationFromCookie();
                        }
                        else
                        {
                            // In hosted mode, a missing organization cookie also clears the user
                            // name and password, so no half-filled form is shown.
                            txtOrganizationId.Text = "";
                            txtUserName.Text = "";
                            txtPassword.Text = "";
                        }
                    }
                    else
                    {
                        //if not hosted case, we clear
                        txtOrganizationId.Text = "";
                    }
                }
                else
                {
                    // Initialize "Remember me next time" checkbox
                    chkboxRememberMeNextTime.Checked = false;
                }
            }

        }
        #endregion        

        // license expiration alert using javascript alert
        private bool LicenseExpireAlert()
        {
            // Returns true only when it registered an alert script. Any exception, for example a
            // failed database call, is swallowed and gives false, so the page loads with no
            // warning.
            Framework.DbProvider objDbProvider = null;
            bool bAlert = false;
            try
            {
                objDbProvider = new Framework.DbProvider();
                System.Text.StringBuilder strAlert = new System.Text.StringBuilder();
                Business.Licenses licenses = new Business.Licenses(objDbProvider);
                bool isUseTrialLicense = licenses.IsUseTrialLicense();

                if (isUseTrialLicense)
                {
                    System.Collections.ArrayList licenseList = licenses.GetAllLicenses();

                    if (licenseList != null && licenseList.Count > 0)
                    {
                        // "Warning:" has 8 characters, so the Length > 8 test further down is true
                        // only if at least one serial line was added after it.
                        strAlert.Append("Warning:");
                        TimeSpan objSpan;
                        long lDays;
                        foreach(Business.License license in licenseList)
                        {
                            if(license.GetLicenseType() == Framework.EnumLicense.enumTrial)
                            {
                                if (isUseTrialLicense)
                                {
                                    // Only trial licenses that have not yet expired are counted,
                                    // compared against today's date at midnight.
                                    if(DateTime.Today.Ticks <= license.GetExpireDate().Ticks)
                                    {
                                        objSpan = new TimeSpan(license.GetExpireDate().Ticks - DateTime.Today.Ticks);
                                        // The cast drops any fraction of a day. For an expiry 3
                                        // days after today's midnight, lDays is 3 and the message
                                        // reads "in 4 days"; 0 gives "today" and 1 gives
                                        // "tomorrow".
                                        lDays = (long)objSpan.TotalDays;

                                        if(lDays >= 0 && lDays < 10)
                                        {
                                            switch(lDays)
                                            {
                                                case 0:
                                                    // The doubled backslashes put \n and \" into the
                                                    // JavaScript string, so the alert shows each serial
                                                    // number on its own line, in quotes.
                                                    strAlert.Append("\\nSerial number \\\"" + license.GetSerialNumber() + "\\\" will expire today.");
                                                    break;
                                                case 1:
                                                    strAlert.Append("\\nSerial number \\\"" + license.GetSerialNumber() + "\\\" will expire tomorrow.");
                                                    break;
                            
                                                default:
                                                    strAlert.Append("\\nSerial number \\\"" + license.GetSerialNumber() + "\\\" will expire in " + (lDays + 1) + " days.");
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                    if(strAlert.Length > 8)
                    {
                        // The script sets window.onload, so the alert appears only after the page
                        // has finished loading. Page.RegisterStartupScript with a fixed key adds
                        // it at most once per page.
                        string jsString = "<script language='javascript'>window.onload = function(){alert('" + strAlert.ToString() + "');}</script>"; 
                        Page.RegisterStartupScript("js_licenseAlert", jsString);
                        bAlert = true;
                    }
                }
            }
            catch (Exception)
            {               
            }
            finally
            {
                // Runs on both success and failure, so the connection opened above is closed even
                // when the license lookup throws.
                if(objDbProvider != null)
                    objDbProvider.CloseConnection();
            }
            return bAlert;
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent attaches the Load and ServerClick handlers; it must run before
        /// base.OnInit so they are attached before the page raises those events.
        /// </summary>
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
            this.btnLogin.ServerClick += new System.EventHandler(this.btnLogin_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
        /// <summary>
        /// Returns 0 when not hosted. Otherwise it returns the organization's id and, as side
        /// effects, sets the database config, may store the organization cookie and records the
        /// attempted login time. An inactive or database-deleted organization throws ITAException.
        /// </summary>
        private long InitHostedInfo(string strOrganizationIdOrEmail)
        {
            long lOrganizationId = 0;
            if (IsHosted)
            {
                Framework.DbProvider dbHosted = new Framework.DbProvider(Framework.CommonHosted.GetHostedDBConfig());
                long lOrganizationIdByInput = 0;
                try{
                    // Text that is not a number leaves the value at 0, and the organization is
                    // then looked up by the organization box's text instead. For AutoLogin that
                    // box already holds the same cookie value, filled by InitControls on that
                    // first request.
                    lOrganizationIdByInput = Convert.ToInt64(strOrganizationIdOrEmail);
                }
                catch{
                    //do nothing
                }
                Business.Organization objOrg = null;
                try
                {
                    if (lOrganizationIdByInput != 0)
                    {
                        objOrg = new Business.Organization(lOrganizationIdByInput, dbHosted);
                    }
                    else
                    {
                        objOrg = new Business.Organization(this.txtOrganizationId.Text.Trim(), dbHosted);
                    }
                    lOrganizationId = objOrg.GetOrganizationId();
                    // check if the organization is active
                    if (!objOrg.GetIsActive() || objOrg.GetIsDBDelete())
						throw new Dynamsoft.ITA.Framework.ITAException(Framework.EnumITAException.enumOrganizationIsNotActive);

                    //3.get new DB connection string
                    string strDBServerIP = objOrg.GetDBServerIP();
                    // The database name is "ITA" followed by the organization id; for id 42 it is
                    // "ITA42".
                    string strDBName = "ITA" + objOrg.GetOrganizationId();
                    // Both callers create their own default DbProvider only after this method
                    // returns, so the config set here is in place before that provider is built.
                    Framework.CommonHosted.SetITADBConfig(strDBServerIP, strDBName);

                    //4.store the user fill-in organizationId into cookie
                    bool bRemember = chkboxRememberMeNextTime.Checked;
                    if(bRemember)
                    {
                        // During AutoLogin the checkbox was ticked by InitControls, so this writes
                        // the organization cookie again from the organization box.
                        AccountController.StoreOrganizationInCookies(this.txtOrganizationId.Text.Trim());
                    }
                    //5.host account info record
                    RecordLastLoginTime(lOrganizationId);
                }	
                catch(Framework.ITAException ex) 
                {
                    throw ex;
                }
                catch(Exception ex) 
                {
                    throw ex;
                }
                finally
                {
                    if(dbHosted != null)
                    {
                        dbHosted.CloseConnection();
                    }
                }
            }
            return lOrganizationId;

        }
        // The fail count and lock time are kept for the account typed in (organization and user
        // name), not for the browser's session, so a new session does not start the count again.
        private string LoginKey(string strName)
        {
            // Names and organization ids are trimmed and lower-cased. For the name
            // "_Login_FailTime", organization " 7" and user "Alice", the key is
            // "_Login_FailTime:7:alice".
            return strName + ":" + txtOrganizationId.Text.Trim().ToLower() + ":" + txtUserName.Text.Trim().ToLower();
        }

        //Return true: Check pass
        //Return false: Lock pass
        private bool CheckFailLoginTime()
        {
            // The lockout applies only in hosted mode and only once a fail count exists for this
            // account. Any exception, such as a failed configuration read, is swallowed, and the
            // login is then allowed.
            bool bPass = true;

            Framework.DbProvider dbHosted = null;
            try
            {
                if (IsHosted)
                {
                    if (Application[LoginKey("_Login_FailTime")] != null)
                    {
                        dbHosted = new Framework.DbProvider(Framework.CommonHosted.GetHostedDBConfig());

                        Business.HostedSystemConfiguration objHostedConfig = new Business.HostedSystemConfiguration(dbHosted);

                        int iHowManyFailedLogInTimesWillLockAccount = objHostedConfig.GetHowManyFailedLogInTimesWillLockAccount();
                        int iLockTimes = objHostedConfig.GetLockTime();

                        // A limit of 0 or 1 turns the lockout off, so such a limit never blocks a
                        // login.
                        if (iHowManyFailedLogInTimesWillLockAccount != 0 && iHowManyFailedLogInTimesWillLockAccount != 1)
                        {
                            if ((int)Application[LoginKey("_Login_FailTime")] >= iHowManyFailedLogInTimesWillLockAccount)
                            {
                                if (Application[LoginKey("_Login_LockTime")] != null)
                                {
                                    // The lock time is refreshed on every failed login, so the
                                    // lock ends iLockTimes minutes after the last failure. With a
                                    // limit of 3 and 15 minutes, a third failure at 10:00 blocks
                                    // logins until after 10:15. After that the count is set back
                                    // to 0, while the stored lock time stays.
                                    if (Convert.ToDateTime((Application[LoginKey("_Login_LockTime")])).AddMinutes(iLockTimes) < DateTime.Now)
                                    {
                                        Application[LoginKey("_Login_FailTime")] = 0;
                                        bPass = true;
                                        return bPass;
                                    }
                                }

                                // Reached when the count is at the limit and either no lock time
                                // is stored or the lock period has not yet passed.
                                bPass = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (dbHosted != null)
                {
                    dbHosted.CloseConnection();
                }
            }
            return bPass;
        }
        #region Login_Click
        /// <summary>
        /// A successful login clears this account's fail count and lock time. Each ITAException,
        /// including an inactive organization or a user name that is too long, adds one to the
        /// count and sets the lock time to now. The lock message is a plain Exception, so a refused
        /// login does not add to the count.
        /// </summary>
        private void btnLogin_ServerClick(object sender, System.EventArgs e)
        {
            Framework.DbProvider objDbProvider = null;
            bool bRedirect = false;
            string strRedirectUrl = null;
            try
            {
                if (!CheckFailLoginTime())
                {
                    // Thrown as a plain Exception so it reaches the second catch and only sets the
                    // message.
                    throw new Exception("Your account has been locked. It will be reactivated some minutes later.");
                }

                if (IsHosted)
                {
                    // In hosted mode this comes first so the database config is set before
                    // objDbProvider is created below.
                    this.InitHostedInfo(this.txtOrganizationId.Text.Trim());
                }

                objDbProvider = new Framework.DbProvider();
                string strUserName = txtUserName.Text.Trim();
                string strPassword = txtPassword.Text;
                bool bRemember = chkboxRememberMeNextTime.Checked;
                
                //check length<=256
                if(!Framework.Common.CheckLenIsNotLargerThan256(strUserName))
                {
                    throw new Framework.ITAException(Framework.EnumITAException.enumUserNameLengthError);
                }

                // Get Account Information by userName and passWord

                AccountController objAC = new AccountController(objDbProvider);
                // A successful call returns the page to go to. The redirect waits for the finally
                // block, so the connection is closed first.
                strRedirectUrl = objAC.Login(strUserName, strPassword, bRemember,false);
                // Set only after Login has returned, so a thrown error never leads to a redirect.
                bRedirect = true;
                // Reset fail count and lock time
                Application[LoginKey("_Login_FailTime")] = null;
                Application[LoginKey("_Login_LockTime")] = null;

            }
            catch(Framework.ITAException ex) 
            {
                // Fail to login, increase fail count

                if (Application[LoginKey("_Login_FailTime")] == null)
                {
                    Application[LoginKey("_Login_FailTime")] = 1;
                }
                else
                {
                    // Application state holds the count as a boxed object, so it is cast back to
                    // int before one is added.
                    Application[LoginKey("_Login_FailTime")] = (int)Application[LoginKey("_Login_FailTime")] + 1;
                }
                Application[LoginKey("_Login_LockTime")] = DateTime.Now;
                lblMessage.Text =  System.Web.HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
            catch( Exception ex) 
            {
                lblMessage.Text = System.Web.HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
            finally 
            {
                if(objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if(bRedirect &&  strRedirectUrl != null && strRedirectUrl != string.Empty)
                {
                    // Response.Redirect is called in finally, after both catches have run, so the
                    // exception it raises to end the request is not caught here and does not set
                    // an error message.
                    Response.Redirect(strRedirectUrl);
                }
            }
        }
        #endregion

        #region AutoLogin
        /// <summary>
        /// Runs only when the remember cookie equals GetBoolTrue() and a user name cookie is
        /// present. In hosted mode it also needs an organization cookie that InitHostedInfo
        /// resolves to an id above 0; otherwise iDoNotNeedClearFlag is 0 and no login is tried.
        /// Errors are shown in lblMessage and do not add to the fail count.
        /// </summary>
        private void AutoLogin()
        {
            string strIsRememberFromCookie = AccountController.GetIsRememberFromCookie();
            string strBoolTrue = AccountController.GetBoolTrue();
            string strUserName = AccountController.GetUserNameFromCookie();
            long lOrganizationId = 0;
            if (strIsRememberFromCookie != null && strIsRememberFromCookie == strBoolTrue &&
                strUserName !=null && strUserName != string.Empty)
            {
                string strRedirectUrl = null;
                Framework.DbProvider objDbProvider = null;
                try
                {
                    // Starts at 1 so that, when not hosted, AutoLoginByUserName is always tried.
                    int iDoNotNeedClearFlag = 1;
                    if (IsHosted)
                    {
                        string strOrganizationId = AccountController.GetOrganizationFromCookie();
                        if (strOrganizationId != null && strOrganizationId != string.Empty)
                        {
                            lOrganizationId = this.InitHostedInfo(strOrganizationId);

                            if(lOrganizationId > 0)
                            {
                                iDoNotNeedClearFlag = 1;
                            }
                            else
                            {
                                iDoNotNeedClearFlag = 0;
                            }
                        }
                        else
                        {
                            iDoNotNeedClearFlag = 0;
                        }
                    }
                    if(iDoNotNeedClearFlag == 1)
                    {
                        objDbProvider = new Framework.DbProvider();
                        AccountController objAC = new AccountController(objDbProvider);
                        // Logs in by user name alone, with no password, and returns the redirect
                        // target.
                        strRedirectUrl = objAC.AutoLoginByUserName(strUserName);
                    }
                }
                catch(Framework.ITAException ex) 
                {
                    lblMessage.Text = System.Web.HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                }
                catch( Exception ex) 
                {
                    lblMessage.Text = System.Web.HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                }
                finally 
                {
                    if(objDbProvider != null)
                    {
                        objDbProvider.CloseConnection();
                    }
                    if(strRedirectUrl != null && strRedirectUrl != string.Empty)
                    {
                        // The target is trimmed before the redirect; an empty or missing target
                        // leaves the user on the login page.
                        Response.Redirect(strRedirectUrl.Trim());
                    }
                }
            }
        }
        #endregion

        #region Record the Last Login Time
        /// <summary>
        /// Uses its own connection to the hosted database. Errors are caught and shown in
        /// lblMessage instead of being rethrown, so a failure here does not stop InitHostedInfo or
        /// the login.
        /// </summary>
        private void RecordLastLoginTime(long lOrganizationId)
        {
            Framework.DbProvider objDbProvider = null;
            try
            {
                objDbProvider = new Framework.DbProvider(Framework.CommonHosted.GetHostedDBConfig());
                Business.Organization objOrganization = new Business.Organization(lOrganizationId,objDbProvider);
                // Records the time when a login to this organization was attempted; InitHostedInfo
                // calls this before the user's password has been checked.
                objOrganization.UpdateLastAttemptedLoginTime(); 
            }
            catch(Framework.ITAException ex) 
            {
                lblMessage.Text = System.Web.HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
            catch( Exception ex) 
            {
                lblMessage.Text = System.Web.HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
            finally 
            {
                // close db connection
                if(objDbProvider != null)
                    objDbProvider.CloseConnection();
            }
        }
        #endregion
    }
}
