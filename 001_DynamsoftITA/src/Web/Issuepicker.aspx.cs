/*
 * Lets a logged-in user pick an issue from a paged grid, filtered by a project, a saved query and
 * an optional text search on one field. Page_Load fills the project, search-field and query lists
 * only on the first request when a user is logged in and the URL has a non-empty ProjectId, then
 * rebuilds the grid on every such request. InitGrid needs those lists filled, because it reads the
 * selected query and search field from them. It also records the page, search text and search
 * field in an IssueGridParameter, and reads them back when that object's stored return URL equals
 * the current URL. Each helper opens its own DbProvider and closes it in its finally block.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;


using Dynamsoft.ITA.Web;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for Issuepicker.
	/// </summary>
	public class Issuepicker : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;

		/// <summary>
		/// These text boxes hold the grid's page index and sort expression between postbacks.
		/// InitGrid treats an empty page index as page 1.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;

		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;

		protected Dynamsoft.ITA.Framework.ITAGrid grdIssue;
		protected System.Web.UI.WebControls.DropDownList ddlQueries;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnSearch;
		protected System.Web.UI.WebControls.Label lblQueries;
		protected System.Web.UI.HtmlControls.HtmlAnchor LinkHelp;

		protected System.Web.UI.WebControls.Label lblSearchFor;
		protected System.Web.UI.WebControls.Label lblIn;
		protected System.Web.UI.WebControls.DropDownList ddlSearchScope;
		protected System.Web.UI.HtmlControls.HtmlInputText txtSearchContent;
		protected System.Web.UI.WebControls.DropDownList ddlProject;
		protected System.Web.UI.WebControls.Label lblProject;

		/// <summary>
		/// Only InitddlSearchScope uses this prefix; the other methods write the literal "Error: ".
		/// </summary>
		private string ERRORPREFIX = "Error: ";

		protected void Page_Load(object sender, System.EventArgs e)
		{
			this.lblPageTitle.Text = "Select Issue";
			string HelpUrl = UICommon.GetHelpLink(false);
			this.LinkHelp.HRef = HelpUrl;


			// Both a logged-in user and a ProjectId URL parameter are required. Without either, no
			// list is filled and the grid is never built.
			if (AccountController.GetCurrentUser() != null && UrlHelper.GetParameter("ProjectId") != "")
			{
				if (!this.IsPostBack)
				{
					// Init ddlprojects.
					this.InitddlProject();

					// Init ddlSearch.
					this.InitddlSearchScope();

					// Init queries.
					this.InitddlQueries();
				}
				// Init Grid.
				this.InitGrid();
			}
			else
			{
				// Related Issue cannot use this.
				// Init ddlProject.
				this.ddlProject.Visible = false;
				// Every filter control is hidden, so the page shows only its title, help link and
				// an empty grid.
				this.ddlQueries.Visible = false;
				this.lblProject.Visible = false;
				this.lblQueries.Visible = false;
				this.lblSearchFor.Visible = false;
				this.lblIn.Visible = false;
				this.txtSearchContent.Visible = false;
				this.ddlSearchScope.Visible = false;
				this.lblErrMessage.Text = "";
			}
		}

		/// <summary>
		/// Fills ddlProject with the projects the current user may edit, each shown by name with
		/// its id as the value. It then tries to preselect the project given by the ProjectId URL
		/// parameter.
		/// </summary>
		protected void InitddlProject()
		{
			DbProvider DbProvider = null;
			try
			{
				DbProvider = new DbProvider();
				User LoginUser = new User(AccountController.GetCurrentUser().GetUserId(), DbProvider);

				// Only the project which user has the right to edit can be accessed by issuelist.
				ProjectArray ProjectArray = new ProjectArray();
				Projects CurProjects = new Projects(DbProvider);
				ProjectArray = CurProjects.GetMyAllCanEditProjects(AccountController.GetCurrentUser().GetUserId());

				if (!IsPostBack)
				{
					// get data from Query table
					this.ddlProject.Items.Clear();
					if (ProjectArray != null && ProjectArray.Count != 0)
					{
						foreach(Project MyProject in ProjectArray)
						{
							ddlProject.Items.Add(new ListItem(MyProject.GetName(),MyProject.GetId().ToString()));
						}
						// A ProjectId that is not a number throws here and reaches the outer
						// handlers. The list stays filled, and the dropdown shows its first item.
						int tProjId = Convert.ToInt32(UrlHelper.GetParameter("ProjectId"));
						{
							// check whether the select projectid exist.
							if (tProjId > 0)
							{
								Project CheckProject;
								try
								{
									// If the Project cannot be loaded, or the id is not among the
									// editable projects, FindByValue returns null and the empty
									// catch swallows the failure. Example: with ProjectId=7 and
									// editable projects 3 and 5, project 3 stays selected as the
									// first item.
									CheckProject = new Project(tProjId, DbProvider);
									if (CheckProject != null)
									{
										ddlProject.Items.FindByValue(tProjId.ToString()).Selected = true;
									}
								}
								catch
								{

								}
							}
						}
					}
				}
			}
			catch (ITAException ex)
			{
				// No message is shown on failure here; the other init methods set lblErrMessage.
				string ErrorMessage = ex.Message;
			}
			catch (Exception ex)
			{
				string ErrorMessage = ex.Message;
			}
				
			finally
			{
				if (DbProvider != null)
				{
					DbProvider.CloseConnection();
				}
			}
		}

		/// <summary>
		/// Refills ddlQueries with the saved queries of the selected project. Page_Load calls it
		/// after InitddlProject, and a project change calls it again.
		/// </summary>
		private void InitddlQueries()
		{
			DbProvider DbProvider = null;

			try
			{
				// An empty project list gives an empty SelectedValue, and Convert.ToInt32 rejects
				// it with a FormatException, which is shown as an error.
				int ddlProjId = Convert.ToInt32(this.ddlProject.SelectedValue);

				//in case the element in the list is negative projid
				if (ddlProjId > 0)
				{
					// The list is cleared only inside this branch, so a non-positive project id
					// leaves the previous queries in place.
					DbProvider = new DbProvider();

					// get data from Query table
					this.ddlQueries.Items.Clear();
					QueryPopulate QueryPopulate = new QueryPopulate(AccountController.GetCurrentUser(),DbProvider);
					ArrayList NameIdArray = QueryPopulate.GetQueriesNameAndId(ddlProjId);
					foreach(string[] MyNameId in NameIdArray)
					{
						// Each entry is a string pair with the query id at index 0 and its name at
						// index 1.
						this.ddlQueries.Items.Add(new ListItem(MyNameId[1],MyNameId[0]));
					}
				}
			}
			catch (ITAException ex)
			{
				this.lblErrMessage.Text = "Error: " + ex.Message;
			}
			catch (Exception ex)
			{
				this.lblErrMessage.Text = "Error: " + ex.Message;
			}
			finally
			{
				if (DbProvider != null)
				{
					DbProvider.CloseConnection();
				}
			}
		}

		/// <summary>
		/// Builds the grid for the selected query and the current page, adding one search condition
		/// when search text is present.
		/// </summary>
		private void InitGrid()
		{
			DbProvider DbProvider = null;
			try
			{
				DbProvider = new DbProvider();

				User LoginUser = AccountController.GetCurrentUser();

				//assert it is there
				if (this.ddlQueries.Items.Count > 0)
				{
					int QueryId = Int32.Parse(this.ddlQueries.SelectedValue);
					Query CurQuery = new Query(QueryId, DbProvider);

					int CurrentPageIndex;
					if (this.txtCurrentPageIndex.Text =="")
					{
						CurrentPageIndex =1;
					}
					else
					{
						// A non-numeric page index throws here and is reported through
						// lblErrMessage.
						CurrentPageIndex = Int32.Parse(this.txtCurrentPageIndex.Text);
					}

					//to get the issue guid from the issuelist
					IssueGridParameter IssueGridParameter = new IssueGridParameter();			
					// 2006-5-8
					// Add the way to go back to issue list.
					// 1. Click modify and then click back to issue list in issue view page
					// 2. Load the issue list.
					if (!IsPostBack && IssueGridParameter.IssueIdArray != null && IssueGridParameter.ReturnIssueListUrl == UrlHelper.GetFullUrl())
					{
						this.txtSearchContent.Value = IssueGridParameter.SearchContent;

						if (this.ddlSearchScope.Items.FindByValue(IssueGridParameter.SearchScope) != null)
						{
							// All items are deselected first, because a DropDownList throws when
							// more than one item is marked selected.
							for (int i=0; i<ddlSearchScope.Items.Count; i++)
							{
								this.ddlSearchScope.Items[i].Selected=false;
							}
							this.ddlSearchScope.Items.FindByValue(IssueGridParameter.SearchScope).Selected = true;
						}
							
						CurrentPageIndex = IssueGridParameter.IssueGridPageIndex;
						this.txtCurrentPageIndex.Text = CurrentPageIndex.ToString();
					}
					else
					{
						IssueGridParameter.Reset();
					}


					IssueListPopulate IssueListPopulate = null;
					// Whitespace-only text counts as no search. Otherwise a single "Contains"
					// condition on the chosen field is added to the query.
					if(this.txtSearchContent.Value.Trim()=="")
					{
						IssueListPopulate = new IssueListPopulate(LoginUser,QueryId,DbProvider);
					}
					else
					{
						QueryConditionArray MyQueryConditionArray = new QueryConditionArray();
						QueryCondition QueryCondition = new QueryCondition(0,0,"And","",Int32.Parse(this.ddlSearchScope.SelectedValue), "Contains", this.txtSearchContent.Value, "", QueryId, DbProvider);
						MyQueryConditionArray.Add(QueryCondition);
						IssueListPopulate = new IssueListPopulate(LoginUser,QueryId,MyQueryConditionArray,DbProvider);
					}
					// The query name is HTML-encoded because a Label writes its text unescaped.
					this.lblPageTitle.Text = HttpUtility.HtmlEncode(CurQuery.GetName());

					int RecordCount = 0;
					LongArray MyIssueIdArray = new LongArray();
					// The call returns the rows for one page and hands back, through the out
					// parameter, the ids of the issues listed.
					this.grdIssue.Source = IssueListPopulate.GetIssuePickerList(CurrentPageIndex, this.txtSortExpression.Text, ref RecordCount, out MyIssueIdArray);
					// Storing the page, the query and the trimmed search values here is what lets
					// a later request to the same URL restore them.
					IssueGridParameter.IssueIdArray = MyIssueIdArray;
					IssueGridParameter.QueryId = QueryId;
					IssueGridParameter.ReturnIssueListUrl = UrlHelper.GetFullUrl();
					IssueGridParameter.IssueGridPageIndex = CurrentPageIndex;
					IssueGridParameter.SearchContent = this.txtSearchContent.Value.Trim();
					IssueGridParameter.SearchScope = this.ddlSearchScope.SelectedValue.Trim();
				}
			}
			catch (ITAException ex)
			{
				this.lblErrMessage.Text = "Error: " + ex.Message;
			}
			catch (Exception ex)
			{
				this.lblErrMessage.Text = "Error: " + ex.Message;
			}
			finally
			{
				if (DbProvider != null)
				{
					DbProvider.CloseConnection();
				}
			}
		}

		/// <summary>
		/// The field can be searched in issue picker.
		/// </summary>
		private void InitddlSearchScope()
		{
			// Offers exactly three searchable fields, title, priority and description, labelled
			// with the names read from their Field records and valued by field id. If any Field
			// load throws, the items added so far remain.
			DbProvider DbProvider = null;

			try
			{
				DbProvider = new DbProvider();

				this.ddlSearchScope.Items.Clear();
				int SearchFieldId = (int)EnumSystemAndCommonField.enumTitle;
				Field Field = new Field(SearchFieldId, DbProvider);
				this.ddlSearchScope.Items.Add(new ListItem(Field.GetFieldName(), SearchFieldId.ToString()));

				SearchFieldId = (int)EnumSystemAndCommonField.enumPriority;
				Field = new Field(SearchFieldId, DbProvider);
				this.ddlSearchScope.Items.Add(new ListItem(Field.GetFieldName(),SearchFieldId.ToString()));

				SearchFieldId = (int)EnumSystemAndCommonField.enumDescription;
				Field = new Field(SearchFieldId, DbProvider);
				this.ddlSearchScope.Items.Add(new ListItem(Field.GetFieldName(),SearchFieldId.ToString()));

				// Description is preselected, so a new search looks in issue descriptions unless
				// the user picks another field.
				if (this.ddlSearchScope.Items.FindByValue(((int)EnumSystemAndCommonField.enumDescription).ToString()) != null)
				{
					this.ddlSearchScope.Items.FindByValue(((int)EnumSystemAndCommonField.enumDescription).ToString()).Selected = true;
				}
			}
			catch (ITAException ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
			}
			catch (Exception ex)
			{
				this.lblErrMessage.Text =  HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
			}
			finally
			{
				if (DbProvider != null)
				{
					DbProvider.CloseConnection();
				}
			}
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so that the Load and control handlers
			// are wired before the page raises those events.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ddlProject.SelectedIndexChanged += new System.EventHandler(this.ddlProject_SelectedIndexChanged);
			this.btnSearch.ServerClick += new System.EventHandler(this.btnSearch_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnSearch_ServerClick(object sender, System.EventArgs e)
		{
			// Resets to page 1 for the new search. Page_Load has already built the grid once on
			// this postback with the old page, and this second call rebuilds it.
			this.txtCurrentPageIndex.Text = "1";
			this.InitGrid();
		}


		private void ddlProject_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Only the query list is refreshed here; the grid was already built in Page_Load,
			// which runs before this handler.
			this.InitddlQueries();
		}
	}
}
