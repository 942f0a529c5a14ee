namespace Dynamsoft.ITA.Web
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for HtmlHead.
	/// </summary>
	public class HtmlHead : System.Web.UI.UserControl
	{
		protected string pagePath = "";
		protected string strPageType = "All";
        
		/// <summary>
		/// Defaults to "All" when the host page does not set it.
		/// </summary>
		public string PageType
		{
			get
			{
				return strPageType;
			}
			set
			{
				this.strPageType = value;
			}
		}
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			String pageType  = this.PageType;
			// The path ends with "/" so the markup can append relative resource paths. At the site
			// root this gives "//".
			this.pagePath = Dynamsoft.ITA.Framework.UrlHelper.GetApplicationPath() + "/";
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
