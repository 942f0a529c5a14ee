using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for SystemSetting. 
	/// </summary>
	public class SystemSetting : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected string strNavText;

		private string ERRORPREFIX ="Error: ";

		private void Page_Load(object sender, System.EventArgs e)
		{
			// &nbsp; keeps the title on one line. Label text is emitted as raw HTML.
			this.lblPageTitle.Text = "System&nbsp;Settings";
			// The trailing slash is added here because DrawNav receives the page paths without a
			// leading slash.
			String app = UrlHelper.GetApplicationPath() + "/";

			this.strNavText = UICommon.DrawNav("SystemSettingManage/SystemOptions.aspx","System Options",app);
			// Hosted installations hide the mail server and license pages, so those are only
			// listed for self-hosted installs.
			if(!CommonHosted.CheckIsHosted())
			{
				this.strNavText += UICommon.DrawNav("SystemSettingManage/SmtpServer.aspx","Email Server", app);
                this.strNavText += UICommon.DrawNav("SystemSettingManage/LicenseList.aspx", "Licenses", app);
			}

			// This entry is appended last in both cases, so the navigation order stays stable.
			this.strNavText += UICommon.DrawNav("SystemSettingManage/PasswordPolicy.aspx","Password Policy", app);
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
