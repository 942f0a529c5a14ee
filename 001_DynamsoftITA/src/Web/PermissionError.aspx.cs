using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework; 

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for PermissionError.
	/// </summary>
	public class PermissionError : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected bool isHomePage;

		#region web framework

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if(Request.QueryString["ITAErrorMessage"] != null)
			{
				// The message comes from the query string, so it is HTML-encoded before display to
				// keep injected markup from rendering.
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(Request.QueryString["ITAErrorMessage"].ToString());
			}
			// Only the exact, case-sensitive value "True" marks the request as coming from the
			// home page.
			if(Request.QueryString["IsFromHome"] != null && String.Compare(Request.QueryString["IsFromHome"] ,"True") == 0)
			{
				isHomePage = true;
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		#endregion


	}
}
