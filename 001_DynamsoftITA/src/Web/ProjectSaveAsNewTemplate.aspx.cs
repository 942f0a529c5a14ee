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
    /// This page is used to save the project as a new template 
    /// </summary>
    public class ProjectSaveAsNewTemplate : System.Web.UI.Page
    {
        protected Label lblPageTitle;
        protected Label lblErrMessage;
        protected HtmlInputText txtName;
        protected LinkButton btnSave;
        protected LinkButton btnCancel;
        protected HtmlTextArea txtDescription;
        protected TreeView tvwProject;

        private string ERRORMESSAGEPREFIX = "Error saving as a new project template: ";
        private string ERRORPREFIX = "Error: ";

        /// <summary>
        /// Get whether the project is a template by querystring
        /// </summary>
        /// <returns></returns>
        private bool GetIsTemplate()
        {
            // Comparison is case-sensitive, so only the exact value "True" marks a template;
            // "true", any other value or a missing parameter means a project.
            if (UrlHelper.GetParameter("IsTemplate") == "True")
                return true; 
            else
                return false;
        }


        /// <summary>
        /// Load this page
		/// </summary>
		/// <param name="sender">This</param>
		/// <param name="e">Event</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The tree is loaded before the title and catches its own errors, so a bad
            // ProjectOrTemplateId shows a message but the page still renders.
            LoadTreeData();
            try
            {
                lblPageTitle.Text = Server.HtmlEncode("Save as New Project Template");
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

        #region Generate url string

        /// <summary>
        /// Generate url query string with project id and project name
        /// </summary>
        /// <returns></returns>
        private string GetUrlParameter_withProject()
        {
            string parameter = "";
            // Values are appended exactly as read from the query string, without URL encoding.
            parameter = "IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
            parameter += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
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
                // int.Parse throws if ProjectOrTemplateId is missing or not an integer; that error
                // is shown in lblErrMessage instead of leaving the page.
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



        /// <summary>
        /// Initialize this page.
        /// </summary>
        /// <param name="e">Event</param>
        protected override void OnInit(EventArgs e)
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
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Response when cancel button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            UrlHelper.Redirect("ProjectManage/Setting/ProjectSetting.aspx?" + GetUrlParameter_withProject());
        }

        /// <summary>
        /// Response when save button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            SaveAsNewTemplate();
        }
        #region Save As New Template

        /// <summary>
        /// Save the project as a new template.
        /// </summary>
        private void SaveAsNewTemplate()
        {
            DbProvider pro = null;
            // The finally block picks the redirect from this flag, so every path through the try
            // must set it.
            EnumFlag iFlag = EnumFlag.Init;

            try
            {
                pro = new DbProvider();
                int sessionUserId = AccountController.GetCurrentUserId();
                ProjectTemplates ptlts = new ProjectTemplates(pro);
                // The description is HTML-decoded before it is stored, while the name is passed
                // exactly as typed.
                ptlts.CopyFromProject(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), txtName.Value, HttpUtility.HtmlDecode(txtDescription.Value), sessionUserId);
                iFlag = EnumFlag.Success;
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = ERRORMESSAGEPREFIX + ex.Message;
                iFlag = EnumFlag.ITAException;
            }
            catch (System.Exception ex)
            {
                lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                iFlag = EnumFlag.SystemException;
            }
            finally
            {
                // The connection is closed before any redirect so it is released on every branch.
                if (pro != null) pro.CloseConnection();
                // On success the user goes to the template list. An ITAException leaves the user
                // on this page with the message. Any other exception goes to the error page.
                if (iFlag == EnumFlag.Success)
                {
                    UrlHelper.Redirect("ProjectManage/ProjectList.aspx?IsTemplate=True");
                }
                else if (iFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text);
                }
            }
        }
        #endregion
    }
}
