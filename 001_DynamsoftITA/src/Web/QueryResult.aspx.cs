/*
 * Shows the results of one saved query in a paged, sortable grid, with a quick text search, a
 * print link, CSV export and an edit-query link. Page_Load sets up the navigation tree. For a
 * current user it fills the search-scope list and checks edit permission on the first request,
 * then rebuilds the grid on every request; without a user it hides the toolbar. InitGrid restores
 * the saved search text, scope and page when the user returns to the same URL, and afterwards
 * stores the current issue ids, page and search in IssueGridParameter. The Go button restarts at
 * page 1, and export writes a CSV of the same query and search. Each method that uses the database
 * opens its own DbProvider and closes it in finally.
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
///		QueryResult 的摘要说明。
/// </summary>
public class QueryResult : HomeBasePage
{
	#region Defines
	string ERRORPREFIX = "Error: ";
	/// <summary>
	/// Protected so the derived page markup can read it; Page_Load sets it to this control's ID.
	/// </summary>
	protected string strControlId = "";
	#endregion

	#region WebControls
	protected System.Web.UI.WebControls.Label lblPageTitle;
	protected System.Web.UI.WebControls.Label lblErrMessage;
	protected Dynamsoft.ITA.Framework.ITAGrid grdIssue;
	protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
	protected System.Web.UI.WebControls.TextBox txtSortExpression;
	protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
	protected System.Web.UI.WebControls.TextBox checkBoxValue;
	protected System.Web.UI.WebControls.TextBox Key;
	protected System.Web.UI.HtmlControls.HtmlInputHidden txtScreenWidth;
	protected System.Web.UI.WebControls.LinkButton btnEditQuery;
	protected System.Web.UI.HtmlControls.HtmlAnchor btnPrint;
	protected System.Web.UI.WebControls.DropDownList ddlSearchScope;
	protected System.Web.UI.WebControls.LinkButton btnGo;
	protected System.Web.UI.HtmlControls.HtmlInputText txtSearchContent;
	protected System.Web.UI.WebControls.Label lblSearchFor;
	protected System.Web.UI.WebControls.Label lblIn;
	protected System.Web.UI.WebControls.LinkButton btnExport;
	#endregion

		
		/// <summary>
		/// Returns the PageIndex URL parameter, or 1 when it is empty; a non-numeric value makes
		/// int.Parse throw.
		/// </summary>
		private int GetPageIndex()
		{
			if (UrlHelper.GetParameter("PageIndex")!="")
			{
				return int.Parse(UrlHelper.GetParameter("PageIndex"));
			}
			return 1;
		}
	#region Page_Load
	private void Page_Load(object sender, System.EventArgs e)
	{
		InitHelpLink();

		//Put user code to initialize the page here
		InitHomeTree();
		strControlId = this.ID;
		

		// Every toolbar feature and the grid depend on a current user being returned here.
		if(AccountController.GetCurrentUser()!=null)
		{
			if(!this.Page.IsPostBack)
			{
				// These run only on the first request, because the list and the button keep their
				// state across postbacks. The list must be filled before InitGrid, which selects a
				// saved scope in it and parses its SelectedValue.
				InitddlSearchScope();
				InitCheckPermission();
			}
			InitGrid();

			// Rebuilt after InitGrid so the link carries any page index that InitGrid restored;
			// this also sets the link when InitGrid failed before reaching its own assignment.
			btnPrint.HRef = UrlHelper.GetApplicationPath()+"/Queries/IssueListPrint.aspx?QueryId="
							+UrlHelper.GetParameter("QueryId")
							+"&SearchScope="+ddlSearchScope.SelectedValue
							+"&SearchContent="+HttpUtility.UrlEncode(txtSearchContent.Value.Trim())
							+"&PageIndex="+txtCurrentPageIndex.Text+"&Sort="+txtSortExpression.Text;		

		}
		else
		{
			// Hides the edit, print, export and search controls when there is no current user.
			btnEditQuery.Visible = false;
			btnPrint.Visible = false;
			btnExport.Visible = false;

			btnGo.Visible = false;
			lblSearchFor.Visible = false;
			lblIn.Visible = false;
			txtSearchContent.Visible = false;
			ddlSearchScope.Visible = false;
		}
	}
	#endregion

	#region InitHomeTree
	private void InitHomeTree()
	{
		try
		{
			// Without a QueryId the tree is left uninitialised; a non-numeric id is caught below
			// and shown as an error.
			if(Request.QueryString["QueryId"]!=null)
			{
				int iQueryId = int.Parse(Request.QueryString["QueryId"]);
				if(Request.QueryString["ProjectId"] !=null
					&& Request.QueryString["ProjectId"] !="")
				{
					int iProjectId = int.Parse(Request.QueryString["ProjectId"]);
					// Chooses the tree node from four cases. With a project, IsPublic=True selects
					// the project team query node and anything else selects the project personal
					// query node. Without a project, the global nodes are used with project id 0.
					if (String.Compare(UrlHelper.GetParameter("IsPublic"), "True", true)== 0)
					{
						HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Queries_TeamQueries_TeamQuery, 
							iProjectId, iQueryId, 0));
					}
					else
					{
						HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Queries_MyQueries_MyQuery, 
							iProjectId, iQueryId, 0));
					}

				}
				else
				{
					if(String.Compare(UrlHelper.GetParameter("IsPublic"), "True", true)== 0)
					{
						HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_GlobalQueries_TeamQueries_TeamQuery, 
							0, iQueryId, 0));
					}
					else
					{
						HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_GlobalQueries_MyQueries_MyQuery, 
							0, iQueryId, 0));
					}
				}
			}
		}
		catch(Exception ee)
		{
			this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ee.Message);
		}
	}
	#endregion

	#region InitCheckPermission
	private void InitCheckPermission()
	{
		DbProvider dbProvider = null;
		try
		{
			dbProvider = new DbProvider(); 
			User currentUser = AccountController.GetCurrentUser();

			// Only public (team) queries are checked, so for a private query the edit button stays
			// visible.
			if(String.Compare(UrlHelper.GetParameter("IsPublic"), "True", true)== 0)
			{
				
				if(Request.QueryString["ProjectId"] !=null
					&& Request.QueryString["ProjectId"] !="")
				{
					Project project = new Project(int.Parse(UrlHelper.GetParameter("ProjectId")), dbProvider);
					
					try
					{
						// Denial is signalled by an ITAException; the inner catch turns it into a
						// hidden edit button, with no error message.
						ProjectPermissions projectPermissions = new ProjectPermissions(project.GetId(), dbProvider);
						projectPermissions.CheckProjectPermission(currentUser.GetUserId(), EnumProjectPermissionType.enumManageTeamQueries, true);
					}
					catch(ITAException)
					{
						this.btnEditQuery.Visible = false;
					}
				}
				else
				{
					try
					{
						GlobalPermissions globalPermissions = new GlobalPermissions(dbProvider);
						globalPermissions.CheckGlobalPermission(currentUser.GetUserId(), EnumGlobalPermissionType.enumTeamQueriesManagement);
					}
					catch(ITAException)
					{
						this.btnEditQuery.Visible = false;
					}
				}
			}
		}
		catch(ITAException ex)
		{
			this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
		}
		catch(Exception ee)
		{
			this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ee.Message);
		}
		finally
		{
			if(dbProvider!=null)
			{
				dbProvider.CloseConnection();
			}
		}
	}
	#endregion

	#region InitddlSearchScope
	private void InitddlSearchScope()
	{
		DbProvider dbProvider = null;
		try
		{
			dbProvider = new DbProvider(); 
			QueryHelper queryHelper = new QueryHelper(dbProvider);

			// Cleared first so that calling this again does not add duplicate items.
			this.ddlSearchScope.Items.Clear();
			FieldArray fields = queryHelper.GetFieldsWhichCanAddCondtion();
			foreach(Field field in fields)
			{
				// Date and DateTime fields are left out, so the text search is never offered on
				// them.
				if (field.GetFieldDataType() != EnumFieldDataType.enumDate && 
					field.GetFieldDataType() != EnumFieldDataType.enumDateTime)
				{
					// Each item's value is the field id as text, which InitGrid and btnExport
					// parse back with int.Parse.
					ddlSearchScope.Items.Add(new ListItem(field.GetFieldName(), field.GetFieldId().ToString()));
				}
			}

			// Preselects the Title field when it is in the list; otherwise the dropdown's default
			// selection applies.
			if(ddlSearchScope.Items.FindByValue(((int)EnumSystemAndCommonField.enumTitle).ToString()) != null)
			{
				ddlSearchScope.Items.FindByValue(((int)EnumSystemAndCommonField.enumTitle).ToString()).Selected = true;
			}
		}
		catch(ITAException ex)
		{
			this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
		}
		catch(Exception ee)
		{
			this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ee.Message);
		}
		finally
		{
			if(dbProvider!=null)
			{
				dbProvider.CloseConnection();
			}
		}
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
			int iQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
			Query query = new Query(iQueryId, dbProvider);

			int pageIndex;
			// An empty page index means page 1.
			if(this.txtCurrentPageIndex.Text=="")
			{
				pageIndex = 1;
			}
			else
			{
				pageIndex = int.Parse(this.txtCurrentPageIndex.Text);
			}
			#region Session
			IssueGridParameter issueGridParameter = new IssueGridParameter();
			// State is restored only on the first request, when saved issue ids exist and the
			// saved return URL matches the current URL. Example: a user on page 3 of query 12
			// opens an issue and returns to the same URL, so the search text, scope and page 3
			// come back. Every other case calls Reset.
			if(!this.Page.IsPostBack
				&& (issueGridParameter.IssueIdArray != null) && (issueGridParameter.ReturnIssueListUrl == UrlHelper.GetFullUrl()))
			{
				this.txtSearchContent.Value = issueGridParameter.SearchContent;
				if(this.ddlSearchScope.Items.FindByValue(issueGridParameter.SearchScope)!=null)
				{
					// Every item is deselected first because a DropDownList cannot render with
					// more than one item selected.
					for(int i=0;i<ddlSearchScope.Items.Count;i++)
					{
						ddlSearchScope.Items[i].Selected = false;
					}
					this.ddlSearchScope.Items.FindByValue(issueGridParameter.SearchScope).Selected = true;
				}
				
				// Written back to the text box so later postbacks and the print link use the
				// restored page.
				pageIndex = issueGridParameter.IssueGridPageIndex;
				txtCurrentPageIndex.Text = pageIndex.ToString();
			}
			else
			{
				issueGridParameter.Reset();
			}
			#endregion
			
			IssueListPopulate issueListPopulate = null;

			// A blank search lists the whole query; otherwise one "Contains" condition is added on
			// the selected field.
			if(this.txtSearchContent.Value.Trim()=="")
			{
				issueListPopulate = new IssueListPopulate(currentUser, iQueryId, dbProvider);
			}
			else
			{
				QueryConditionArray searchConditionArray = new QueryConditionArray();
				QueryCondition queryCondition = new QueryCondition(0, 0, "And", "", 
								int.Parse(this.ddlSearchScope.SelectedValue), "Contains",this.txtSearchContent.Value, "", iQueryId, dbProvider);
				searchConditionArray.Add(queryCondition);
				issueListPopulate = new IssueListPopulate(currentUser, iQueryId, searchConditionArray, dbProvider);
			}

			


			// HTML-encoded because the query name is user text.
			lblPageTitle.Text = HttpUtility.HtmlEncode(query.GetName());
			int iItemCount = 0;
			LongArray IssueIdArray = new LongArray();
			grdIssue.Source = issueListPopulate.GetIssueList(pageIndex, txtSortExpression.Text,
				ref iItemCount, out IssueIdArray);

			#region 存session
			// Saves what the restore check above needs; ReturnIssueListUrl is the value compared
			// with the current URL on a later visit.
			issueGridParameter.IssueIdArray = IssueIdArray;
			issueGridParameter.QueryId = iQueryId;
			issueGridParameter.ReturnIssueListUrl = UrlHelper.GetFullUrl();
			issueGridParameter.IssueGridPageIndex = pageIndex;
			issueGridParameter.SearchContent = this.txtSearchContent.Value.Trim();
			issueGridParameter.SearchScope = this.ddlSearchScope.SelectedValue.Trim();
			
			#endregion

			// Set here so the print link reflects the restored search, scope and page.
			btnPrint.HRef = UrlHelper.GetApplicationPath()+"/Queries/IssueListPrint.aspx?QueryId="
				+UrlHelper.GetParameter("QueryId")
				+"&SearchScope="+ddlSearchScope.SelectedValue
				+"&SearchContent="+HttpUtility.UrlEncode(txtSearchContent.Value.Trim())
				+"&PageIndex="+txtCurrentPageIndex.Text+"&Sort="+txtSortExpression.Text;		
		}
		catch(ITAException ex)
		{
			lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
		}
		catch(Exception ee)
		{
			lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ee.Message);
		}
		finally
		{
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
		base.OnInit(e);
	}
		
	/// <summary>
	/// 设计器支持所需的方法 - 不要使用代码编辑器修改
	/// 此方法的内容。
	/// </summary>
	private void InitializeComponent()
	{    
		this.btnEditQuery.Click += new System.EventHandler(this.btnEditQuery_Click);
		this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
		this.Load += new System.EventHandler(this.Page_Load);
		this.btnExport.Click += new System.EventHandler(this.btnExport_Click);

	}
	#endregion

	#region btnGo_Click
	private void btnGo_Click(object sender, System.EventArgs e)
	{
			// Page_Load has already built the grid during this postback; setting page 1 and
			// calling InitGrid again rebuilds it for the new search.
			txtCurrentPageIndex.Text = "1";
			InitGrid();
	}
	#endregion

	#region btnEditQuery_Click
	private void btnEditQuery_Click(object sender, System.EventArgs e)
	{
		// A non-empty ProjectId sends the project id to the configure page; both branches add
		// IsFromIssueList=True.
		if(UrlHelper.GetParameter("ProjectId") !="")
		{
			//来自团队查询编辑
			
			UrlHelper.Redirect("Queries/QueryConfigure.aspx?QueryId="+UrlHelper.GetParameter("QueryId")
				+"&IsPublic="+UrlHelper.GetParameter("IsPublic")
				+"&ProjectId="+UrlHelper.GetParameter("ProjectId")
				+"&IsFromIssueList=True");

		}
		else
		{
			//来自我的查询编辑

			UrlHelper.Redirect("Queries/QueryConfigure.aspx?QueryId="+UrlHelper.GetParameter("QueryId")
				+"&IsPublic="+UrlHelper.GetParameter("IsPublic")
				+"&IsFromIssueList=True");
		}
	}
	#endregion

	private void btnExport_Click(object sender, System.EventArgs e)
	{
		DbProvider dbProvider = null;
		IssueListPopulate issueListPopulate = null;
		try
		{
			dbProvider = new DbProvider(); 
			User currentUser = AccountController.GetCurrentUser();
			int iQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
			Query query = new Query(iQueryId, dbProvider);

			if(this.txtSearchContent.Value.Trim()=="")
			{
				issueListPopulate = new IssueListPopulate(currentUser, iQueryId, dbProvider);
			}
			else
			{
				QueryConditionArray searchConditionArray = new QueryConditionArray();
				QueryCondition queryCondition = new QueryCondition(0, 0, "And", "", 
					int.Parse(this.ddlSearchScope.SelectedValue), "Contains",this.txtSearchContent.Value, "", iQueryId, dbProvider);
				searchConditionArray.Add(queryCondition);
				issueListPopulate = new IssueListPopulate(currentUser, iQueryId, searchConditionArray, dbProvider);
			}

			// Discards any buffered page output so the response holds only the CSV.
			Response.Clear();
			// Export receives the current sort expression but no page index.
			string cvsContent = issueListPopulate.Export(txtSortExpression.Text);
			string attachment = string.Format("attachment;filename={0}", "ITA_Export.csv");
			Response.ClearHeaders();
			Response.AppendHeader("Content-disposition", attachment);
			// The CSV text is written with the GB2312 encoding.
			Response.ContentEncoding = System.Text.Encoding.GetEncoding("GB2312");
			Response.ContentType = "csv";
			Response.Write(cvsContent);
			// Response.End stops the page by raising ThreadAbortException. Rethrowing it keeps the
			// catch blocks below from treating it as an error; the finally block still closes the
			// connection.
			Response.End();
			
		}
		catch(System.Threading.ThreadAbortException)
		{
			// Response.End's abort ends the page here; Mono does not always raise it again at the end of a catch.
			throw;
		}
		catch(ITAException ex)
		{
			lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
		}
		catch(Exception ee)
		{
			// Failures before Response.End leave the page rendering as usual, with the message
			// shown in lblErrMessage.
			lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ee.Message);
		}
		finally
		{
			if(dbProvider!=null)
			{
				dbProvider.CloseConnection();
			}
		}
	}
}
}
