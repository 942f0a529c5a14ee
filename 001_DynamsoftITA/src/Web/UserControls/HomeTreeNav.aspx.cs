using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web.UserControls
{
	/// <summary>
	/// Summary description for HomeTreeNav.
	/// </summary>
	public class HomeTreeNav : System.Web.UI.Page
	{
		/// <summary>
		/// This is the only member the class declares, and nothing in this class sets its value.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden txtCurrentUserId;

		/// <summary>
		/// Does nothing, but it stays wired to Load in InitializeComponent.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			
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
