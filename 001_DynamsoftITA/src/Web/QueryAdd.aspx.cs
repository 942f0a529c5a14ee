/*
 * Page for creating a query by name. Save adds the query to the project given by the ProjectId
 * query value, or as a global query when ProjectId is absent or empty, with the IsPublic query
 * value deciding its visibility, and then sends the user on to configure the new query. The save
 * uses one DbProvider, which is closed in the finally block before any redirect. ITA errors keep
 * the user on the page with the message shown, other errors go to the home error page, and Cancel
 * returns to the query list for the same project and visibility.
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
    /// QueryAdd
    /// </summary>
    public class QueryAdd : HomeBasePage
    {
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.LinkButton btnSave;
        protected System.Web.UI.HtmlControls.HtmlInputText txtQueryName;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        private string ERRORMESSAGEPREFIX_Query= "Error adding query: ";
        private string ERRORPREFIX= "Error: ";

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Cleared on every request so a message from an earlier postback does not linger.
            lblErrMessage.Text="";
            if(!this.Page.IsPostBack)
            {
                this.InitHelpLink();
                this.MyInit();
            }   
        }
        #region Inital
        /// <summary>
        /// MyInit
        /// </summary>
        private void MyInit()
        {
           lblPageTitle.Text=HttpUtility.HtmlEncode("Add Query");
        }
        private bool GetIsPublic()
        {
            // The comparison ignores case, so "true" or "TRUE" gives true; a missing value or
            // anything else gives false.
            if(string.Compare(UrlHelper.GetParameter("IsPublic"),"true",true)==0)
            {
                return true;
            }
            else
            {
                return false;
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
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        #region EventHandler
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            DbProvider objDbProvider=null;
            // Records how the try block ended, so the finally block can choose between redirecting
            // to configuration, going to the error page, or staying on this page.
            EnumFlag oFlag=EnumFlag.Init;
            int iQueryId=0;
            try
            {
                objDbProvider = new DbProvider();
                Queries queries=new Queries(AccountController.GetCurrentUser().GetUserId(),objDbProvider);
                if(Request.QueryString["ProjectId"]!=null && Request.QueryString["ProjectId"]!="")
                {
                    // int.Parse runs inside the try, so a ProjectId that is not a whole number
                    // ends in the generic catch and then on the error page.
                    iQueryId=queries.AddQuery(int.Parse(UrlHelper.GetParameter("ProjectId")),this.txtQueryName.Value,GetIsPublic());
                }
                else
                {
                    iQueryId=queries.AddGlobalQuery(this.txtQueryName.Value,GetIsPublic());
                }
                oFlag=EnumFlag.Success;
            }
            catch(ITAException ie)
            {
                this.lblErrMessage.Text=ERRORMESSAGEPREFIX_Query+ie.Message;
                oFlag=EnumFlag.ITAException;
            }
            catch(Exception ex)
            {
                this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);	
                oFlag=EnumFlag.SystemException;					
            }
            finally
            {
                if(objDbProvider!=null)
                    objDbProvider.CloseConnection();
                // Only success and system errors redirect; an ITAException leaves oFlag at
                // ITAException, so the page renders again with lblErrMessage filled.
                if(oFlag==EnumFlag.Success)
                {
                    string strRedirectUrl="";
                    if(Request.QueryString["ProjectId"]!=null && Request.QueryString["ProjectId"]!="")
                    {
                        // The new id returned by AddQuery or AddGlobalQuery opens the configure
                        // page, with ProjectId and IsPublic passed on so the page keeps the same
                        // scope.
                        strRedirectUrl="Queries/QueryConfigure.aspx?QueryId="+iQueryId+"&ProjectId="+UrlHelper.GetParameter("ProjectId")+"&IsPublic="+UrlHelper.GetParameter("IsPublic");

                    }
                    else
                    {
                        strRedirectUrl="Queries/QueryConfigure.aspx?QueryId="+iQueryId+"&IsPublic="+UrlHelper.GetParameter("IsPublic");

                    }
                    //update sucess
                    this.RefreshTreeAndRedirect(strRedirectUrl);	
                }
                else if(oFlag==EnumFlag.SystemException)
                {
                    //system error
                    UrlHelper.RedirectHomeErrorPage(this.lblErrMessage.Text,GetReturnUrl());	
                }
     
            }
        }
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            UrlHelper.Redirect(GetReturnUrl());
        }
        #endregion
        /// <summary>
        /// Get ReturnUrl
        /// </summary>
        /// <returns></returns>
        private string GetReturnUrl()
        {
            // Uses the same ProjectId test as the save branch, so Cancel and the error page return
            // to the list the user came from.
            if(Request.QueryString["ProjectId"]!=null && Request.QueryString["ProjectId"]!="")
            {
                return "Queries/QueryList.aspx?ProjectId="+UrlHelper.GetParameter("ProjectId")+"&IsPublic="+UrlHelper.GetParameter("IsPublic");
            }
            else
            {
                return "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic");
            }
        }
    }
}
