/*
 * Moves one issue, named by the IssueId query string, to a different issue type, possibly in
 * another project. The first request lists the active projects the user can edit that have issue
 * types and preselects the issue's own project. It then fills the type list with that project's
 * types, minus the issue's current type. The source type is kept in the hidden txtSrcIssueTypeId.
 * Changing the project refills the types. Save passes the source type, the chosen destination type
 * and the current user to Issues.MoveIssue. Failures are sorted into an EnumFlag: a missing issue
 * or no editable project redirects home, and a non-ITA error redirects to the issue's info page.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
    //Move Issue Page
    public class IssueMove : HomeBasePage
    {
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.DropDownList ddlProject;
        protected System.Web.UI.WebControls.DropDownList ddlIssueType;
        protected System.Web.UI.WebControls.LinkButton btnSave;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        protected System.Web.UI.WebControls.TextBox txtSrcIssueTypeId;
        string ERRORMESSAGEPREFIX = "Error moving issue: ";
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.IsPostBack)
            {
                InitHelpLink();
                InitddlProject();
            }
            // This runs on every request. When both lists are empty, saving is hidden and Cancel
            // is relabelled "Return".
            if (ddlProject.Items.Count == 0 && ddlIssueType.Items.Count == 0)
            {
                btnSave.Visible = false;
                btnCancel.Text = "Return";
            }
        }


        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        private void InitializeComponent()
        {
            this.ddlProject.SelectedIndexChanged += new System.EventHandler(this.ddlProject_SelectedIndexChanged);
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #region Private Functions

        private void InitddlProject()
        {
            long lIssueId = -1; //Issue Id
            DbProvider db = null;
            EnumFlag flag = EnumFlag.Init;
            try
            {
                lIssueId = GetIssueId();
                db = new DbProvider();
                Issue issue = new Issue(lIssueId, db);
                int nCurrentIssueTypeId = issue.GetIssueTypeId();
                int nCurrentProjectId = issue.GetProjectId();
                // The current type is kept in a hidden text box, and btnSave_Click reads it back
                // as the move's source type.
                txtSrcIssueTypeId.Text = nCurrentIssueTypeId.ToString();


                User user = AccountController.GetCurrentUser();
                int userId = user.GetUserId();
                User currentUser = new User(userId, db);
                

                Projects projects = new Projects(db);
                ProjectArray myAllProjectsCanEdit = projects.GetMyAllCanEditProjects(userId);
                // A null or empty list raises enumUserNoProject, which the handler below maps to a
                // redirect to the home page.
                if(myAllProjectsCanEdit==null || myAllProjectsCanEdit.Count <=0)
                {
                    throw new ITAException(EnumITAException.enumUserNoProject);
                }

                ddlProject.Items.Clear();
                foreach(Project project in myAllProjectsCanEdit)
                {
                    if(project.GetIsActive())
                    {
                        //The Project Issue Types Count cannot be 0;
                        IssueTypeArray issueTypeArray = project.GetIssueTypes().GetAllIssueTypes();
                        if(issueTypeArray.Count>0)
                        {
                            
                            // A project is left out when it is the issue's own project and has
                            // only one type, because that type would be removed from the type
                            // list, leaving nothing to pick. For example, if the issue's project 7
                            // has one type it is skipped, while with three types it stays.
                            if(!(nCurrentProjectId == project.GetId() && issueTypeArray.Count ==1))
                            {
                                string name = project.GetName();
                                int id = project.GetId();
                                this.ddlProject.Items.Add(new System.Web.UI.WebControls.ListItem(name,id.ToString()));
                            }
                            
                        }                        
                    }
                }

                // Preselecting the issue's project is optional, so any failure here is ignored.
                // With no explicit selection, the first listed project is used.
                try
                {
                    int issueProjectId = issue.GetProjectId();
                    // The issue's project may have been left out of the list above, so it is
                    // selected only if it is present.
                    if(issueProjectId >0 && this.ddlProject.Items.FindByValue(issueProjectId.ToString()) != null)
                    {
                        this.ddlProject.Items.FindByValue(issueProjectId.ToString()).Selected = true;
                    }
                }
                catch
                {

                }

                

                // This must come after the project list is filled and selected, because
                // InitddlIssueType reads ddlProject's selected item. It opens its own connection
                // while this one is still open.
                InitddlIssueType();
                flag = EnumFlag.Success;
            }
            catch(ITAException ex) // Other ITAExceptions.
            { 
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + ex.Message);
                if(ex.GetExceptionEnum() == EnumITAException.enumIssueNotExist)
                {                    
                    flag = EnumFlag.NotExistException;
                }
                else if(ex.GetExceptionEnum() == EnumITAException.enumUserNoProject)
                {
                    flag = EnumFlag.NotExistException;
                }
                else
                {
                    // Other business errors do not redirect; the message is shown on the page.
                    flag = EnumFlag.ITAException;
                }
            }
            catch(Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + ex.Message);
                flag = EnumFlag.SystemException;
            }
            finally
            {
                if(db != null)
                {
                    db.CloseConnection();
                }
                if(flag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "Issue/IssueInfo.aspx?IssueId="+lIssueId);
                }
                else if(flag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "HomeManage.aspx");
                }
            }
        }
        

        /// <summary>
        /// Returns the IssueId query value as a long. It raises enumIssueNotExist when
        /// Common.IsNumeric rejects the value, or when Convert.ToInt64 fails, for example for a
        /// value beyond the range of long.
        /// </summary>
        private long GetIssueId()
        {
            long lIssueId = -1;    //Issue Id
            if(!Common.IsNumeric(this.Request.QueryString["IssueId"]))
            {
                throw new ITAException(EnumITAException.enumIssueNotExist);
            }
            try
            {
                lIssueId = Convert.ToInt64(this.Request.QueryString["IssueId"]);
            }
            catch
            {
                throw new ITAException(EnumITAException.enumIssueNotExist);
            }

            return lIssueId;
        }

        private void InitddlIssueType()
        {
            // With no project listed, the type list is left as it is.
            if(ddlProject.SelectedIndex  != -1)
            {
                DbProvider db = null;
                EnumFlag flag = EnumFlag.Init;
                long lIssueId = -1;
                try
                {
                    db = new DbProvider();
                    lIssueId = GetIssueId();
                    Issue issue = new Issue(lIssueId, db);
                    int nCurrentProjectId = issue.GetProjectId();
                    int nCurrentIssueTypeId = issue.GetIssueTypeId();
                    // The value is the project id stored as text when the project list was filled.
                    int nSelectedProjectId = Convert.ToInt32(ddlProject.SelectedItem.Value);
                    Project project = new Project(nSelectedProjectId, db);
					IssueTypeArray issueArray=project.GetIssueTypes().GetAllIssueTypes();
                    ddlIssueType.Items.Clear();
                    foreach(IssueType issueType in issueArray)
                    {
                        string name = issueType.GetName();
                        int id = issueType.GetIssueTypeId();
                        // Only the issue's current type in its current project is left out. For
                        // example, for an issue of type 4 in project 2, choosing project 2 omits
                        // type 4, while choosing project 3 lists all of its types.
                        if(!(nCurrentProjectId ==nSelectedProjectId && nCurrentIssueTypeId == id))
                        {
                            ddlIssueType.Items.Add(new System.Web.UI.WebControls.ListItem(name,id.ToString()));
                        }
                    }
                    
                }
                catch(ITAException ex) // Other ITAExceptions.
                { 
                    lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + ex.Message);
                    if(ex.GetExceptionEnum() == EnumITAException.enumIssueNotExist)
                    {                        
                        flag = EnumFlag.NotExistException;
                    }
                    else if(ex.GetExceptionEnum() == EnumITAException.enumUserNoProject)
                    {
                        flag = EnumFlag.NotExistException;
                    }
                    else
                    {
                        flag = EnumFlag.ITAException;
                    }
                }
                catch(Exception ex)
                {
                    lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + ex.Message);
                    flag = EnumFlag.SystemException;
                }
                finally
                {
                    if(db != null)
                    {
                        db.CloseConnection();
                    }
                    // These are the same redirect rules as in InitddlProject: a non-ITA error goes
                    // to the issue page, and a missing issue goes home.
                    if(flag == EnumFlag.SystemException)
                    {
                        UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "Issue/IssueInfo.aspx?IssueId="+lIssueId);
                    }
                    else if(flag == EnumFlag.NotExistException)
                    {
                        UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "HomeManage.aspx");
                    }
                }
            }

 
        }

        #endregion

        #region Event Handles
        private void ddlProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            //set Issue Type dropdownList
            InitddlIssueType();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            long lIssueId = -1; //Issue Id
            EnumFlag flag = EnumFlag.Init;
            DbProvider db = null;
            try
            {
                lIssueId = GetIssueId();
                db = new DbProvider();
                Issue issue = new Issue(lIssueId, db);
                // The source type comes from the hidden field filled on the first request, not
                // from the issue loaded here.
                int nSrcIssueTypeId = Convert.ToInt32(txtSrcIssueTypeId.Text);
                int nDestIssueTypeId = Convert.ToInt32(this.ddlIssueType.SelectedItem.Value);
                Issues issues = new Issues(db);

                                
                // The current user's id is passed to MoveIssue together with the issue and both
                // type ids.
                issues.MoveIssue(lIssueId, nSrcIssueTypeId, nDestIssueTypeId, AccountController.GetCurrentUserId());
                flag = EnumFlag.Success;

            }
            catch(ITAException ex) // Other ITAExceptions.
            { 
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + ex.Message);
                if(ex.GetExceptionEnum() == EnumITAException.enumIssueNotExist)
                {                    
                    flag = EnumFlag.NotExistException;
                }
                else
                {
                    flag = EnumFlag.ITAException;
                    //Return to Issueinfo page.
                }
            }
            catch(Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + ex.Message);
                flag = EnumFlag.SystemException;
                //Return to Issueinfo page.
            }
            finally
            {
                if(db != null)
                {
                    db.CloseConnection();
                }
                if(flag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "HomeManage.aspx");
                }
                else if(flag == EnumFlag.SystemException || flag == EnumFlag.ITAException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "Issue/IssueInfo.aspx?IssueId="+lIssueId);
                }
                else if(flag == EnumFlag.Success)
                {
                    // Success goes to the issue's info page by a relative URL, without an error
                    // message.
                    this.Response.Redirect("IssueInfo.aspx?IssueId="+lIssueId);
                }
                else
                {
                    Response.Redirect("IssueInfo.aspx?IssueId="+lIssueId);
                }
            }
        }

        /// <summary>
        /// Cancel only needs a valid IssueId. It returns to the issue's page, or goes home with an
        /// error when the id is missing or not numeric.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            long lIssueId = -1; //Issue Id
            EnumFlag flag = EnumFlag.Init;
            try
            {
                lIssueId = GetIssueId();
            }
            catch(ITAException ex) // Other ITAExceptions.
            { 
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + ex.Message);
                if(ex.GetExceptionEnum() == EnumITAException.enumIssueNotExist)
                {                    
                    flag = EnumFlag.NotExistException;
                }
                else
                {
                    flag = EnumFlag.ITAException;
                    //Return to Issueinfo page.
                }
            }
            catch(Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + ex.Message);
                flag = EnumFlag.SystemException;
                //Return to Issueinfo page.
            }
            finally
            {
                if(flag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "HomeManage.aspx");
                }
                else if(flag == EnumFlag.SystemException || flag == EnumFlag.ITAException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "Issue/IssueInfo.aspx?IssueId="+lIssueId);
                }
                else
                {
                    Response.Redirect("IssueInfo.aspx?IssueId="+lIssueId);
                }
            }
        }

        #endregion

    }
}
