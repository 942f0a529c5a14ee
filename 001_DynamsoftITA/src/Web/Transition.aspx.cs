/*
 * Shows one workflow transition, with its origin and destination state names and navigation links
 * to its edit, permission and field-rule pages. The transition is chosen only by TransitionId in
 * the query string. GetParameter derives the issue type, the project or template id and the
 * template flag from the transition and its issue type. It stores them in fields that LoadTreeData
 * then reads. Initialize runs these steps in order: clear errors, GetParameter, LoadTreeData, then
 * InitialValue on the first request only. Page_Load builds the navigation HTML afterwards.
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
	/// Summary description for Transition.
	/// </summary>
	public class Transition : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblOrigStateName; 
        protected System.Web.UI.WebControls.Label lblDestStateName; 
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected TreeView tvwProject;

		/// <summary>
		/// Holds the navigation HTML built in Page_Load; it is protected so the markup can output
		/// it.
		/// </summary>
		protected string strNavText;
		/// <summary>
		/// These three are filled by GetParameter. If it fails they keep their defaults of 0, 0 and
		/// true, and LoadTreeData receives those values.
		/// </summary>
		private int m_iIssueTypeId;
		private int m_iProjectOrTemplateId;
		private bool m_isTemplate = true;



		private void Page_Load(object sender, System.EventArgs e)
		{
			//Put user code to initialize the page here 

			Initialize();
			// The application path plus "/" is passed to every DrawNav call as the base for the
			// link.
			string applicationName = UrlHelper.GetApplicationPath() + "/";
			// Each link carries the TransitionId from GetTransitionId, which is 0 when the
			// parameter is missing or invalid. Only the third call passes true as its last
			// argument.
			this.strNavText = UICommon.DrawNav("ProjectManage/WorkflowManage/TransitionEdit.aspx?TransitionId=" + this.GetTransitionId(),
				"Edit", applicationName, false);
			this.strNavText += UICommon.DrawNav("ProjectManage/WorkflowManage/TransitionPermissionSet.aspx?TransitionId=" + GetTransitionId(),
				"Set Permission", applicationName, false);
			this.strNavText += UICommon.DrawNav("ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?TransitionId=" + GetTransitionId(),
                "Field Rules Configure", applicationName, true); 
	
		}

		#region Main Method
		
		//Initialize
		private void Initialize()
		{
			ClearErrorInformation();
            GetParameter();
			LoadTreeData();
			// Labels are filled only on the first request; later postbacks skip the database reads
			// in InitialValue.
			if (!IsPostBack)
			{
                InitialValue();	
			}      
		}

        //Get Initial Value
        private void InitialValue()
        {
            EnumFlag enumReturnFlag = EnumFlag.Init; 
            DbProvider dbPro = null;
            try
            {
                dbPro = new DbProvider();
                WorkflowTransition transition = new WorkflowTransition(GetTransitionId(), dbPro);
                // An origin id of 0 is treated as no origin: no WorkflowState is loaded and the
                // label is left empty. The destination state is always loaded.
                if (transition.GetOrigWorkflowStateId() != 0)
                {
                    WorkflowState origState = new WorkflowState(transition.GetOrigWorkflowStateId(), dbPro);
                    lblOrigStateName.Text = HttpUtility.HtmlEncode(origState.GetStateName());
                }
                else
                {
                    lblOrigStateName.Text = ""; 
                }

                WorkflowState destState = new WorkflowState(transition.GetDestWorkflowStateId(), dbPro);
                lblDestStateName.Text = HttpUtility.HtmlEncode(destState.GetStateName());
                // The transition name is encoded before being placed inside the quoted title text.
                lblPageTitle.Text = "Transition \"" + HttpUtility.HtmlEncode(transition.GetTransitionName()) + "\" Management";
            }  
            catch (ITAException ITAe)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ITAe.Message);
                enumReturnFlag = EnumFlag.ITAException;
                // These kinds count as NotExistException, but the finally block redirects only for
                // SystemException. Missing records therefore leave the encoded message on the
                // page.
                if(ITAe.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
                    ITAe.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||                    
                    ITAe.GetExceptionEnum() == EnumITAException.enumStateNotExist || 
                    ITAe.GetExceptionEnum() == EnumITAException.enumProjectNotExist||
                    ITAe.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist||
                    ITAe.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumReturnFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception e)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                enumReturnFlag = EnumFlag.SystemException;                
            }
            finally 
            {
                // Close Database connection.
                if (dbPro != null)
                {
                    dbPro.CloseConnection();
                }
                if (enumReturnFlag == EnumFlag.SystemException)
                {
                    // The connection is closed first; general exceptions then go to an error page
                    // that returns to Admin.aspx.
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }

		//Clear all errror
		private void ClearErrorInformation()
		{
			lblErrMessage.Text = "";
		}

        //LoadTreeData
        private void LoadTreeData()
        {
            try
            {
                // The tree reads the fields set by GetParameter, so GetParameter must run first;
                // the last argument is 0.
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition, m_iProjectOrTemplateId, this.m_isTemplate, m_iIssueTypeId, GetTransitionId(), 0)); 
            }
            catch (ITAException ITAe)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ITAe.Message);
            }
            catch (Exception e)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
            }
        }
        
		#endregion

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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
        #endregion

        #region Get TransitionId
        private int GetTransitionId()
        {
            int transitionId = 0;
            // Returns 0 for a missing or empty parameter, e.g. "" gives 0.
            if (UrlHelper.GetParameter("TransitionId") != null && UrlHelper.GetParameter("TransitionId") != "")
            {
                try
                {
                    // "12" gives 12. Non-numeric text such as "abc", or a value beyond Int32 such
                    // as "99999999999", throws FormatException or OverflowException here; the
                    // exception is swallowed and 0 is returned.
                    transitionId = Convert.ToInt32(UrlHelper.GetParameter("TransitionId"));
                }
                catch (Exception ){}
            }
            return transitionId;
        }
        #endregion

        #region Get Parameter
        private void GetParameter()
        {
            EnumFlag enumReturnFlag = EnumFlag.Init;
            DbProvider dbPro = null;
            try
            {
                dbPro = new DbProvider();
                // The transition supplies the issue type id, and the issue type supplies the
                // project or template id and whether it is a template. This is why the page needs
                // only TransitionId.
                WorkflowTransition transition = new WorkflowTransition(GetTransitionId(), dbPro);
                m_iIssueTypeId = transition.GetIssueTypeId();
                IssueType issueType = new IssueType(m_iIssueTypeId, dbPro);
                m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
                m_isTemplate = issueType.GetIsProjectTemplate();
            }
            catch (ITAException ITAe)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ITAe.Message);
                // Unlike InitialValue, this maps missing records to SystemException, so they
                // redirect to the Admin error page. Other ITAException kinds only leave the
                // message.
                if(ITAe.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
                    ITAe.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
                    ITAe.GetExceptionEnum() == EnumITAException.enumProjectNotExist||
                    ITAe.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist||
                    ITAe.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumReturnFlag = EnumFlag.SystemException;
                }
            }
            catch (Exception e)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                enumReturnFlag = EnumFlag.SystemException;;                
            }
            finally 
            {
                // Close Database connection.
                if (dbPro != null)
                {
                    dbPro.CloseConnection();
                }
                if (enumReturnFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }
        #endregion

		/// <summary>
		/// Field initializers run before the constructor whatever their position in the class, so
		/// this value is set before Page_Load uses it.
		/// </summary>
		private string ERRORPREFIX = "Error: ";		
	}
}
