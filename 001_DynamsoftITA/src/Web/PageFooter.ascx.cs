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
	public partial class  PageFooter : System.Web.UI.UserControl
	{
        protected Label lbEdition;
        protected string pagePath = "";


        private void Page_Load(object sender, System.EventArgs e)
        {
            // Application root with a trailing slash, used by the footer markup to build its
            // links.
            pagePath = UrlHelper.GetApplicationPath() + '/';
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
