/*
 * Confirms and carries out the deletion of a project or project template, whose id and kind come
 * from the URL parameters ProjectOrTemplateId and IsTemplate. On every request Page_Load runs
 * MyInit, which parses the id into m_iProjectOrTemplateIdToDel and shows the item's name in the
 * confirmation label. Load fires before the button click handlers, so that field is already set
 * when DeleteProjectOrTemplate reads it. Deletion takes two Yes clicks: the first sets the
 * IsConfirm flag kept in ViewState and shows a stronger warning, and the second deletes. Each
 * database step opens a DbProvider, records an outcome flag in its catch blocks, and closes the
 * connection in finally before choosing a redirect.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// Delete project or project template page.
    /// </summary>
    public class ProjectDelete : System.Web.UI.Page
    {
        /// <summary>
        /// Error string label.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblErrMessage;
        /// <summary>
        /// Message strings.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblComfirm;
        /// <summary>
        /// Yes button.
        /// </summary>
        protected System.Web.UI.WebControls.LinkButton btnYes;
        /// <summary>
        /// No button.
        /// </summary>
        protected System.Web.UI.WebControls.LinkButton btnNo;
        /// <summary>
        /// Page title string.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblPageTitle;
        /// <summary>
        /// Title icon.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
        /// <summary>
        /// The id of the project or project template to be deleted.
        /// </summary>
        private int m_iProjectOrTemplateIdToDel;
        /// <summary>
        /// Prefix.
        /// </summary>
        private string ERRORDELETEMESSAGEPREFIX_ProjectTemplate = "Error deleting project template ";
        /// <summary>
        /// Prefix.
        /// </summary>
        private string ERRORDELETEMESSAGEPREFIX_Project = "Error deleting project ";
        /// <summary>
        /// Prefix.
        /// </summary>
        private string ERRORPREFIX = "Error: ";

        /// <summary>
        /// Indicate whether the project to be delted is a project template.
        /// </summary>
        /// <returns></returns>
        private bool GetIsTemplate()
        {
            // Only the exact string "True" counts; "true", "1", a missing parameter or any other
            // value is treated as a project.
            if (UrlHelper.GetParameter("IsTemplate") == "True")
                return true;
            return false;
        }

        /// <summary>
        /// Flag indicating whether the delete operation is confirmed.
        /// </summary>
        private bool IsConfirm
        {
            // Kept in ViewState so the first Yes click is remembered across the postback; when
            // nothing is stored yet, Convert.ToBoolean(null) gives false, so a fresh page starts
            // unconfirmed.
            get { return Convert.ToBoolean(ViewState["HasConfirm"]); }
            set { ViewState["HasConfirm"] = value; }
        }

        /// <summary>
        /// Page_load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Clear error message.
            lblErrMessage.Text = "";
            // Runs on postbacks too, so the id is parsed again and the name prompt rebuilt before
            // any click handler runs; btnYes_Click then overwrites the prompt when it needs the
            // warning text.
            MyInit();
        }

        private void MyInit()
        {
            EnumFlag enumPageStatus = EnumFlag.Init;
            DbProvider db = null;
            try
            {
                // Get the parameter: m_iProjectOrTemplateIdToDel.
                try
                {
                    // Any parse failure, such as a missing parameter, "abc", or a value past
                    // Int32.MaxValue such as "3000000000", becomes a URL parameter ITAException,
                    // which the outer catch shows in the confirmation label.
                    m_iProjectOrTemplateIdToDel = Int32.Parse(UrlHelper.GetParameter("ProjectOrTemplateId"));
                }
                catch
                {
                    throw new ITAException(EnumITAException.enumUrlParameterError);
                }

                db = new DbProvider();

                // Display the name of the project(project template) to be deleted.
                if (GetIsTemplate())
                {
                    ProjectTemplate pt = new ProjectTemplate(m_iProjectOrTemplateIdToDel, db);
                    // The name is HTML-encoded because the label renders its text as markup.
                    lblComfirm.Text = "Delete the project template \"" + HttpUtility.HtmlEncode(pt.GetName()) + "\"?";
                }
                else
                {
                    Project pj = new Project(m_iProjectOrTemplateIdToDel, db);
                    lblComfirm.Text = "Delete the project \"" + HttpUtility.HtmlEncode(pj.GetName()) + "\"?";
                }
            }
            catch (ITAException itaEx)
            {
                if (GetIsTemplate())
                {
                    lblComfirm.Text = ERRORPREFIX + itaEx.Message;
                }
                else
                {
                    lblComfirm.Text = ERRORPREFIX + itaEx.Message;
                }
                // Other ITA errors leave the status at ITAException, so no redirect happens and
                // the message stays on this page with the buttons.
                enumPageStatus = EnumFlag.ITAException;

                // A missing project or template is its own case, and it sends the user to
                // Admin.aspx rather than back to the list.
                if (itaEx.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumPageStatus = EnumFlag.NotExistException;
                }
            }
            catch (SystemException sysEx)
            {
                // Only exceptions derived from SystemException are caught here; others pass on
                // after the finally block has closed the connection.
                if (GetIsTemplate())
                {
                    lblComfirm.Text = ERRORPREFIX + sysEx.Message;
                }
                else
                {
                    lblComfirm.Text = ERRORPREFIX + sysEx.Message;
                }
                enumPageStatus = EnumFlag.SystemException;
            }
            finally
            {
                // The connection is closed before the redirects, so it is closed whichever path
                // was taken.
                if (db != null)
                {
                    db.CloseConnection();
                }

                // Judge page status flag and redirect the appropriate page.
                if (enumPageStatus == EnumFlag.SystemException)
                {
                    // Unexpected errors go to the error page with the message, which returns to
                    // the list filtered by the same IsTemplate value.
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/ProjectList.aspx?IsTemplate=" + UrlHelper.GetParameter("IsTemplate"));
                }
                if (enumPageStatus == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
                }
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
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void btnYes_Click(object sender, System.EventArgs e)
        {
            // First click: set the flag and replace the prompt with a warning. Second click, with
            // the flag already true in ViewState: delete.
            if (!IsConfirm)
            {
                IsConfirm = true;
                string warningString = "project's configuration and issues";
                if (GetIsTemplate())
                {
                    warningString = "project template's configuration";
                }
                // The text holds deliberate <br> and &nbsp; markup, so it is not encoded; only
                // fixed strings are joined here.
                lblComfirm.Text = "Warning: <br>&nbsp;&nbsp;&nbsp;&nbsp;all of this " + warningString + " will be deleted. <br>&nbsp;&nbsp;&nbsp;&nbsp;Delete it? ";
            }
            else
            {
                // Comfirm to delete.
                DeleteProjectOrTemplate();
            }
        }

        private void btnNo_Click(object sender, System.EventArgs e)
        {
            // Returns to the list for the same kind of item without deleting anything; it also
            // serves as the Return button after a failed delete.
            UrlHelper.Redirect("ProjectManage/ProjectList.aspx?IsTemplate=" + UrlHelper.GetParameter("IsTemplate"));
        }

        /// <summary>
        /// Delete a project or a project template.
        /// </summary>
        private void DeleteProjectOrTemplate()
        {
            EnumFlag enumPageStatus = EnumFlag.Init;
            string name = "";
            DbProvider db = null;
            try
            {
                db = new DbProvider();
                if (GetIsTemplate())
                {
                    // Delete a project template.
                    ProjectTemplate pt = new ProjectTemplate(m_iProjectOrTemplateIdToDel, db);
                    // The name is read before Delete so the error message can include it; if the
                    // constructor throws, name stays "" and the message shows empty quotes, for
                    // example Error deleting project "": followed by the exception text.
                    name = pt.GetName();
                    // The current user's id is passed to Delete along with the item.
                    pt.Delete(AccountController.GetCurrentUserId());
                }
                else
                {
                    // Delete a project.
                    Project pj = new Project(m_iProjectOrTemplateIdToDel, db);
                    name = pj.GetName();
                    pj.Delete(AccountController.GetCurrentUserId());
                }

                enumPageStatus = EnumFlag.Success;
            }
            catch (ITAException itaEx)
            {
                if (GetIsTemplate())
                {
                    lblComfirm.Text = ERRORDELETEMESSAGEPREFIX_ProjectTemplate + "\"" + HttpUtility.HtmlEncode(name) + "\"" + ": " + itaEx.Message;
                }
                else
                {
                    lblComfirm.Text = ERRORDELETEMESSAGEPREFIX_Project + "\"" + HttpUtility.HtmlEncode(name) + "\"" + ": " + itaEx.Message;
                }

                // Switches the page into an error view: Yes is hidden, No becomes Return, and the
                // title and icon change. This view stays on screen only when no redirect follows
                // below.
                lblComfirm.CssClass = "fontred14B";
                btnYes.Visible = false;
                btnNo.Text = "Return";
                lblPageTitle.Text = "Sorry";
                imgIcon.Src = "../images/errorIcon.gif";

                enumPageStatus = EnumFlag.ITAException;

                if (itaEx.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumPageStatus = EnumFlag.NotExistException;
                }
            }
            catch (Exception sysEx)
            {
                // Unlike the ITA branch, this catches every exception type and always leads to the
                // error page.
                lblComfirm.Text = ERRORPREFIX + sysEx.Message;
                enumPageStatus = EnumFlag.SystemException;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }

                // Success returns to the list; an ITA error that is not a not-exist case falls
                // through all branches and leaves the error view on screen.
                if (enumPageStatus == EnumFlag.Success)
                {
                    UrlHelper.Redirect("ProjectManage/ProjectList.aspx?IsTemplate=" + UrlHelper.GetParameter("IsTemplate"));

                }
                else if (enumPageStatus == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/ProjectList.aspx?IsTemplate=" + UrlHelper.GetParameter("IsTemplate"));
                }
                else if (enumPageStatus == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
                }
            }
        }
    }
}
