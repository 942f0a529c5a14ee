using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for SmtpServerInfo.
	/// </summary>
	public class SmtpServerInfo : System.Web.UI.Page
	{
		
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblInfo;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.LinkButton btnYes;
	
	
		/// <summary>
		/// Title and Message come from the query string and are HTML-encoded before display. If
		/// either is absent, that label keeps its markup text.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Request.QueryString["Title"] != null)
			{
				lblPageTitle.Text = HttpUtility.HtmlEncode(Request.QueryString["Title"].ToString());
			}
			if(Request.QueryString["Message"] != null)
			{
				lblInfo.Text = HttpUtility.HtmlEncode(Request.QueryString["Message"].ToString());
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
			btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Yes only returns to the previous page; nothing is saved here.
		/// </summary>
		private void btnYes_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Back();
		}
	}
}
