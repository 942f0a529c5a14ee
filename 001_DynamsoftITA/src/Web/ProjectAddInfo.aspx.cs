/*
 * Shows the confirmation after a project or project template has been added. On every load it
 * picks the template or project wording from the IsTemplate query value and builds a link to the
 * manage page for the ProjectOrTemplateId it was given. The Yes button sends the user on to the
 * project list.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// ProjectAddInfo
    /// </summary>
    public class ProjectAddInfo : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.Label lblInfo;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.Label lblInfoTips;
        protected System.Web.UI.HtmlControls.HtmlGenericControl lblAddProject;
        protected System.Web.UI.WebControls.LinkButton btnYes;

        private void Page_Load(object sender, System.EventArgs e)
        {
            string strPath = UrlHelper.GetApplicationPath() +"/";   
            // IsTemplate is matched case-insensitively by upper-casing both sides, so "true",
            // "True" and "TRUE" all choose the template wording; a missing or other value falls to
            // the project branch.
            if (Request.QueryString["IsTemplate"] != null && Request.QueryString["IsTemplate"].ToUpper() == "True".ToUpper())
            {
                this.lblAddProject.InnerText =  "Add Project Template";
                // The id is URL-encoded into the query string, and the whole URL is then
                // HTML-attribute-encoded below, because the label renders its Text as HTML.
                string strProjectManageUrl =strPath+ "ProjectManage/ProjectManage.aspx?ProjectOrTemplateId="+HttpUtility.UrlEncode(Request.QueryString["ProjectOrTemplateId"])+"&IsTemplate=True";
                lblInfo.Text = "Project template added successfully. <br>";
                lblInfoTips.Text = "You can click <a href=\""+HttpUtility.HtmlAttributeEncode(strProjectManageUrl)+"\" target=\"_self\">here</a> to manage the project template.<br>";
            }
            else
            {
                this.lblAddProject.InnerText =  "Add Project";
                string strProjectManageUrl = strPath+ "ProjectManage/ProjectManage.aspx?ProjectOrTemplateId="+HttpUtility.UrlEncode(Request.QueryString["ProjectOrTemplateId"])+"&IsTemplate=False";
                lblInfo.Text = "Project added successfully. <br>";
                lblInfoTips.Text = "You can click <a href=\""+HttpUtility.HtmlAttributeEncode(strProjectManageUrl)+"\" target=\"_self\">here</a> to manage the project.<br>";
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
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        #region Event Handler and  Fuctions
        private void btnYes_Click(object sender, System.EventArgs e)
        {
            // Passes IsTemplate through so the list opens in the same project or template mode the
            // page was reached in.
            UrlHelper.Redirect("ProjectManage/ProjectList.aspx?IsTemplate="+UrlHelper.GetParameter("IsTemplate"));
        }
        #endregion
    }
}
