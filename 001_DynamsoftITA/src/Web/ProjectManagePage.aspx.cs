/*
 * Serves as the guide page for one project or project template, chosen by the IsTemplate and
 * ProjectOrTemplateId query-string values. Page_Load first writes a quick-guide prompt that links
 * to issue-type creation, points the tree view at the project setting node, and builds three
 * navigation links. MyInit then loads the project or template, sets the title, and keeps the
 * prompt only when there are no issue types. The guide and navigation text are held in protected
 * string fields for the page to render. Lookup errors are shown on the page, except system
 * exceptions, which redirect to the project list.
 */
#region
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
#endregion

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// This page is the guide page for project management.
    /// </summary>
    public class ProjectManagePage : System.Web.UI.Page
    {
        protected Label lblPageTitle;
        protected LinkButton btnSetting;
        protected LinkButton btnSecurity;
        protected LinkButton btnIssueTypes;
        protected Label lblErrMessage;
        protected TreeView tvwProject;

        /// <summary>
        /// Built in two steps: Page_Load sets the issue-type prompt, and MyInit then either appends
        /// the guide table to it or replaces it.
        /// </summary>
        protected string strQuickGuideContent;
        protected HtmlGenericControl divTips;
        /// <summary>
        /// Holds three navigation links in this order: setting, permissions and issue types.
        /// </summary>
        protected string strNavText;

        private string ERRORPREFIX = "Error: ";

        /// <summary>
        /// Get whether the project is a template by querystring
        /// </summary>
        /// <returns></returns>
        private bool GetIsTemplate()
        {
            // The match is exact and case-sensitive, so only "True" marks a template; "true" or a
            // missing value means a project.
            if (UrlHelper.GetParameter("IsTemplate") == "True")
                return true; 
            else
                return false;
        }

        #region Page init
        private void Page_Load(object sender, System.EventArgs e)
        {
            // navitation text
            string appPath = UrlHelper.GetApplicationPath() + "/";

            // quick guide content
            string issueTypesManageUrl = HttpUtility.HtmlAttributeEncode(appPath + "ProjectManage/IssueTypeManage/IssueTypeAdd.aspx?" + GetUrlParameter_withProject());

            if (GetIsTemplate())
            {
                strQuickGuideContent = "The project template cannot work without issue type. You can click <a href=\"" + issueTypesManageUrl + "\" target=\"_self\">here</a> to customize issue types for the project template.<br><br>";
            }
            else
            {
                strQuickGuideContent = "The project cannot work without issue type. You can click <a href=\"" + issueTypesManageUrl + "\" target=\"_self\">here</a> to customize issue types for the project.<br><br>";
            }

            lblErrMessage.Text = "";
            // Errors here only set the message; MyInit runs afterwards and can still redirect.
            LoadTreeData();

            if (GetIsTemplate())
            {
                // Only the label differs between a template and a project; the target URL is the
                // same.
                strNavText = UICommon.DrawNav("ProjectManage/Setting/ProjectSetting.aspx?" + GetUrlParameter_withProject(), "Project Template Setting", appPath, false);
            }
            else
            {
                strNavText = UICommon.DrawNav("ProjectManage/Setting/ProjectSetting.aspx?" + GetUrlParameter_withProject(), "Project Setting", appPath, false);
            }
            strNavText += UICommon.DrawNav("ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject(), "Project Permissions", appPath, false);
            strNavText += UICommon.DrawNav("ProjectManage/IssueTypeManage/IssueTypeList.aspx?" + GetUrlParameter_withProject(), "Issue Types Management", appPath);
            // MyInit runs last so that it can decide whether the prompt set above stays.
            MyInit(); 
        }

        #endregion

        #region Initial controls and data in Page
        /// <summary>
        /// Initilize.
        /// </summary>
        private void MyInit()
        {
			DbProvider pro = null;
			EnumFlag iFlag=EnumFlag.Init;
			try	
			{
				// All project and template reads share this one connection, which is closed in
				// finally.
				pro=new DbProvider();

                ProjectTemplates temp = new ProjectTemplates(pro);
                temp.GetAllProjectTemplates();

                //Display page title.
                int nIssueTypesCount = 0;
                string quickGuideContentTemp = "";
                // Both branches read the same id, and IsTemplate decides whether it is loaded as a
                // ProjectTemplate or as a Project.
                if (GetIsTemplate())
                {
                    ProjectTemplate template = new ProjectTemplate(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), pro);
                    lblPageTitle.Text = Server.HtmlEncode("Project Template \"" + template.GetName() + "\"");
                    quickGuideContentTemp = "<table><tr height=20><td>From the <b>Project Template Setting</b> page, you can change the name and description of the project template.</td></tr><tr height=20><td>From the <b>Project Permissions</B> page, you can assign project permissions to users or groups.</td></tr><tr height=20><td>From the <b>Issue Types Management</b> folder, you can add, edit and delete issue types.</td></tr></table>";
                    nIssueTypesCount = template.GetIssueTypes().GetAllIssueTypes().Count;
                }
                else
                {
                    Project proj = new Project(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), pro);
                    lblPageTitle.Text = Server.HtmlEncode("Project \"" + proj.GetName() + "\"");
                    quickGuideContentTemp = "<table><tr height=20><td>From the <b>Project Setting</b> page, you can change the name and description of the project. You can also activate or deactivate the project.</td></tr><tr height=20><td>From the <b>Project Permissions</B> page, you can assign project permissions to users or groups.</td></tr><tr height=20><td>From the <b>Issue Types Management</b> folder, you can add, edit and delete issue types.</td></tr></table>";
                    nIssueTypesCount = proj.GetIssueTypes().GetAllIssueTypes().Count;
                }

                // For example, a project with 0 issue types shows the prompt followed by the guide
                // table; with 3 issue types only the table remains.
                if (nIssueTypesCount <= 0)
                {
                    strQuickGuideContent += quickGuideContentTemp;
                }
                else
                {
                    strQuickGuideContent = quickGuideContentTemp;
                }

                // Sets the tree view parameter again, this time passing TreeNodeId along with the
                // id and template flag, after LoadTreeData's earlier call in Page_Load.
                tvwProject.SetTreeViewParameter(new TreeViewParameter(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate(), UrlHelper.GetParameter("TreeNodeId")));

				iFlag=EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				// An ITAException leaves the user on this page with the message shown.
				if (GetIsTemplate())
				{
					lblErrMessage.Text=Server.HtmlEncode(ERRORPREFIX+ex.Message);
				}
				else
				{
					lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX+ex.Message);
				}

				iFlag=EnumFlag.ITAException;
			}	
			catch(System.SystemException ex)
			{
				// Only System.SystemException leads to a redirect; for example, a non-numeric
				// ProjectOrTemplateId makes int.Parse throw a FormatException.
				if (GetIsTemplate())
				{
					lblErrMessage.Text=Server.HtmlEncode(ERRORPREFIX+ex.Message);
				}
				else
				{
					lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX+ex.Message);
				}
				iFlag=EnumFlag.SystemException;
			}
			finally
			{
				if (pro!=null) pro.CloseConnection();
                // The redirect passes IsTemplate along, so the list shows projects or templates to
                // match this page.
                if (iFlag == EnumFlag.SystemException) UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/ProjectList.aspx?IsTemplate=" + UrlHelper.GetParameter("IsTemplate"));
			}
        }
        #endregion

        #region Generate url string

        /// <summary>
        /// Generate url query string with project id and project name
        /// </summary>
        /// <returns></returns>
        private string GetUrlParameter_withProject()
        {
            string parameter = "";
            // Both values are URL-encoded. For example, IsTemplate=True with id 7 gives
            // "IsTemplate=True&ProjectOrTemplateId=7".
            parameter = "IsTemplate=" + HttpUtility.UrlEncode(UrlHelper.GetParameter("IsTemplate"));
            parameter += "&ProjectOrTemplateId=" + HttpUtility.UrlEncode(UrlHelper.GetParameter("ProjectOrTemplateId"));
            return parameter;
        }

        #endregion

        #region Load Tree View Data

        /// <summary>
        /// Load team tree data.
        /// </summary>
        private void LoadTreeData()
        {
            try
            {
                // A bad id is caught here and shown as a message rather than stopping the page.
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_ProjectSetting, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate()));
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
            }
            catch (Exception ex)
            {
                lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
            }
        }

        #endregion

        #region Web Form Designer generated code
        /// <summary>
        /// Raises the Init event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The Load handler is attached in InitializeComponent before base.OnInit, so Page_Load
            // is wired in time for the Load event.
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
