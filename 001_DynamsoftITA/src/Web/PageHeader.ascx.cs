/*
 * Page header control. On Load it builds the application root path, sets the Logout label from the
 * current user's name, and fills hidden inputs with the logout and help URLs. IsHome selects the
 * help link passed to UICommon.GetHelpLink, so a host page must set it before Load runs. Any
 * exception during Load is swallowed, and the defaults stay in place.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;


namespace Dynamsoft.ITA.Web
{
	public partial class  PageHeader : System.Web.UI.UserControl
	{
        protected string strPagePath = "";
        /// <summary>
        /// Shown as is when no user is signed in or loading fails.
        /// </summary>
        protected string strLogoutName = "Logout";
        protected HtmlInputButton txtEventButton;
        protected HtmlInputText txtPageHeader_LinkHelp;
        protected HtmlInputText txtPageHeader_Logout;
        protected string strHelpLink;
        /// <summary>
        /// Read by DealWithHelpLink to choose the help link.
        /// </summary>
        protected bool isHome = false;
        protected bool isAbout = false;
        protected bool isSimple = false;
        public bool IsAbout
        {
            set
            {
                isAbout = value;
            }
            get { return isAbout; }
        }
        public bool IsHome
        {
            set
            {
                isHome = value;
            }
            get { return isHome; }
        }
        public bool IsSimple
        {
            set
            {
                isSimple = value;
            }
            get { return isSimple; }
        }

        #region Page Event

        private void Page_Load(object sender, System.EventArgs e)
        {

            // The trailing '/' lets file names such as "Logout.aspx" be appended directly.
            strPagePath = UrlHelper.GetApplicationPath() + '/';
            try
            {
                User objCurrentUser = AccountController.GetCurrentUser();
                if (objCurrentUser != null)
                {
                    // Names of up to 54 characters are kept whole. Longer ones are cut to their
                    // first 50 characters plus "...", so a 60-character name shows as 53
                    // characters. Encoding happens after truncation.
                    if (objCurrentUser.GetUserName().Length <= 54)
                    {
                        strLogoutName = HttpUtility.HtmlEncode("Logout: " + objCurrentUser.GetUserName());
                    }
                    else
                    {
                        strLogoutName = HttpUtility.HtmlEncode("Logout: " + objCurrentUser.GetUserName().Substring(0, 50) + "...");
                    }
                }
                DealWithHelpLink();
            }
            catch
            {
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// The help URL goes into the hidden input, and strHelpLink copies that same value for the
        /// markup.
        /// </summary>
        private void DealWithHelpLink()
        {
            this.txtPageHeader_Logout.Value = strPagePath + "Logout.aspx";
            this.txtPageHeader_LinkHelp.Value = UICommon.GetHelpLink(this.isHome);
            strHelpLink = this.txtPageHeader_LinkHelp.Value;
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
            txtEventButton.ServerClick += new System.EventHandler(this.txtEventButton_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void txtEventButton_ServerClick(object sender, System.EventArgs e)
        {
        }
	}
}
