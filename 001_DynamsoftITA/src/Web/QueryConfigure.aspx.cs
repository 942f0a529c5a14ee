/*
 * Code-behind for a page that edits a saved query on two client-side tabs: one for its filter
 * conditions and sort order, one for its display columns and page size. On the first request
 * Page_Load picks the starting tab from the query string, builds the navigation tree and fills
 * both tabs from the database, and every request refreshes the title. Each button handler opens
 * its own DbProvider, changes the Query, and closes the connection in a finally block. Handlers
 * that save also rebuild both tabs in that finally block. An ITAException is shown in
 * lblErrMessage and the user stays on the page. Any other exception redirects to the home error
 * page with a return URL built from the same query-string parameters.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for QueryConfigure.
	/// </summary>
	public class QueryConfigure : HomeBasePage
	{
		#region Web Form Designer generated code
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.LinkButton btnAddCondition;
        protected System.Web.UI.WebControls.DropDownList ddlAscOrDesc;
        protected System.Web.UI.WebControls.LinkButton btnSetOrder;
        protected System.Web.UI.HtmlControls.HtmlTable ITA_MultiTabs_Table;
        protected System.Web.UI.HtmlControls.HtmlTableCell td_tab_1;
        protected System.Web.UI.HtmlControls.HtmlTableCell td_tab_2;
        protected System.Web.UI.WebControls.DropDownList ddlFieldsForAddColumn;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_tab_2;
        protected UCITAGrid grdDisplayColumns;
        protected System.Web.UI.WebControls.LinkButton btnReturn;
        protected System.Web.UI.WebControls.LinkButton btnEditQueryName;
        protected System.Web.UI.WebControls.LinkButton btnAddFieldToColumn;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_tab_1;
        protected System.Web.UI.WebControls.TextBox txtPageSize;
        protected System.Web.UI.WebControls.LinkButton btnSave;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        protected System.Web.UI.WebControls.DropDownList ddlFieldsForSort;
        protected System.Web.UI.HtmlControls.HtmlInputHidden txtIsShowQueryConditionTab;
        protected UCITAGrid grdQueryConditions;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divQueryCondtion;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_Query_Example1;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.HtmlControls.HtmlGenericControl Div1;

        /// <summary>
        /// Put in front of exception messages before they are HTML-encoded into lblErrMessage, in
        /// all but the user-facing "Error editing query" messages.
        /// </summary>
        private string ERRORPREFIX = "Error: ";
    
		/// <summary>
		/// Comma-joined field ids of the query's current display columns in their stored order, for
		/// example "3,7,12". InitDisplayColumnsTab writes it and EditQueryDisplayColumn reads it
		/// back on a postback. Reading it before it has been written throws, because the ViewState
		/// entry is then null.
		/// </summary>
		protected string DisplayColumnFields
		{
			get { return ViewState["DisplayColumnField"].ToString(); }
			set { ViewState["DisplayColumnField"] = value; }
		}
		
		/// <summary>
		/// Clearing the error label first keeps a message from an earlier postback from showing
		/// again. The tabs are filled only on the first request because later requests rely on view
		/// state and on each handler's own refresh.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
            lblErrMessage.Text = "";
				
			if (!Page.IsPostBack)
			{
                InitHelpLink();

                IssueGridParameter igp = new IssueGridParameter();
                igp.Reset();

                // The condition tab is the default: it opens when the parameter is absent or
                // equals "True" in any letter case. Any other value opens the display-columns tab.
                // The hidden field keeps that choice so btnEditQueryName can pass it on.
                if (Request.QueryString["IsShowQueryConditionTab"] == null
                    || (Request.QueryString["IsShowQueryConditionTab"] != null
                    && string.Compare(Request.QueryString["IsShowQueryConditionTab"], "True", true) == 0)
                    )
                {
                    txtIsShowQueryConditionTab.Value = "True";
                    SetCurrentTab(true);
                }
                else
                {
                    txtIsShowQueryConditionTab.Value = "False";
                    SetCurrentTab(false);
                }

                InitTree();
                InitQueryConditionsTab();
				InitDisplayColumnsTab();
			}

            // Runs on every request, before any click handler, so the title shows the name as it
            // was at the start of this request.
            InitQueryName();
		}

        /// <summary>
        /// Chooses one of four tree nodes from two inputs: a non-empty ProjectId (project queries
        /// or global queries) and IsPublic equal to "True" in any case (team queries or my
        /// queries). For example, ProjectId=4 with IsPublic=true gives
        /// Home_Project_Queries_TeamQueries for project 4.
        /// </summary>
        private void InitTree()
        {
            if (Request.QueryString["ProjectId"] != null
                && Request.QueryString["ProjectId"] != ""
                )
            {
                if (string.Compare(UrlHelper.GetParameter("IsPublic"), "True", true) == 0)
                {
                    HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Queries_TeamQueries,
                        int.Parse(UrlHelper.GetParameter("ProjectId")), 0, 0));
                }
                else
                {
                    HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Queries_MyQueries,
                        int.Parse(UrlHelper.GetParameter("ProjectId")), 0, 0));
                }
            }
            else
            {
                if (string.Compare(UrlHelper.GetParameter("IsPublic"), "True", true) == 0)
                {
                    HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_GlobalQueries_TeamQueries, 0, 0, 0));
                }
                else
                {
                    HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_GlobalQueries_MyQueries, 0, 0, 0));
                }
            }
        }

        /// <summary>
        /// Sets the encoded title to Edit Query "name" and hides the rename button for watch-type
        /// queries.
        /// </summary>
        private void InitQueryName()
        {
            DbProvider dp = null;
            EnumFlag enumReturnFlag = EnumFlag.Init;
            try
            {
                dp = new DbProvider();

                lblPageTitle.Text = "Edit Query";

                Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), dp);
                lblPageTitle.Text = HttpUtility.HtmlEncode("Edit Query \"" + query.GetName() + "\"");

                if (query.GetQueryType() == EnumQueryType.enumMyWatch)
                {  
                    btnEditQueryName.Visible = false;
                }

                // A CheckQueryText failure goes into its own inner catch, so it only shows a
                // message. enumReturnFlag still reaches Success and no redirect follows.
                try
                {
                    query.CheckQueryText();
                }
                catch (ITAException e2)
                {
                    lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e2.Message);
                }

                enumReturnFlag = EnumFlag.Success;
            }
            catch (ITAException e1)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e1.Message);
                enumReturnFlag = EnumFlag.ITAException;
            }
            catch (Exception e0)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e0.Message);
                enumReturnFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (dp != null)
                {
                    dp.CloseConnection();
                }
                // Only non-ITA exceptions leave the page. Known business errors remain visible in
                // lblErrMessage.
                if (enumReturnFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, GetReturnUrl());
                }
            }
        }

		/// <summary>
		/// Fills the condition grid, the sortable-field and direction drop-downs, and a one-line
		/// summary of the conditions plus the current sort order.
		/// </summary>
		private void InitQueryConditionsTab()
		{
			DbProvider dp = null;
			EnumFlag enumReturnFlag = EnumFlag.Init;
			try
			{
				dp = new DbProvider();

				Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), dp);
				
				QueryConditionPopulate qcp = new QueryConditionPopulate(
					int.Parse(UrlHelper.GetParameter("QueryId")),dp);

				grdQueryConditions.Source = qcp.GetQueryConditions();

                if (Request.QueryString["ProjectId"] != null
                    && Request.QueryString["ProjectId"] != ""
                    )
                {
                    // Links generated by the grid carry the query, its visibility, the project
                    // when there is one, and the issue-list flag, so that later pages can return
                    // to the same context.
                    grdQueryConditions.NewUrlString = "QueryId=" + query.GetQueryId() +
                        "&IsPublic=" + UrlHelper.GetParameter("IsPublic") +
                        "&ProjectId=" + UrlHelper.GetParameter("ProjectId") +
                        GetUrlParameter_IsFromIssueList();
                }
                else
                {
                    grdQueryConditions.NewUrlString = "QueryId=" + query.GetQueryId() +
                        "&IsPublic=" + UrlHelper.GetParameter("IsPublic") + 
                        GetUrlParameter_IsFromIssueList();
                }

                //Fill query order infomation
				ddlFieldsForSort.Items.Clear();
				QueryHelper quh = new QueryHelper(dp);

				// Each sortable field becomes an item whose text is the field name and whose value
				// is the field id. btnSetOrder parses that value back with int.Parse.
				FieldArray fa = quh.GetFieldsWhichCanSetOrder();

				foreach(Field f in fa)
				{
					ddlFieldsForSort.Items.Add(new ListItem(f.GetFieldName(),f.GetFieldId().ToString()));
				}

                QueryOrder qo = query.GetQueryOrder();

                // Builds the sort text in parts. If the stored order field is in the list, its
                // item is preselected and its name appended, giving something like ", Order By
                // Priority Descending". If it is not in the list, no name is appended and only the
                // direction follows.
                string queryOrderStr = ", Order By ";
                if (ddlFieldsForSort.Items.FindByValue(qo.GetFieldId().ToString()) != null)
                {
                    ddlFieldsForSort.Items.FindByValue(qo.GetFieldId().ToString()).Selected = true;
                    queryOrderStr += ddlFieldsForSort.Items.FindByValue(qo.GetFieldId().ToString()).Text;
                }

                //Fill query order infomation
				ddlAscOrDesc.Items.Clear();
				// The values "0" and "1" are the only ones btnSetOrder tells apart: "0" maps to
				// ascending and anything else to descending.
				ddlAscOrDesc.Items.Add(new ListItem("Ascending","0"));
				ddlAscOrDesc.Items.Add(new ListItem("Descending","1"));

				// Both sides are cast to int, so the stored order type is compared by its numeric
				// value.
				if ((int)qo.GetOrderType() == (int)EnumOrderType.enumAscending)
				{
					ddlAscOrDesc.Items[0].Selected = true;

                    queryOrderStr += " Ascending";
				}
				else
				{
					ddlAscOrDesc.Items[1].Selected = true;
                    queryOrderStr += " Descending";
				}

                // Watch-type queries cannot gain conditions here, so the add link is hidden.
                if (query.GetQueryType() == EnumQueryType.enumMyWatch)
                {
                    btnAddCondition.Visible = false;
                }


                // The summary appears only when at least one condition string exists. Otherwise
                // the whole block is hidden, sort order included.
                if (qcp.GetCurrentConditionString() != "")
                {
                    divQueryCondtion.InnerText = "Query conditions:" + qcp.GetCurrentConditionString() + HttpUtility.HtmlEncode(queryOrderStr);
                }
                else
                {
                    divQueryCondtion.Visible = false;
                }
				

				enumReturnFlag = EnumFlag.Success;
			}
			catch (ITAException e1)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e1.Message);
				enumReturnFlag = EnumFlag.ITAException;
			}
			catch (Exception e0)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e0.Message);
				enumReturnFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dp != null)
				{
					dp.CloseConnection();
				}
				if (enumReturnFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, GetReturnUrl());
				}
			}
		}

		/// <summary>
		/// Fills the display-columns tab: the page size box, the column grid, the
		/// DisplayColumnFields snapshot that EditQueryDisplayColumn needs, and the list of fields
		/// that can still be added.
		/// </summary>
		private void InitDisplayColumnsTab()
		{

			DbProvider dp = null;
			EnumFlag enumReturnFlag = EnumFlag.Init;
			try
			{
				dp = new DbProvider();

				Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), dp);
				

				txtPageSize.Text = query.GetRecordsPerPage().ToString();

				//Fill Query Display Column
				QueryDisplayColumnPopulate qdcp =new QueryDisplayColumnPopulate(
					int.Parse(UrlHelper.GetParameter("QueryId")),dp);

				// The grid's current sort setting is passed in, so the column rows come back in
				// the order the grid is showing.
				grdDisplayColumns.Source = qdcp.GetQueryDisplayColumns(grdDisplayColumns.GetSortInfo());

                if (Request.QueryString["ProjectId"] != null
                    && Request.QueryString["ProjectId"] != ""
                    )
                {
                    grdDisplayColumns.NewUrlString = "IsPublic=" + UrlHelper.GetParameter("IsPublic") +
                        "&ProjectId=" + UrlHelper.GetParameter("ProjectId") + GetUrlParameter_IsFromIssueList();
                }
                else
                {
                    grdDisplayColumns.NewUrlString = "IsPublic=" + UrlHelper.GetParameter("IsPublic") +
                        GetUrlParameter_IsFromIssueList();
                }

				// The snapshot follows the same index order as the columns, and
				// EditQueryDisplayColumn pairs its entries by position with the grid's keys.
				QueryDisplayColumnArray qdca = query.GetQueryDisplayColumns().GetQueryDisplayColumns();
				
				string fields = "";
				
				for(int i = 0 ; i < qdca.Count ; i++)
				{
					if(i != 0)
					{
						fields += ",";
					}
					fields += qdca.Get(i).GetFieldId().ToString();
				}

				DisplayColumnFields = fields;

				//Fill AddGrid

				QueryHelper quh = new QueryHelper(dp);
				ddlFieldsForAddColumn.Items.Clear();
				
				// The candidate list is computed for this query id. The button is disabled and
				// greyed when the list is empty.
				FieldArray fa = quh.GetFieldsWhichCanDisplayInIssueGrid(query.GetQueryId());

				foreach(Field f in fa)
				{
					ddlFieldsForAddColumn.Items.Add(new ListItem(f.GetFieldName(),f.GetFieldId().ToString()));
				}

				if(ddlFieldsForAddColumn.Items.Count <= 0)
				{
					btnAddFieldToColumn.Enabled = false;
					btnAddFieldToColumn.Attributes.Add("Style","color:gray");
				}

				enumReturnFlag = EnumFlag.Success;
			}
			catch (ITAException e1)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e1.Message);
				enumReturnFlag = EnumFlag.ITAException;
			}
			catch (Exception e0)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e0.Message);
				enumReturnFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dp != null)
				{
					dp.CloseConnection();
				}
				if (enumReturnFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, GetReturnUrl());
				}
			}
		}


        /// <summary>
        /// Switches the active tab by CSS class and display style. Save and Cancel are shown only
        /// with the display-columns tab, because they apply only to that tab's edits.
        /// </summary>
        private void SetCurrentTab(bool isShowQueryConditionTab)
        {
            if (isShowQueryConditionTab)
            {
                td_tab_1.Attributes.Add("class", "MultiTabs_TdActive");
                td_tab_2.Attributes.Add("class", "MultiTabs_TdHidden");
                div_tab_1.Style.Add("display", "");
                div_tab_2.Style.Add("display", "none");
                btnCancel.Style.Add("display", "none");
                btnSave.Style.Add("display", "none");
            }
            else
            {
                td_tab_1.Attributes.Add("class", "MultiTabs_TdHidden");
                td_tab_2.Attributes.Add("class", "MultiTabs_TdActive");
                div_tab_1.Style.Add("display", "none");
                div_tab_2.Style.Add("display", "");
                btnCancel.Style.Add("display", "");
                btnSave.Style.Add("display", "");
            }
        }

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Event handlers are wired before the base OnInit runs, so Load and the click events
            // are hooked up ahead of the page lifecycle.
            base.OnInit(e);
        }
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.btnReturn.Click += new System.EventHandler(this.btnReturn_Click);
            this.btnEditQueryName.Click += new System.EventHandler(this.btnEditQueryName_Click);
            this.btnAddCondition.Click += new System.EventHandler(this.btnAddCondition_Click);
            this.btnSetOrder.Click += new System.EventHandler(this.btnSetOrder_Click);
            this.btnAddFieldToColumn.Click += new System.EventHandler(this.btnAddFieldToColumn_Click);
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

        /// <summary>
        /// Returns "&amp;IsFromIssueList=value" or an empty string. It is appended to outgoing
        /// links so the flag survives a round trip and GetReturnUrl can choose its target later.
        /// </summary>
        private string GetUrlParameter_IsFromIssueList()
        {
            if (Request.QueryString["IsFromIssueList"] != null
                && Request.QueryString["IsFromIssueList"] != ""
                )
            {
                return "&IsFromIssueList=" + UrlHelper.GetParameter("IsFromIssueList");
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the back URL. It goes to the query's results when IsFromIssueList is exactly
        /// "True" (a case-sensitive match), otherwise to the query list. For example, QueryId=9,
        /// IsPublic=False, ProjectId=4 and IsFromIssueList=True give
        /// "Queries/QueryResult.aspx?QueryId=9&amp;IsPublic=False&amp;ProjectId=4".
        /// </summary>
        private string GetReturnUrl()
        {
            string returnUrl = "";

            if (Request.QueryString["IsFromIssueList"] != null
                && Request.QueryString["IsFromIssueList"] == "True"
                )
            {
                if (Request.QueryString["ProjectId"] != null
                    && Request.QueryString["ProjectId"] != ""
                    )
                {
                    returnUrl = "Queries/QueryResult.aspx?QueryId=" + UrlHelper.GetParameter("QueryId")
                        + "&IsPublic=" + UrlHelper.GetParameter("IsPublic")
                        + "&ProjectId=" + UrlHelper.GetParameter("ProjectId");
                }
                else
                {
                    returnUrl = "Queries/QueryResult.aspx?QueryId=" + UrlHelper.GetParameter("QueryId")
                        + "&IsPublic=" + UrlHelper.GetParameter("IsPublic");
                }
            }
            else
            {
                if (Request.QueryString["ProjectId"] != null
                && Request.QueryString["ProjectId"] != ""
                )
                {
                    returnUrl ="Queries/QueryList.aspx?IsPublic=" + UrlHelper.GetParameter("IsPublic")
                        + "&ProjectId=" + UrlHelper.GetParameter("ProjectId");
                }
                else
                {
                    returnUrl = "Queries/QueryList.aspx?IsPublic=" + UrlHelper.GetParameter("IsPublic");
                }
            }

            return returnUrl;
        }

		/// <summary>
		/// Return and Cancel both leave without saving and go to the same URL.
		/// </summary>
		private void btnReturn_Click(object sender, System.EventArgs e)
		{
            UrlHelper.Redirect(GetReturnUrl());
		}

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            UrlHelper.Redirect(GetReturnUrl());
        }

		/// <summary>
		/// Passes the first-load tab choice held in the hidden field to the rename page, together
		/// with the rest of the context parameters.
		/// </summary>
		private void btnEditQueryName_Click(object sender, System.EventArgs e)
		{
			string isShowQueryConditionTab = "False";

			if(txtIsShowQueryConditionTab.Value == "True")
			{
				isShowQueryConditionTab = "True";
			}
			
            if (Request.QueryString["ProjectId"] != null
                && Request.QueryString["ProjectId"] != ""
                )
            {
                UrlHelper.Redirect("Queries/QueryEdit.aspx?QueryId=" + UrlHelper.GetParameter("QueryId")
                    + "&IsPublic=" + UrlHelper.GetParameter("IsPublic")
                    + "&ProjectId=" + UrlHelper.GetParameter("ProjectId")
                    + "&IsShowQueryConditionTab=" + isShowQueryConditionTab
                    + GetUrlParameter_IsFromIssueList());
            }
            else
            {
                UrlHelper.Redirect("Queries/QueryEdit.aspx?QueryId=" + UrlHelper.GetParameter("QueryId")
                    + "&IsPublic=" + UrlHelper.GetParameter("IsPublic")
                    + "&IsShowQueryConditionTab=" + isShowQueryConditionTab
                    + GetUrlParameter_IsFromIssueList());
            }
		}

		/// <summary>
		/// Condition editing happens on a separate page. Only the query context and the issue-list
		/// flag are passed along.
		/// </summary>
		private void btnAddCondition_Click(object sender, System.EventArgs e)
		{
            if (Request.QueryString["ProjectId"] != null
                && Request.QueryString["ProjectId"] != ""
                )
            {
                UrlHelper.Redirect("Queries/QueryConditionAdd.aspx?QueryId=" + UrlHelper.GetParameter("QueryId") + "&IsPublic="
                    + UrlHelper.GetParameter("IsPublic") + "&ProjectId=" + UrlHelper.GetParameter("ProjectId")
                    + GetUrlParameter_IsFromIssueList());
            }
            else
            {
                UrlHelper.Redirect("Queries/QueryConditionAdd.aspx?QueryId=" + UrlHelper.GetParameter("QueryId") + "&IsPublic="
                    + UrlHelper.GetParameter("IsPublic") + GetUrlParameter_IsFromIssueList());
            }
		}

		/// <summary>
		/// Saves the chosen sort field and direction straight through the query's order object. The
		/// condition tab is kept active so the user sees the result there.
		/// </summary>
		private void btnSetOrder_Click(object sender, System.EventArgs e)
		{
			DbProvider dp = null;
			EnumFlag enumReturnFlag = EnumFlag.Init;
            string queryName = "";
			try
			{
                SetCurrentTab(true);
                dp = new DbProvider();

                Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), dp);
                queryName = query.GetName();

                // The selected value is the field id that InitQueryConditionsTab put into the
                // drop-down. The direction value "0" means ascending and anything else means
                // descending.
                query.GetQueryOrder().SetQueryOrderInfo(int.Parse(ddlFieldsForSort.SelectedValue),
                    (ddlAscOrDesc.SelectedValue == "0" ? EnumOrderType.enumAscending : EnumOrderType.enumDescending));

				enumReturnFlag = EnumFlag.Success;
			}
			catch (ITAException e1)
			{
                lblErrMessage.Text = "Error editing query \"" + HttpUtility.HtmlEncode(queryName) + "\": " + e1.Message;
				enumReturnFlag = EnumFlag.ITAException;
			}
			catch (Exception e0)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e0.Message);
				enumReturnFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dp != null)
				{
					dp.CloseConnection();
				}
				if (enumReturnFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, GetReturnUrl());
				}
				// Both tabs are rebuilt even after an error, because Page_Load fills them only on
				// the first request and the updated order must appear on this postback.
				InitDisplayColumnsTab();
				InitQueryConditionsTab();
			}
		}

		/// <summary>
		/// Reads the edited widths and positions from the display-column grid and saves them with
		/// the page size through Query.SetDisplayColumn. The display-columns tab is kept active.
		/// </summary>
		private void EditQueryDisplayColumn()
		{
			DbProvider dp = null;
            string queryName = "";
			EnumFlag enumReturnFlag = EnumFlag.Init;
			try
			{
                SetCurrentTab(false);
                dp = new DbProvider();
			
				Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), dp);
                queryName = query.GetName();
				query.CheckQueryText();

				// The grid returns its text boxes as a comma-separated list of "id~value" entries,
				// with two entries per row, and its row keys as a comma-separated list of field
				// ids.
				string strSize = grdDisplayColumns.GetTextBoxValueInGrid();
				string strKey = grdDisplayColumns.GetKeyInGrid();

				QueryDisplayColumnArray qdca = new QueryDisplayColumnArray();

				// If any of the three sources is empty, the column array stays empty and only the
				// page size is validated before being saved with it.
				if(strSize != "" && strKey != "" && DisplayColumnFields != "")
				{
					string[] arrayOfFieldId = Common.SplitString(strKey,",");
					string[] arrayOfWidth = Common.SplitString(strSize,",");

					string[] arrayOfHeight = new string[arrayOfFieldId.Length];
					string[] arrayOfPosition = new string[arrayOfFieldId.Length];


					// The in-use values are taken by index from the DisplayColumnFields snapshot,
					// so they line up with the rows only if the grid has kept the order it was
					// loaded in.
					string[] arrayOfIn_UseField = Common.SplitString(DisplayColumnFields,",");

			   
					int i1 = 0;
					int i2 = 0;
					// Splits the text-box entries by parity: 0-based entries 0, 2, 4 and so on go
					// into arrayOfHeight, and 1, 3, 5 and so on go into arrayOfPosition. For
					// example, "5~120,5~1,7~80,7~2" gives arrayOfHeight [120,80] and
					// arrayOfPosition [1,2]. The id before "~" is not used.
					for(int i = 0 ; i < arrayOfWidth.Length ; i ++)
					{
						string[] temp = Common.SplitString(arrayOfWidth[i],"~");// [0] = Id , [1] = string width
						
						if( (i+1)%2 == 0)
						{
							arrayOfPosition[i1] = temp[1];
							i1 ++;
						}
						else
						{
							arrayOfHeight[i2] = temp[1];
							i2 ++;
						}
					}
			   
						// Row i takes its field id from the key list, its width from
						// arrayOfHeight[i] and its position from arrayOfPosition[i]. A value that
						// does not parse becomes a specific ITAException, and that message is
						// shown on the page.
						for(int i = 0 ; i < arrayOfFieldId.Length ; i ++)
					{
						int fieldId = int.Parse(arrayOfFieldId[i]);
						int width = 80;
						try
						{
							width = int.Parse(arrayOfHeight[i]);
						}
						catch
						{
							throw new ITAException(EnumITAException.enumQueryDisplayColumnWidthError);
						}

						int position;
						try
						{
							position = int.Parse(arrayOfPosition[i]);
						}
						catch
						{
							throw new ITAException(EnumITAException.enumQueryDisplayColumnPostionError);
						}

						int in_uesField = int.Parse(arrayOfIn_UseField[i]);

						QueryDisplayColumn qdc = new QueryDisplayColumn(fieldId,
							query.GetQueryId(),in_uesField,position,width,dp);
						qdca.Add(qdc);
					}

				

				}

				// The page size is parsed once only to validate it, so a non-numeric entry reports
				// the page-size error before anything is saved.
				try
				{
					int.Parse(txtPageSize.Text);
				}
				catch
				{
					throw new ITAException(EnumITAException.enumQueryPageSizeError);
				}			

				// Saves the columns and the page size in one call. When the grid data was empty
				// this call receives an empty column array.
				query.SetDisplayColumn(qdca,int.Parse(txtPageSize.Text));
				

				enumReturnFlag = EnumFlag.Success;
			}
			catch (ITAException e1)
			{
                lblErrMessage.Text = "Error editing query \"" + HttpUtility.HtmlEncode(queryName) + "\": " + e1.Message;
				enumReturnFlag = EnumFlag.ITAException;
			}
			catch (Exception e0)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e0.Message);
				enumReturnFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dp != null)
				{
					dp.CloseConnection();
				}
				if (enumReturnFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, GetReturnUrl());
				}
				InitDisplayColumnsTab();
				InitQueryConditionsTab();
			}
		}

		/// <summary>
		/// Save only delegates to EditQueryDisplayColumn, which handles its own errors and
		/// refreshes the page.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			EditQueryDisplayColumn();
		}


		/// <summary>
		/// Adds the selected field as a new display column and keeps the display-columns tab
		/// active. When no item is selected an ITAException is thrown and its message is shown.
		/// </summary>
		private void btnAddFieldToColumn_Click(object sender, System.EventArgs e)
		{
			DbProvider dp = null;
            string queryName = "";
			EnumFlag enumReturnFlag = EnumFlag.Init;
			try
			{
                SetCurrentTab(false);

                dp = new DbProvider();
			
				Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), dp);
                queryName = query.GetName();
			
				if (ddlFieldsForAddColumn.SelectedItem != null)
				{
					query.GetQueryDisplayColumns().AddDisplayColumn(int.Parse(ddlFieldsForAddColumn.SelectedValue));
				}
				else
				{
					throw new ITAException("there is no field to add");
				}

				enumReturnFlag = EnumFlag.Success;
			}
			catch (ITAException e1)
			{
                lblErrMessage.Text = "Error editing query \"" + HttpUtility.HtmlEncode(queryName) + "\": " + e1.Message;
				enumReturnFlag = EnumFlag.ITAException;
			}
			catch (Exception e0)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e0.Message);
				enumReturnFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dp != null)
				{
					dp.CloseConnection();
				}
				if (enumReturnFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, GetReturnUrl());
				}
				// Both tabs are rebuilt so the new column appears in the grid, disappears from the
				// add list, and is included in the refreshed DisplayColumnFields.
				InitDisplayColumnsTab();
				InitQueryConditionsTab();
			}
		}
    }
}
