/*
 * Shows one saved query's issues as a printable grid, using the query id, optional search scope
 * and text, page index and sort passed in the URL by the print link on the query result page. On
 * the first request, Page_Load copies the page index and sort from the URL into hidden text boxes.
 * InitGrid then runs on every request: it loads the query, filters it by at most one "Contains"
 * condition, and binds one page of issues to the grid. Any failure is shown in lblErrMessage, and
 * the database connection is closed in finally.
 */
#region Imports
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;
#endregion

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	///		IssueListPrint 的摘要说明。
	/// </summary>
	public class IssueListPrint : HomeBasePage
	{
		#region Defines
		/// <summary>
		/// Prepended to every exception message shown in lblErrMessage.
		/// </summary>
		string ERRORPREFIX = "Error: ";
		#endregion

		#region WebControls
		protected System.Web.UI.WebControls.Label lblTitle;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected Dynamsoft.ITA.Framework.ITAGrid grdIssue;
		protected System.Web.UI.WebControls.TextBox changeColumnSeatInfo;
		protected System.Web.UI.WebControls.TextBox RadioValue;
		protected System.Web.UI.WebControls.LinkButton btnCallBackEvent;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		#endregion
		
		#region Page_Load
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if(!this.Page.IsPostBack)
			{
				// Read from the URL only on the first request; on postbacks the text boxes keep
				// their posted values instead.
				txtCurrentPageIndex.Text = UrlHelper.GetParameter("PageIndex");
				txtSortExpression.Text = UrlHelper.GetParameter("Sort");
			}
			InitGrid();
		}
		#endregion
		
		
		#region InitGrid
		private void InitGrid()
		{
			DbProvider dbProvider = null;

			try
			{
				dbProvider = new DbProvider(); 
				User currentUser = AccountController.GetCurrentUser();
				
				// A missing or non-numeric QueryId makes int.Parse throw, which the general catch
				// below reports.
				int iQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
				Query query = new Query(iQueryId, dbProvider);
				IssueListPopulate  issueListPopulate = null;
				// Both parameters must be non-empty to filter. For example, SearchScope=5 with an
				// empty SearchContent lists the whole query unfiltered.
				if(UrlHelper.GetParameter("SearchScope") =="" || UrlHelper.GetParameter("SearchContent") =="")
				{
					issueListPopulate = new IssueListPopulate(currentUser, iQueryId, true, dbProvider);
				}
				else
				{
					int iSearchScope = int.Parse(UrlHelper.GetParameter("SearchScope"));
					string sSearchContent = UrlHelper.GetParameter("SearchContent");
					QueryConditionArray searchConditionArray = new QueryConditionArray();
					// Builds a single condition that joins with "And" and matches when the field
					// whose id is iSearchScope contains sSearchContent.
					QueryCondition queryCondition = new QueryCondition(0, 0, "And", "", 
						iSearchScope, "Contains",sSearchContent, "", iQueryId, dbProvider);
					searchConditionArray.Add(queryCondition);
					issueListPopulate = new IssueListPopulate(currentUser, iQueryId, searchConditionArray, true, dbProvider);
				}
				
			
				// HTML-encoded because the query name is user text written into a label.
				lblTitle.Text = HttpUtility.HtmlEncode(query.GetName());
				int pageIndex;
				// An empty page index means the first page; any other text must parse as an
				// integer.
				if(this.txtCurrentPageIndex.Text=="")
				{
					pageIndex = 1;
				}
				else
				{
					pageIndex = int.Parse(this.txtCurrentPageIndex.Text);
				}

				int iItemCount = 0;
					LongArray IssueIdArray = new LongArray();
					// Returns the grid source for one page sorted by the hidden sort expression,
					// and fills the item count and the issue ids through ref and out.
					grdIssue.Source = issueListPopulate.GetIssueList(pageIndex, txtSortExpression.Text,
					ref iItemCount, out IssueIdArray);

				

			}
			
			catch(ITAException ex)
			{
				// Both catch blocks handle errors in the same way, encoding the message before it
				// is displayed.
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(Exception ee)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ee.Message);
			}
			finally
			{
				// dbProvider stays null if its constructor threw, so there is no connection to
				// close.
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
			}
		}
		
		#endregion

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load handler is attached before
			// the page raises Load.
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnCallBackEvent.Click += new System.EventHandler(this.btnCallBackEvent_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region btnCallBackEvent_Click
		private void btnCallBackEvent_Click(object sender, System.EventArgs e)
		{
		}
		#endregion
	}
}
