using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Defines the About class.
	/// </summary>
	public class About : System.Web.UI.Page
	{
		// member values =====
		protected string strPath = "";

		// === control object
		protected System.Web.UI.WebControls.Label lbEdition;
		protected System.Web.UI.WebControls.Label lbCopyright;
		protected System.Web.UI.WebControls.Label lblPageTitle;

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			// strPath is the application root with a trailing slash, e.g. "/app/".
			strPath = UrlHelper.GetApplicationPath() + "/";

			// The hosted build shows its own edition name.
			if( CommonHosted.CheckIsHosted() )
			{
				lbEdition.Text = "Dynamsoft Issue Tracking Anywhere Hosted 3.3";
			}
			else
			{
				lbEdition.Text = "Dynamsoft Issue Tracking Anywhere 3.3";
			}
		}
        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent must run before base.OnInit so that Page_Load is wired before the
        /// Load event fires.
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
