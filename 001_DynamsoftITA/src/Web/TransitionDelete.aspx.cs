/*
 * Confirmation page for deleting one workflow transition, identified by the TransitionId query
 * value. Page_Load runs Initialize on every request, postbacks included, so GetParameter reloads
 * the transition's issue type and its project or template before the Yes and No handlers run.
 * Those handlers build the TransitionList return URL from the m_iIssueTypeId that GetParameter
 * sets. The same ids drive the tree view, and the transition name fills the confirmation text.
 * Each step opens its own DbProvider and closes it in finally, and a failure either turns the page
 * into an error notice with a Return button or redirects to the error page.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using System.Web.UI.HtmlControls;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// TransitionDelete
    /// </summary>
    public class TransitionDelete : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.Label lblComfirm;
        protected System.Web.UI.WebControls.LinkButton btnYes;
        protected System.Web.UI.WebControls.LinkButton btnNo;
        protected TreeView tvwProject;
        /// <summary>
        /// Issue type that owns the transition, set by GetParameter. It stays 0 if the transition
        /// could not be loaded, and every TransitionList return URL is built from it.
        /// </summary>
        private int m_iIssueTypeId;
        private string ERRORMESSAGEPREFIX= "Error deleting transition ";
        private string ERRORPREFIX= "Error: ";
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.HtmlControls.HtmlImage imgIcon;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Runs on every request, postbacks included: field values do not survive between
            // requests, and the Yes and No handlers, which run after Load, need m_iIssueTypeId
            // refilled. Inside Initialize, GetParameter must come before LoadTreeData, whose tree
            // parameter uses the ids it sets.
            this.Initialize();
        }

        #region Initial
        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize()
        {
            //clear error information
            this.ClearErrorInformation();         
            //get parameter
            this.GetParameter();
            //load tree
            this.LoadTreeData();
            //confirm info
            this.InitialMessage();
            
        }
        /// <summary>
        /// InitialMessage
        /// </summary>
        private void InitialMessage()
        {
            EnumFlag oFlag=EnumFlag.Init;
            DbProvider objDbProvider=null;
            string strTransitionName="";
            try
            {
                objDbProvider=new DbProvider();
                // The transition is loaded again here only to read its name, which is HTML-encoded
                // because the label renders its text as HTML.
                WorkflowTransition objTransiton=new WorkflowTransition(this.GetTransitionId(),objDbProvider);                
                strTransitionName=objTransiton.GetTransitionName();
                this.lblComfirm.Text="Delete the transition \""+HttpUtility.HtmlEncode(strTransitionName)+ "\"?";
            }
            catch(ITAException ie)
            {
                // An ITA error turns the page into an error notice: the message replaces the
                // question, Yes is hidden and No becomes Return.
                this.lblComfirm.Text=ERRORPREFIX+ie.Message;
                this.lblComfirm.CssClass="fontred14B";
                this.btnYes.Visible=false;
                this.btnNo.Text="Return";
                this.lblPageTitle.Text="Sorry";
                this.imgIcon.Src="../../images/errorIcon.gif";
                oFlag=EnumFlag.ITAException;
                // When the transition, its issue type or the owning project or template no longer
                // exists, the redirect below goes to Admin.aspx instead of the transition list.
                if(ie.GetExceptionEnum()==EnumITAException.enumTransitionNotExist
                    || ie.GetExceptionEnum()==EnumITAException.enumIssueTypeNotExist
                    || ie.GetExceptionEnum()==EnumITAException.enumProjectNotExist
                    || ie.GetExceptionEnum()==EnumITAException.enumProjectOrTemplateNotExist
                    || ie.GetExceptionEnum()==EnumITAException.enumProjectTemplateNotExist)
                {
                    oFlag=EnumFlag.NotExistException;
                }
            }
            catch(Exception ex)
            {
                this.lblComfirm.Text=ERRORPREFIX+ex.Message;
                oFlag=EnumFlag.SystemException;
            }
            finally
            {
                if(objDbProvider!=null)
                    objDbProvider.CloseConnection();
                if(oFlag==EnumFlag.SystemException)
                {
                    // A system error goes to the error page with a link back to the transition
                    // list for the issue type found by GetParameter.
                    UrlHelper.RedirectErrorPage(this.lblComfirm.Text,"ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId="+m_iIssueTypeId);
                }
                else if(oFlag==EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(this.lblComfirm.Text,"Admin.aspx");
                }
            }
        }
        
        /// <summary>
        /// LoadData
        /// </summary>
        private void LoadTreeData()
        {
            try
            {
               // The tree position comes from the issue type and from the project or template id
               // and template flag that GetParameter set; when these were not set, they keep their
               // defaults of 0 and true.
               this.tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions,m_iProjectOrTemplateId,m_isTemplate,m_iIssueTypeId));             
            }
            catch(ITAException ie)
            {
                this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ie.Message);
            }
            catch(Exception ex)
            {
                this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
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

        #region EntHandler
        /// <summary>
        /// DeleteTransition
        /// </summary>
        private void DeleteTransition()
        {
            EnumFlag oFlag=EnumFlag.Init;
            string strTransitionName="";
            DbProvider objDbProvider=null;
            try
            {
                objDbProvider = new DbProvider();
                WorkflowTransition objTransiton=new WorkflowTransition(this.GetTransitionId(),objDbProvider);                
                // The name is read before Delete so the error message can still name the
                // transition if the delete fails; it stays empty if the load itself fails.
                strTransitionName=objTransiton.GetTransitionName();
                objTransiton.Delete();              
                oFlag=EnumFlag.Success;
            }
            catch(ITAException ie)
            {
                // Unlike the load steps, a failed delete does not check for missing records: every
                // ITA error stays on this page as a notice with a Return button.
                this.lblComfirm.Text=ERRORMESSAGEPREFIX+"\""+HttpUtility.HtmlEncode(strTransitionName)+ "\": "+ie.Message;               
                this.lblComfirm.CssClass="fontred14B";  
                this.btnYes.Visible=false;
                this.btnNo.Text="Return";
                this.lblPageTitle.Text="Sorry";
                this.imgIcon.Src="../../images/errorIcon.gif";                
                oFlag=EnumFlag.ITAException;
            }
            catch(Exception ex)
            {
                this.lblComfirm.Text=ERRORPREFIX+ex.Message;
                oFlag=EnumFlag.SystemException;
            }
            finally
            {
                if(objDbProvider!=null)
                    objDbProvider.CloseConnection();
                if(oFlag==EnumFlag.Success)
                {
                    // After a successful delete, the user goes back to the transition list of the
                    // same issue type.
                    UrlHelper.Redirect("ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId="+m_iIssueTypeId);
                }
                else if(oFlag==EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(this.lblComfirm.Text,"ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId="+m_iIssueTypeId);                    
                }
            }
        }
        /// <summary>
        /// GetTransitionId
        /// </summary>
        /// <returns></returns>
        private int GetTransitionId()
        {
            int iResult=0;
            // A missing, empty or non-numeric TransitionId yields 0 because the conversion error
            // is caught and ignored; the WorkflowTransition lookups then receive 0.
            if(UrlHelper.GetParameter("TransitionId")!=null && UrlHelper.GetParameter("TransitionId")!="")
            {
                try
                {
                    iResult=Convert.ToInt32(UrlHelper.GetParameter("TransitionId"));
                }
                catch(Exception)
                {
                }
            }
            return iResult;
        }
        /// <summary>
        /// ClearErrorInformation
        /// </summary>
        private void ClearErrorInformation()
        {
            this.lblErrMessage .Text="";
        }
        /// <summary>
        /// GetParameter
        /// </summary>
        /// <returns></returns>
        private void GetParameter()
        {
           
            EnumFlag oFlag=EnumFlag.Init;
            DbProvider objDbProvider=null;
            try
            {
                objDbProvider=new DbProvider();
                //transition
                WorkflowTransition objTransition=new WorkflowTransition(GetTransitionId(),objDbProvider);
                // m_iIssueTypeId is set first, so if the issue type lookup then fails, the error
                // redirect below still points to that issue type's transition list.
                m_iIssueTypeId=objTransition.GetIssueTypeId();
                //issueType
                IssueType objIssueType=new IssueType(m_iIssueTypeId,objDbProvider);
                m_iProjectOrTemplateId=objIssueType.GetProjectOrTemplateId();
                m_isTemplate=objIssueType.GetIsProjectTemplate();
            }
            catch(ITAException ie)
            {
                this.lblComfirm.Text=ERRORPREFIX+ie.Message;
                this.lblComfirm.CssClass="fontred14B";
                this.btnYes.Visible=false;
                this.btnNo.Text="Return";
                this.lblPageTitle.Text="Sorry";
                this.imgIcon.Src="../../images/errorIcon.gif";
                oFlag=EnumFlag.ITAException;
                if(ie.GetExceptionEnum()==EnumITAException.enumTransitionNotExist
                    || ie.GetExceptionEnum()==EnumITAException.enumIssueTypeNotExist
                    || ie.GetExceptionEnum()==EnumITAException.enumProjectNotExist
                    || ie.GetExceptionEnum()==EnumITAException.enumProjectOrTemplateNotExist
                    || ie.GetExceptionEnum()==EnumITAException.enumProjectTemplateNotExist)
                {
                    oFlag=EnumFlag.NotExistException;
                }
            }
            catch(Exception ex)
            {
                // A non-ITA error also hides Yes before the redirect to the error page. The return
                // link is built from whatever m_iIssueTypeId holds, which is 0 if the transition
                // itself did not load.
                this.lblComfirm.Text=ERRORPREFIX+ex.Message;
                this.btnYes.Visible=false;
                this.btnNo.Text="Return";
                oFlag=EnumFlag.SystemException;
            }
            finally
            {
                if(objDbProvider!=null)
                    objDbProvider.CloseConnection();
                if(oFlag==EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(this.lblComfirm.Text,"ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId="+m_iIssueTypeId);
                }
                else if(oFlag==EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(this.lblComfirm.Text,"Admin.aspx");
                }
            }
        }

        private int m_iProjectOrTemplateId;
        /// <summary>
        /// Defaults to true until GetParameter reads the flag from the issue type.
        /// </summary>
        private bool m_isTemplate=true;
        private void btnYes_Click(object sender, System.EventArgs e)
        {
            // The delete uses the ids that Page_Load refilled on this postback.
            this.DeleteTransition();
        }
        private void btnNo_Click(object sender, System.EventArgs e)
        {
            // No returns to the transition list, using the issue type id set during this request's
            // Page_Load.
            UrlHelper.Redirect("ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId="+m_iIssueTypeId);
        }

        #endregion
    }
}
