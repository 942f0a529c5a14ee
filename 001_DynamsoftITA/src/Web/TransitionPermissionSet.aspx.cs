/*
 * Grants permission on a workflow transition to a user or group and lists the current grants in a
 * grid. Every request runs Initialize: it clears the error label, GetParameter resolves the URL's
 * transition id into its issue type and that type's project or template, and LoadTreeData places
 * the tree at the set-permission node using those values. The drop-down is filled only on the
 * first request, while the grid is rebound on every request. The add button then calls
 * AddPermission and refills both the drop-down and the grid after the change. Drop-down values
 * carry the kind and id as "G_id" or "U_id". Errors set lblErrMessage, and missing-entity or
 * unexpected errors also redirect to an error page.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for TransitionPermissionSet.
	/// </summary>
    public class TransitionPermissionSet : System.Web.UI.Page
    {
        #region controls
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.Label lblMessage;

        protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;

        protected System.Web.UI.WebControls.TextBox txtSortExpression;

        protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
        protected System.Web.UI.WebControls.TextBox checkBoxValue;
        protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;

        protected System.Web.UI.WebControls.TextBox Key;

        protected System.Web.UI.WebControls.DropDownList ddlUserOrGroup;
        protected System.Web.UI.WebControls.LinkButton btnAdd;
        protected Dynamsoft.ITA.Framework.ITAGrid grdPermission;
        protected System.Web.UI.HtmlControls.HtmlTableRow tdUser;

        protected Dynamsoft.ITA.Web.TreeView tvwProject;
        #endregion

        #region Error information
        /// <summary>
        /// Used only when AddPermission catches an ITAException; other errors use ERRORPREFIX.
        /// </summary>
        private string ERRORMESSAGEPREFIX = "Error adding transition permission: ";
        private string ERRORPREFIX = "Error: ";
        #endregion

        #region Attribute

        /// <summary>
        /// The transition id, issue type id, project-or-template id and template flag are set by
        /// GetParameter on each request. If it throws before assigning them, they keep their
        /// defaults of 0 and true, and the tree receives those.
        /// </summary>
        private int m_iTransitionId;
        private int m_iIssueTypeId;
        private int m_iProjectOrTemplateId;
        private bool m_isTemplate = true;

		#endregion

        #region Page
        /// <summary>
        /// Runs on every request, postbacks included, so GetParameter and the grid bind run before
        /// any button handler.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            this.Initialize();         
        }

        /// <summary>
        /// Page initialize
        /// </summary>
        private void Initialize()
        {
            //set page title
            this.lblPageTitle.Text = "Set Permission in Transition";

            // The label is cleared first, so only errors from the current request are shown.
            this.ClearErrorInformation();
            GetParameter();

            // Must follow GetParameter, because the tree parameter uses the fields it sets.
            this.LoadTreeData();

            // Refilling on postback would replace the posted selection before btnAdd_Click reads
            // it.
            if (!IsPostBack)
            {
                this.InitialDdlValue();
            }

            // Binding on every request applies the current sort expression from the hidden text
            // box.
            this.InitGrid();
        }


        /// <summary>
        /// Initial drop down list value
        /// </summary>
        private void InitialDdlValue()
        {
            // Rebuilds the drop-down as a blank entry, then groups, then users, from the
            // transition's permission lookups. Missing-entity and unexpected errors redirect only
            // after the connection is closed.
            DbProvider objDbProvider = null;

            UserArray arrUser = null;
            GroupArray arrGroup = null;
            string strText="";
            string strValue="";
            string strTempName="";
            string strTempValue="";

            // Records how the try block ended; the finally block uses it to choose the redirect.
            EnumFlag enumFlag=EnumFlag.Init;

            try
            {
                objDbProvider=new DbProvider();

                WorkflowTransition objWorkflowTransition=new WorkflowTransition(m_iTransitionId, objDbProvider);

                //get collection from pm
                arrUser = objWorkflowTransition.GetTransitionPermissions().GetUsersNotInTransitionPermission();
                arrGroup = objWorkflowTransition.GetTransitionPermissions().GetGroupsNotInTransitionPermission();

                //set dropdown list
                this.ddlUserOrGroup.Items.Clear();

                //empty item,show all user
                this.ddlUserOrGroup.Items.Add(new ListItem("",((int)EnumSendToType.enumAll).ToString()));

                //Add group first
                foreach (Group iterGroup in arrGroup)
                {
                    // A group with id 4 becomes the value "G_4"; AddPermission splits this on the
                    // underscore.
                    strTempName = iterGroup.GetName() + "(Group)";
                    strTempValue = "G_" + iterGroup.GetGroupId().ToString();

                    this.ddlUserOrGroup.Items.Add(new ListItem(strTempName, strTempValue));
                }

                foreach (User iterUser in arrUser)
                {
                    strTempName = iterUser.GetUserName()+ "(User)";
                    // A user with id 12 becomes "U_12".
                    strTempValue = "U_" + iterUser.GetUserId().ToString();

                    this.ddlUserOrGroup.Items.Add(new ListItem(strTempName, strTempValue));
                }
                
            }
            catch (ITAException objItaError)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objItaError.Message);
                // Here a missing transition also counts as a not-exist error. Any other ITA error
                // only shows the message.
                if (objItaError.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist 
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)                
                {
                    enumFlag = EnumFlag.NotExistException;
                }                
            }
            catch (Exception objErr)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objErr.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                    objDbProvider.CloseConnection();


                if (enumFlag == EnumFlag.NotExistException)
                {
                    // Not-exist errors send the user to Admin.aspx through the error page.
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "Admin.aspx");
                }
                else if (enumFlag == EnumFlag.SystemException)
                {
                    // Unexpected errors return to the transition's own page, using the id read
                    // again from the URL.
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "ProjectManage/WorkflowManage/Transition.aspx?TransitionId=" + this.GetTransitionId().ToString());
                }
            }


        }

        /// <summary>
        /// Load Grid Data
        /// </summary>
        private void InitGrid()
        {
            // Binds the permission grid for the current user and transition, using the same error
            // flag and redirect pattern. Here enumTransitionNotExist is not in the not-exist list,
            // so that error shows its message without redirecting.
            EnumFlag enumFlag=EnumFlag.Init;

            DbProvider objDbProvider = null;
            try
            {
                objDbProvider = new DbProvider();


                User objUser = AccountController.GetCurrentUser();
                // Reads the transition id from the URL again instead of using m_iTransitionId;
                // both come from GetTransitionId.
                TransitionPermissionPopulate objTransitionPermissionPopulate = new TransitionPermissionPopulate(objUser,this.GetTransitionId(),objDbProvider);                
                // txtSortExpression carries the posted sort expression; an empty value is passed
                // as it is.
                this.grdPermission.Source = objTransitionPermissionPopulate.GetPermission(txtSortExpression.Text);

               
            }
            catch (ITAException objItaError)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objItaError.Message);

                if (objItaError.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist 
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)                
                {
                    enumFlag = EnumFlag.NotExistException;
                }
                
            }
            catch (Exception objErr)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objErr.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                    objDbProvider.CloseConnection();


                if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "Admin.aspx");
                }
                else if (enumFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "ProjectManage/WorkflowManage/Transition.aspx?TransitionId=" + this.GetTransitionId().ToString());
                }
            }
        }

        /// <summary>
        /// Clear Error Information
        /// </summary>
        private void ClearErrorInformation()
        {
            this.lblErrMessage.Text = "";           
        }

        /// <summary>
        /// load treeview data
        /// </summary>
        private void LoadTreeData()
        {            		
			try
			{
				// Tree errors are shown on the page but never cause a redirect.
				this.tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_SetPermission,this.m_iProjectOrTemplateId,this.m_isTemplate,this.m_iIssueTypeId,this.GetTransitionId(),0));												
			}
			catch(ITAException objItaError)
			{		
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objItaError.Message);

			}
			catch(Exception objerr)
			{		
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objerr.Message);

			}
     
        }
        #endregion

        #region Stuff


		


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
            this.btnAdd.Click+=new EventHandler(btnAdd_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

		#endregion

        /// <summary>
        /// Get transitionId parameter
        /// </summary>
        /// <returns></returns>
        private int GetTransitionId()
        {
            // Reads the parameter fresh on each call. It returns 0 when the parameter is missing,
            // empty or not an integer, for example "abc" gives 0.
            int iTransitionId = 0;

            if (UrlHelper.GetParameter("TransitionId") != null && UrlHelper.GetParameter("TransitionId") != "")
            {
                try
                {
                    iTransitionId = Convert.ToInt32(UrlHelper.GetParameter("TransitionId"));
                }
                catch (Exception)
                {
                }
            }
            return iTransitionId;
        }
 

        #region add new item event
        /// <summary>
        /// Adds first and then refreshes, so the drop-down and grid both reflect the new
        /// permission. The grid was already bound once during Page_Load, before this handler ran.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            this.ClearErrorInformation();

            this.AddPermission();

            this.InitialDdlValue();
            this.InitGrid();
        }

        /// <summary>
        /// Splits the selected value at '_' to choose between a user and a group grant. Example:
        /// "U_12" gives type "U" and id 12, and is added as a user. Any prefix other than "U" is
        /// added as a group.
        /// </summary>
        private void AddPermission()
        {
            DbProvider objDbProvider = null;

            EnumFlag enumFlag = EnumFlag.Init;

            try
            {
                objDbProvider = new DbProvider();

                WorkflowTransition objWorkflowTransition=new WorkflowTransition(m_iTransitionId, objDbProvider);
                // The blank first entry's value is the integer text of EnumSortType's counterpart
                // EnumSendToType.enumAll, so it is never "" and also passes this check.
                if(this.ddlUserOrGroup.SelectedValue !="")
                {
                    //determine if user or group

                    string strValue=this.ddlUserOrGroup.SelectedValue;
                    string[] arrstr = strValue.Split('_') ;
                    string strType = arrstr[0].ToString() ;

                    int iId=0;
                    // If there is no part after the underscore, or it is not numeric, the
                    // exception is swallowed and the id stays 0.
                    try
                    {
                        iId = Convert.ToInt32(arrstr[1].ToString());
                    }
                    catch (Exception)
                    {
                    }

                    if(strType=="U")
                    {
                        objWorkflowTransition.GetTransitionPermissions().AddTransitionPermission(true, iId);
                    }
                    else
                    {
                        objWorkflowTransition.GetTransitionPermissions().AddTransitionPermission(false, iId);
                    }

                }


                // Reached only when nothing threw, including when nothing was added.
                enumFlag = EnumFlag.Success;
            }
            catch (ITAException objItaError)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORMESSAGEPREFIX + objItaError.Message);
                enumFlag = EnumFlag.ITAException;

                if (objItaError.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist 
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumFlag = EnumFlag.NotExistException;
                }
                
            }
            catch (Exception objErr)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objErr.Message);
                enumFlag = EnumFlag.SystemException;
            }           
            finally
            {
                if (objDbProvider != null)
                    objDbProvider.CloseConnection();

                // Ordinary ITA errors keep their message on the page with no redirect. Unexpected
                // errors go to the error page with no return target, and not-exist errors return
                // to Admin.aspx.
                if (enumFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text);
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "Admin.aspx");
                }
            }
        }

        /// <summary>
        /// get Paramter
        /// </summary>     
        private void GetParameter()
        {
            // Walks from the transition to its issue type, then to that type's project or template
            // id and template flag, storing each in a field for the tree. Errors redirect as in
            // InitialDdlValue, with enumTransitionNotExist counted as not-exist.
            EnumFlag enumFlag=EnumFlag.Init;

            DbProvider objDbProvider = null;

            try
            {
                objDbProvider = new DbProvider();

                //get transition id
                this.m_iTransitionId = this.GetTransitionId();

                WorkflowTransition objWorkflowTransition = new WorkflowTransition(this.m_iTransitionId,objDbProvider);
                	
				// Each lookup depends on the one before it, so a missing transition stops the
				// chain before any later field is set.
				this.m_iIssueTypeId = objWorkflowTransition.GetIssueTypeId();
								
				IssueType objIssueType=new IssueType(m_iIssueTypeId,objDbProvider);						
				
				this.m_iProjectOrTemplateId=objIssueType.GetProjectOrTemplateId();
				// This overwrites the default of true, so the tree can tell a template from a
				// project.
				this.m_isTemplate=objIssueType.GetIsProjectTemplate();	

			}
			catch(ITAException objItaError)
			{
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX+objItaError.Message);
                enumFlag= EnumFlag.ITAException;

                if (objItaError.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                    || objItaError.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)                
                {
                    enumFlag = EnumFlag.NotExistException;
                }
				
			}
			catch(Exception objErr)
			{
                this.lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX+objErr.Message);
                enumFlag = EnumFlag.SystemException;
			}
			finally
			{		
				if(objDbProvider!=null)
					objDbProvider.CloseConnection();

               
                if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "Admin.aspx");
                }
			    else if(enumFlag==EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "ProjectManage/WorkflowManage/Transition.aspx?TransitionId=" + this.GetTransitionId().ToString());
                }
			}

        }
        #endregion
    }

}
