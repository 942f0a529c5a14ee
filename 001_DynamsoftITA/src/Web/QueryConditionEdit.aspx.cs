/*
 * Handles a page that edits one condition of a query: the AND/OR joiner, the opening bracket, the
 * field, the operator, the value and the closing bracket. On the first load MyInit fills each list
 * from QueryHelper and selects the condition's stored values. Later postbacks keep those lists
 * from page state. Changing the field rebuilds the operator and value lists for that field.
 * btnSave_Click writes all six parts with SetQueryConditionInfo and goes back to the query's
 * configure page. The value travels in the hidden txtValue field, and the calendar image is shown
 * only for date fields. Return URLs keep QueryId, IsPublic, ProjectId and IsFromIssueList.
 */
using System;
using System.ComponentModel;
using System.Data;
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
	/// <summary>
	/// Summary description for QueryConditionEdit.
	/// </summary>
	public class QueryConditionEdit : HomeBasePage
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.DropDownList ddlAndOr;
		protected System.Web.UI.WebControls.DropDownList ddlLeft;
		protected System.Web.UI.WebControls.DropDownList ddlField;
		protected System.Web.UI.WebControls.DropDownList ddlOperator;
		protected System.Web.UI.WebControls.DropDownList ddlValue;
		protected System.Web.UI.WebControls.DropDownList ddlRight;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputHidden txtValue;
		protected System.Web.UI.HtmlControls.HtmlTable objITADatePicker;
		protected System.Web.UI.HtmlControls.HtmlImage imgCalendar;
		protected System.Web.UI.HtmlControls.HtmlInputText txtDateFormat;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// This clears any error text kept from an earlier request.
			lblErrMessage.Text = "";
			if(!this.Page.IsPostBack)
			{
				InitHelpLink();
				// Lists are filled only on the first load. Filling them again on a postback would
				// undo the user's choices before btnSave_Click reads them.
				MyInit();
			}
		}
		
		private bool GetIsGlobal()
		{
			// A missing or empty ProjectId means a global query, and InitValue passes this flag to
			// GetAllowedValues.
			if(Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "")
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		
		private void MyInit()
		{
			DbProvider objDbProvider = null;
			EnumFlag flag = EnumFlag.Init;
			try
			{
				objDbProvider = new DbProvider();
				
				GeneralConfiguration objGeneralConfiguration = new GeneralConfiguration(objDbProvider);
				// The configured date format is put on the page next to the value picker.
				txtDateFormat.Value = objGeneralConfiguration.GetDateFormat();
										
				int iQueryConditionId = int.Parse(UrlHelper.GetParameter("QueryConditionId"));
				int iQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
				Query objQuery = new Query(iQueryId,objDbProvider);
				QueryCondition objQueryCondition = new QueryCondition(iQueryConditionId,objDbProvider);
				// The whole title is encoded, including the query name and its quotes.
				lblPageTitle.Text = HttpUtility.HtmlEncode("Edit Condition of Query \""+objQuery.GetName()+"\"");
					
				QueryHelper objQueryHelper = new QueryHelper(objDbProvider);
				
				this.ddlAndOr.Items.Clear();
				foreach(string strAndOr in objQueryHelper.GetAndOr())
				{
					this.ddlAndOr.Items.Add(strAndOr);
				}
				// If the stored text is not among the choices, nothing is selected and the list
				// shows its first item. The same holds for the bracket lists and the operator
				// list.
				if(this.ddlAndOr.Items.FindByText(objQueryCondition.GetAndOr()) != null)
				{
					this.ddlAndOr.Items.FindByText(objQueryCondition.GetAndOr()).Selected = true;
				}

				this.ddlLeft.Items.Clear();
				foreach(string strOppParenthesis in objQueryHelper.GetOpenParenthesis())
				{
					this.ddlLeft.Items.Add(strOppParenthesis);
				}
				if(this.ddlLeft.Items.FindByText(objQueryCondition.GetOpenParenthesis()) != null)
				{
					this.ddlLeft.Items.FindByText(objQueryCondition.GetOpenParenthesis()).Selected = true;
				}

				this.ddlField.Items.Clear();
				foreach(Field objField in objQueryHelper.GetFieldsWhichCanAddCondtion())
				{
					this.ddlField.Items.Add(new ListItem(objField.GetFieldName(),objField.GetFieldId().ToString()));
				}
				// The field is matched by its id, the item's value, not by its display name.
				if(this.ddlField.Items.FindByValue(objQueryCondition.GetFieldId().ToString()) != null)
				{
					this.ddlField.Items.FindByValue(objQueryCondition.GetFieldId().ToString()).Selected = true;
				}


				// InitOperator and InitValue read ddlField.SelectedValue, so they must run after
				// the stored field has been selected above. Otherwise they would build lists for
				// the first field.
				this.InitOperator(objDbProvider);
				
				if(this.ddlOperator.Items.FindByText(objQueryCondition.GetOperator()) != null)
				{
					this.ddlOperator.Items.FindByText(objQueryCondition.GetOperator()).Selected = true;
				}

				this.InitValue(objDbProvider);
				// A stored value that is not an allowed value is added to the list so it can still
				// be shown as selected. For example, a typed value "abc" becomes a new last item.
				if(this.ddlValue.Items.FindByText(objQueryCondition.GetValue()) != null)
				{
					this.ddlValue.Items.FindByText(objQueryCondition.GetValue()).Selected = true;
				}
				else
				{ 
					ListItem objLi = new ListItem(objQueryCondition.GetValue());
					this.ddlValue.Items.Add(objLi);
					this.ddlValue.Items.FindByText(objQueryCondition.GetValue()).Selected = true;
				}
				// InitValue empties txtValue, so the stored value has to be written after that
				// call.
				this.txtValue.Value = objQueryCondition.GetValue();
				
				this.ddlRight.Items.Clear();
				foreach(string strCloseParenthesis in objQueryHelper.GetCloseParenthesis())
				{
					this.ddlRight.Items.Add(strCloseParenthesis);
				}
				if(this.ddlRight.Items.FindByText(objQueryCondition.GetCloseParenthesis()) != null)
				{
					this.ddlRight.Items.FindByText(objQueryCondition.GetCloseParenthesis()).Selected = true;
				}
				
				flag = EnumFlag.Success;
			}
			catch(ITAException ite)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
				flag = EnumFlag.ITAException;
				if(ite.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
				{
					flag = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex) 
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				// While loading, any ITAException or system error leads to the home error page,
				// which then returns to the configure page. A missing query returns to the query
				// list instead, since the query can no longer be configured.
				if(flag == EnumFlag.ITAException || flag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,GetReturnUrl());
				}
				else if(flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,GetNotExistReturnUrl());
				}
			}
		}
		/// <summary>
		/// Operators depend on the selected field id. With an empty field list, SelectedValue is
		/// empty and int.Parse throws, and the caller's catch reports it.
		/// </summary>
		private void InitOperator(DbProvider objDbProvider)
		{
			this.ddlOperator.Items.Clear();
			QueryHelper objQueryHelper = new QueryHelper(objDbProvider);
			int iFieldId = int.Parse(this.ddlField.SelectedValue);
			foreach(string strOperator in objQueryHelper.GetOperator(iFieldId))
			{
				this.ddlOperator.Items.Add(strOperator);
			}
		}
		/// <summary>
		/// Besides refilling the allowed values, this shows the calendar image only for date and
		/// date-time fields. It also empties txtValue so a value picked for the previous field is
		/// not saved.
		/// </summary>
		private void InitValue(DbProvider objDbProvider)
		{
			this.ddlValue.Items.Clear();
			QueryHelper objQueryHelper = new QueryHelper(objDbProvider);
			int iFieldId = int.Parse(this.ddlField.SelectedValue);
			
			Field objField = new Field(iFieldId, objDbProvider);
			if (objField.GetFieldDataType() == EnumFieldDataType.enumDate || objField.GetFieldDataType() == EnumFieldDataType.enumDateTime)
				imgCalendar.Visible = true;
			else
				imgCalendar.Visible = false;

			foreach(string strValue in objQueryHelper.GetAllowedValues(iFieldId,GetIsGlobal()))
			{
				this.ddlValue.Items.Add(strValue);
			}
			this.txtValue.Value=string.Empty;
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
			this.ddlField.SelectedIndexChanged += new System.EventHandler(this.ddlField_SelectedIndexChanged);
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		/// <summary>
		/// A new field choice makes the current operator and value lists invalid, so both are
		/// rebuilt with a fresh connection. Errors here only show a message.
		/// </summary>
		private void ddlField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				InitOperator(objDbProvider);
				InitValue(objDbProvider);
			}
			catch(ITAException ite)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
			}
			catch(Exception ex) 
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			finally
			{
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			DbProvider objDbProvider = null;
			EnumFlag flag = EnumFlag.Init;
			try
			{
				objDbProvider = new DbProvider();
				Field objField = new Field(int.Parse(this.ddlField.SelectedItem.Value),objDbProvider);

				int iQueryConditionId = int.Parse(UrlHelper.GetParameter("QueryConditionId"));
				QueryCondition objQueryCondition = new QueryCondition(iQueryConditionId,objDbProvider);
				string value;

				// An empty hidden value is saved as null rather than as an empty string.
				if (txtValue.Value == string.Empty)
					value = null;
				else
					value = txtValue.Value; 
					
					
				// The joiner, brackets and operator are saved as display text, but the field is
				// saved by its numeric id.
				objQueryCondition.SetQueryConditionInfo(this.ddlAndOr.SelectedItem.Text,this.ddlLeft.SelectedItem.Text,int.Parse(this.ddlField.SelectedItem.Value),this.ddlOperator.SelectedItem.Text,value,this.ddlRight.SelectedItem.Text);
				flag = EnumFlag.Success;
			}
			catch(ITAException ite)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERROREDITMESSAGEPEFIX + ite.Message);
				flag = EnumFlag.ITAException;
				// Here "not exist" refers to the condition itself, not the query.
				if(ite.GetExceptionEnum() == EnumITAException.enumQueryConditionNotExist)
				{
					flag = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex) 
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				// Success returns to the configure page. An ITAException other than not-exist
				// keeps the user on the form with the message.
				if(flag == EnumFlag.Success)
				{
					UrlHelper.Redirect(GetReturnUrl());
				}
				else if(flag == EnumFlag.SystemException || flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,GetReturnUrl());
				}
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect(GetReturnUrl());
		}
		/// <summary>
		/// Get the return url according to the state(query from project or global query).
		/// </summary>
		/// <returns></returns>
		private string GetReturnUrl()
		{
			// For example, QueryId=5, IsPublic=True, ProjectId=3 and IsFromIssueList=1 give
			// "Queries/QueryConfigure.aspx?QueryId=5&IsPublic=True&ProjectId=3&IsFromIssueList=1".
			if(Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "")
			{
				return "Queries/QueryConfigure.aspx?QueryId="+UrlHelper.GetParameter("QueryId")+"&IsPublic="+UrlHelper.GetParameter("IsPublic")+"&ProjectId="+UrlHelper.GetParameter("ProjectId")+GetUrlParameter_IsFromIssueList();
			}
			else
			{	// for global 
				return "Queries/QueryConfigure.aspx?QueryId="+UrlHelper.GetParameter("QueryId")+"&IsPublic="+UrlHelper.GetParameter("IsPublic")+GetUrlParameter_IsFromIssueList();
			}
		}

		/// <summary>
		/// Get the URL parameter "IsFromIssueList";
		/// </summary>
		/// <returns></returns>
		private string GetUrlParameter_IsFromIssueList()
		{
			// The parameter is carried on only when present and not empty. Otherwise an empty
			// string leaves the URL unchanged.
			if( Request.QueryString["IsFromIssueList"] != null && Request.QueryString["IsFromIssueList"] != "" )
			{
				return "&IsFromIssueList="+UrlHelper.GetParameter("IsFromIssueList");
			}
			return string.Empty;
		}

		private string GetNotExistReturnUrl()
		{
			// Used when the query is gone, so it leads to the query list rather than to the
			// configure page.
			if(Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "")
			{
				return "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic")+"&ProjectId="+UrlHelper.GetParameter("ProjectId");
			}
			else
			{	// for global 
				return "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic");
			}
		}
		/// <summary>
		/// This prefix is used only for an ITAException raised while saving.
		/// </summary>
		private string ERROREDITMESSAGEPEFIX = "Error editing query condition: ";
		private string ERRORPREFIX = "Error: ";

	}
}
