using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for Logout.
	/// </summary>
	public class Logout : System.Web.UI.Page
	{

		/// <summary>
		/// Logout failures are ignored so the user is always sent to the login page. The connection
		/// is closed before Response.Redirect ends the response.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			DbProvider dbProvider = null;
			try
			{
				dbProvider = new DbProvider();
				AccountController objAC = new AccountController(dbProvider);
				objAC.LogOut(false);
			}
			catch 
			{
			}
			finally
			{
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
				Response.Redirect("~/Login.aspx?action=logout", true);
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
	}
}
