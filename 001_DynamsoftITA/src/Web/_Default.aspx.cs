using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// The start page has no content of its own and only forwards visitors.
	/// </summary>
	public class _Default : System.Web.UI.Page
	{

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Response.Redirect ends the current response, so nothing placed after this line runs.
			Response.Redirect("~/Login.aspx");
		}
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit so Page_Load is attached before the Load
		/// event fires.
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
