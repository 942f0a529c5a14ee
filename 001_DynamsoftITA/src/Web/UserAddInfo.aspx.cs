/*
 * Confirmation page shown after a user is added. Page_Load fills lblInfo with a success line and
 * lblInfoTips with HTML linking to help topics on groups, global permissions and project
 * permissions, and btnYes returns to the user list.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for UserAddInfo.
	/// </summary>
	public class UserAddInfo : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblInfo;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label lblInfoTips;
		protected System.Web.UI.WebControls.LinkButton btnYes;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Help links are built from the application path so they resolve wherever the site is
			// mounted; each opens in a new window through target=_blank.
			string strHelpRoot = Dynamsoft.ITA.Framework.UrlHelper.GetApplicationPath() + "/";
			string strGroupAssignHelpLink = strHelpRoot + "Help/index.htm?Page=120";
			string strGlobalPermissionLink = strHelpRoot + "Help/index.htm?Page=12";
			string strProjectPermissionLink = strHelpRoot + "Help/index.htm?Page=64";

			// The labels are filled on every request, including the postback raised by btnYes.
			lblInfo.Text = "User added successfully. <br>";
			lblInfoTips.Text = "To make the user work more efficiently, you can add the user into groups, and assign global or project permissions for the user."
				+ "<br>"
				+ "You can assign groups for the user, click <a href=\"" + strGroupAssignHelpLink + "\" target=\"_blank\">here</a> for more information."
				+ "<br>"
				+ "You can assign global permissions for the user, click <a href=\"" + strGlobalPermissionLink + "\" target=\"_blank\">here</a> for more information."
				+ "<br>"
				+ "You can assign project permissions for the user, click <a href=\"" + strProjectPermissionLink + "\" target=\"_blank\">here</a> for more information."
				+ "<BR>"
				;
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
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			Dynamsoft.ITA.Framework.UrlHelper.Redirect("UserManage/UserList.aspx");
		}
	}
}
