/*
 * Appends one condition to the query named by the QueryId query value. On first load it fills the
 * and/or, open-parenthesis, field, operator, value and close-parenthesis lists from QueryHelper
 * and reads the configured date format. The operator and value lists depend on the selected field,
 * so InitOperator and InitValue run after the field list is filled and again whenever the field
 * selection changes. Save passes the selected texts and the hidden value to
 * QueryConditions.AddQueryCondition, and the outcome decides whether to return to the configure
 * page, show the error here, or go to the error page.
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
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
    public class QueryConditionAdd : HomeBasePage
    {
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.DropDownList ddlAndOr;
        protected System.Web.UI.WebControls.DropDownList ddlLeft;
        protected System.Web.UI.WebControls.DropDownList ddlField;
        protected System.Web.UI.WebControls.DropDownList ddlOperator;
        protected System.Web.UI.WebControls.DropDownList ddlValue;
        protected System.Web.UI.WebControls.LinkButton btnSave;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        private string ERRORADDMESSAGEPEFIX= "Error adding query condition: ";
        private string ERRORPREFIX= "Error: ";
        protected System.Web.UI.WebControls.DropDownList ddlRight;
        protected System.Web.UI.HtmlControls.HtmlInputHidden txtValue;
        protected System.Web.UI.HtmlControls.HtmlImage imgCalendar;
        protected System.Web.UI.HtmlControls.HtmlInputText txtDateFormat;
        private int GetQueryId()
        {
            // int.Parse throws when QueryId is not a whole number, so every caller, including the
            // return-URL builders, needs a valid QueryId in the URL.
            return int.Parse(UrlHelper.GetParameter("QueryId"));
        }
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Cleared on every request, postbacks included, so only the current request's error
            // shows; the title is also set each time.
            lblErrMessage.Text="";
            lblPageTitle.Text=HttpUtility.HtmlEncode("Add Condition");

            if(!this.Page.IsPostBack)
            {
                this.InitHelpLink();
                this.MyInit();
            }   
        }

        #region Initial
        /// <summary>
        /// Get isGloabl
        /// </summary>
        /// <returns></returns>
        private bool GetIsGlobal()
        {
            // A query is global when no non-empty ProjectId was passed; the result tells
            // GetAllowedValues which set of values to offer.
            if(Request.QueryString["ProjectId"]!=null && Request.QueryString["ProjectId"]!="")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Myinitalize
        /// </summary>
        private void MyInit()
        {
           
            DbProvider objDbProvider=null;
            try
            {
                objDbProvider = new DbProvider();
                QueryHelper objQueryHelper=new QueryHelper(objDbProvider);
                GeneralConfiguration objGeneralConfiguration=new GeneralConfiguration(objDbProvider);
                // The configured date format is written into the txtDateFormat input so it reaches
                // the rendered page.
                this.txtDateFormat.Value = objGeneralConfiguration.GetDateFormat();
                ddlAndOr.Items.Clear();
                foreach(string name in objQueryHelper.GetAndOr())
                {
                    ddlAndOr.Items.Add(name);
                }
                ddlLeft.Items.Clear();
                foreach(string name in objQueryHelper.GetOpenParenthesis())
                {
                    ddlLeft.Items.Add(name);
                }
                //fill fields for dropdownlist
                ddlField.Items.Clear();
                // Each item shows the field name and carries the field id as its value;
                // InitOperator and InitValue parse that value back to an int.
                foreach(Field objField in objQueryHelper.GetFieldsWhichCanAddCondtion())
                {
                    ddlField.Items.Add(new ListItem(objField.GetFieldName(),objField.GetFieldId().ToString()));
                }
                //InitOperator
                InitOperator(objDbProvider);
                //Init Value
                InitValue(objDbProvider);
                //Init right
                foreach(string name in objQueryHelper.GetCloseParenthesis())
                {
                    ddlRight.Items.Add(name);
                }
            }
            catch(ITAException ie)
            {
                // Both catches show the message on the page; nothing redirects during
                // initialisation, so any lists filled before the failure stay as they are.
                lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ie.Message);
            }
            catch(Exception ex)
            {
                lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
            }
            finally
            {
                if(objDbProvider!=null)
                    objDbProvider.CloseConnection();
            }
        }
       
        private void InitOperator(DbProvider objDbProvider)
        {
            // Cleared first so that a field change does not mix the operators of two fields.
            ddlOperator.Items.Clear();
            QueryHelper objQueryHelper=new QueryHelper(objDbProvider);
            // Before any selection is posted, SelectedValue is the first field's id, which is why
            // MyInit fills ddlField before calling this. With an empty field list it is an empty
            // string, int.Parse throws, and the caller's generic catch shows the message.
            int iFieldId=int.Parse(ddlField.SelectedValue);
            foreach(string name in objQueryHelper.GetOperator(iFieldId))
            {
                ddlOperator.Items.Add(name);
            }
        }
        private void InitValue(DbProvider objDbProvider)
        {
            ddlValue.Items.Clear();
            QueryHelper objQueryHelper=new QueryHelper(objDbProvider);
            int iFieldId=int.Parse(ddlField.SelectedValue);
            Field field=new Field(iFieldId,objDbProvider);
            // The calendar image is shown only for date and date-time fields and is hidden for
            // every other data type.
            if(field.GetFieldDataType()==EnumFieldDataType.enumDate || field.GetFieldDataType()==EnumFieldDataType.enumDateTime)
            {
                imgCalendar.Visible=true;
            }
            else
            {
                imgCalendar.Visible=false;
            }
            foreach(string name in objQueryHelper.GetAllowedValues(iFieldId,this.GetIsGlobal()))
            {
                ddlValue.Items.Add(name);
            }
            // The hidden value is reset whenever the value list is rebuilt, so a value chosen for
            // the previous field is not saved with the new one.
            txtValue.Value=string.Empty;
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
            this.ddlField.SelectedIndexChanged += new System.EventHandler(this.ddlField_SelectedIndexChanged);
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        #region EventHandler
        /// <summary>
        /// Raised when the field selection posts back; it opens its own DbProvider because the one
        /// MyInit used was closed at the end of the first load.
        /// </summary>
        private void ddlField_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            
            DbProvider objDbProvider=null;
            try
            {
                objDbProvider = new DbProvider();
                this.InitOperator(objDbProvider);
                this.InitValue(objDbProvider);;
            }
            catch(ITAException ie)
            {
                lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ie.Message);
            }
            catch(Exception ex)
            {
                lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
            }
            finally
            {
                if(objDbProvider!=null)
                    objDbProvider.CloseConnection();
            }
        }
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            DbProvider objDbProvider=null;
            EnumFlag oFlag=EnumFlag.Init;
            try
            {
                objDbProvider = new DbProvider();
                Field field=new Field(int.Parse(ddlField.SelectedItem.Value),objDbProvider);
               
                QueryConditions queryConditions=new QueryConditions(GetQueryId(),objDbProvider);
                // An empty hidden value is passed to AddQueryCondition as null; any other text
                // goes through as it stands.
                string strValue=txtValue.Value==string.Empty?null:txtValue.Value;
                // Items are passed by their display text, except the field, whose id is taken from
                // the item value.
                queryConditions.AddQueryCondition(this.ddlAndOr.SelectedItem.Text,this.ddlLeft.SelectedItem.Text,int.Parse(ddlField.SelectedItem.Value),
                  ddlOperator.SelectedItem.Text,strValue,this.ddlRight.SelectedItem.Text);
                oFlag=EnumFlag.Success;
            }
            catch(ITAException ie)
            {
                this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORADDMESSAGEPEFIX+ie.Message);
                oFlag=EnumFlag.ITAException;
                // A missing query gets its own flag, so the finally block sends the user to the
                // query list rather than to the configure page of a query that no longer exists.
                if(ie.GetExceptionEnum()==EnumITAException.enumQueryNotExist)
                {
                    oFlag=EnumFlag.NotExistException;
                }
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
                // Success returns to the configure page; other ITA errors match none of these
                // branches and leave the user on this page with the message.
                if(oFlag==EnumFlag.Success)
                {
                    //update sucess
                    UrlHelper.Redirect(GetReturnUrl());	
                }
                else if(oFlag==EnumFlag.SystemException)
                {
                    //system error
                    UrlHelper.RedirectHomeErrorPage(this.lblErrMessage.Text,GetReturnUrl());	
                }
                else if(oFlag==EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectHomeErrorPage(this.lblErrMessage.Text,GetNotExistReturnUrl());	
                }
     
            }
        }
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            UrlHelper.Redirect(GetReturnUrl());
        }
        #endregion
        private string GetReturnUrl()
        {
            if(Request.QueryString["ProjectId"]!=null && Request.QueryString["ProjectId"]!="")
            {
                // Both forms carry QueryId, IsPublic and any IsFromIssueList flag; ProjectId is
                // added only when the page was given one.
                return "Queries/QueryConfigure.aspx?QueryId="+GetQueryId()+"&IsPublic="+UrlHelper.GetParameter("IsPublic") +"&ProjectId="+UrlHelper.GetParameter("ProjectId")+GetUrlParameter_IsFromIssueList();
            }
            else
            {
                return "Queries/QueryConfigure.aspx?QueryId="+GetQueryId()+"&IsPublic="+UrlHelper.GetParameter("IsPublic")+GetUrlParameter_IsFromIssueList();
            }
        }
        private string GetUrlParameter_IsFromIssueList()
        {
            // The flag is forwarded only when it is present and non-empty; otherwise an empty
            // string leaves the URL unchanged.
            if(Request.QueryString["IsFromIssueList"]!=null && Request.QueryString["IsFromIssueList"]!="")
            {
                return "&IsFromIssueList="+UrlHelper.GetParameter("IsFromIssueList");
            }
            return string.Empty;
        }
        private string GetNotExistReturnUrl()
        {
            // Used when the query is gone, so the return target is the query list and carries no
            // QueryId.
            if(Request.QueryString["ProjectId"]!=null && Request.QueryString["ProjectId"]!="")
            {
                return "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic")+"&ProjectId="+UrlHelper.GetParameter("ProjectId");
            }
            else
            {
                return "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic");
            }
        }

    }
}
