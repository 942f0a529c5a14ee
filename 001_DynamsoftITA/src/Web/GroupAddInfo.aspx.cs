using System;
using System.Web;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for GroupAddInfo.
	/// </summary>
    public class GroupAddInfo : System.Web.UI.Page
    {
        #region Delegation Objects
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.Label lblInfo;
        protected System.Web.UI.WebControls.Label lblInfoTips;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.LinkButton btnYes;
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            
            // "/" at a site root; under a virtual directory it is "/app/".
            string app_path=UrlHelper.GetApplicationPath()+"/";
            // Each help link differs only in its Page number: 20 for users, 12 for global
            // permissions, 64 for project permissions.
            string strTempUrl=app_path+"Help/index.htm?Page=20";
            string strTempUrl1 = app_path + "Help/index.htm?Page=12";
            string strTempUrl2 = app_path + "Help/index.htm?Page=64";
            // Label.Text is written out unencoded, so the HTML line breaks and anchors in these
            // strings render as markup.
            lblInfo.Text = "Group added successfully.<BR>";
            lblInfoTips.Text = "To make the group work more efficiently, you can add users into the group, and assign global or project permissions for the group."
                +"<br>"+"You can assign users for the group, click <a href=\""+strTempUrl+"\" target=\"_blank\">here</a> for more information."
                + "<br>" + "You can assign global permissions for the group, click <a href=\"" + strTempUrl1 + "\" target=\"_blank\">here</a> for more information."
                + "<br>" + "You can assign project permissions for the group, click <a href=\"" + strTempUrl2 + "\" target=\"_blank\">here</a> for more information.<BR>";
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
            btnYes.Click += new System.EventHandler(this.btnYes_Click); ;
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        private void btnYes_Click(object sender, System.EventArgs e)
        {
            UrlHelper.Redirect("GroupManage/GroupList.aspx");
        }
    }
}
