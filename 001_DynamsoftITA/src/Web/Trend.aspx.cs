/*
 * Builds a project trend chart and its data grid from filter controls. On the first request
 * InitControls fills the lists. Issue types are filled before states, because the state list comes
 * from the selected issue types. On every request LoadData turns the current selections into a
 * ChartInfo, loads one grid page through ChartPopulate and embeds an image whose URL comes from
 * that ChartInfo. The view button, issue type changes and page size changes each call LoadData
 * again. An issue type change first rebuilds the states, and a page size change first resets the
 * page index. The project always comes from the ProjectId query parameter.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web {
    public class Trend : HomeBasePage {
        protected Label lblPageTitle;
        protected Label lblErrMessage;
        protected ListBox lstIssueType;
        protected DropDownList ddlDisplayType;
        protected LinkButton btnView;
        protected ITAGrid grdDataGrid;
        protected TextBox txtCurrentPageIndex;
        protected TextBox txtSortExpression;
        protected TextBox txtCurrentGridRowAndColumn;
        protected TextBox checkBoxValue;
        protected TextBox oldcheckBoxValue;
        protected TextBox Key;
        protected DropDownList ddlField;
        protected DropDownList ddlFieldOrder;
        protected ListBox lstState;
        protected DropDownList ddlHowToCount;
        protected DropDownList ddlStartDate;
        protected DropDownList ddlEndDate;
        protected DropDownList ddlInterval;
        protected HtmlInputText txtStartDate;
        protected HtmlInputText txtEndDate;
        protected HtmlInputText txtDateFormat;
        protected HtmlTableRow tdDisplay;
        protected HtmlTable ITA_MultiTabs_Table;
        protected HtmlTableCell td_tab_1;
        protected HtmlTableCell td_tab_2;
        protected HtmlGenericControl div_tab_1;
        protected HtmlGenericControl Div1;
        protected HtmlGenericControl div_tab_2;
        protected HtmlGenericControl divChartDiv;
        protected HtmlInputHidden txtIsShowQueryConditionTab;
        protected DropDownList ddlPerPage;
        protected HtmlInputHidden txtIsShowTab;
        protected HtmlInputHidden txtFlag;

        /// <summary>
        /// Hides the inherited ERRORPREFIX and is the prefix put before caught exception messages
        /// shown in lblErrMessage.
        /// </summary>
        private new string ERRORPREFIX = "Error: ";

        private void Page_Load(object sender, EventArgs e) {
            InitHelpLink();

            // GetProjectId returns -1 for a missing or non-numeric ProjectId, and that value is
            // passed on here unchecked.
            HomeInit(new HomeTreeParameter( EnumHomeTreeNodeType.Home_Project_Report_Trend, GetProjectId(), 0, 0));

            // Lists are filled only on the first request, so on postbacks the items and the user's
            // selections carry over and are not added again.
            if(!IsPostBack) {
                InitControls();
            }

            // Runs on every request, including postbacks, so the chart and grid are rebuilt from
            // whatever the controls hold at load time.
            LoadData();
        }

        private void InitControls() {
            lstIssueType.Style.Add("Width", "200");
            lstState.Style.Add("Width", "200");
            ddlField.Style.Add("Width", "200");
            ddlFieldOrder.Style.Add("Width", "200");
            ddlStartDate.Style.Add("Width", "200");
            ddlEndDate.Style.Add("Width", "200");
            ddlInterval.Style.Add("Width", "200");
            ddlHowToCount.Style.Add("Width", "200");
            ddlDisplayType.Style.Add("Width", "200");

            // Order matters: InitLstState reads the selected issue types, and InitLstIssueType
            // selects every type it adds, so states of all issue types are listed at first.
            InitLstIssueType();
            InitLstState();
            InitDdlField();

            tdDisplay.Visible = false;

            //ddlFieldOrder
            ddlFieldOrder.Items.Add(new ListItem(" ", ((int)EnumSortType.enumNone).ToString()));
            ddlFieldOrder.Items.Add(new ListItem("Ascending", ((int)EnumSortType.enumAsc).ToString()));
            ddlFieldOrder.Items.Add(new ListItem("Descending", ((int)EnumSortType.enumDesc).ToString()));

            //ddlDisplayType
            ddlDisplayType.Items.Add(new ListItem("Line", ((int)EnumDisplayType.enumLine).ToString()));
            ddlDisplayType.Items.Add(new ListItem("Area", ((int)EnumDisplayType.enumArea).ToString()));

            //ddlHowToCount
            ddlHowToCount.Items.Add(new ListItem("Transitions", ((int)EnumTrendChartFunction.enumTransitions).ToString()));
            ddlHowToCount.Items.Add(new ListItem("Transitions(Calculative)", ((int)EnumTrendChartFunction.enumTransitionsCalculative).ToString()));
            ddlHowToCount.Items.Add(new ListItem("State(Calculative)", ((int)EnumTrendChartFunction.enumStateCalculative).ToString()));

            //ddlStartDate
            ddlStartDate.Items.Add(new ListItem("@today", ((int)EnumDateTime.enumToday).ToString()));
            ddlStartDate.Items.Add(new ListItem("@today-1", ((int)EnumDateTime.enumYesterday).ToString()));
            ddlStartDate.Items.Add(new ListItem("@today-7", ((int)EnumDateTime.enumBeforeOneWeek).ToString()));
            ddlStartDate.Items.Add(new ListItem("@today-30", ((int)EnumDateTime.enumBeforeOneMonth).ToString()));
            ddlStartDate.Items.Add(new ListItem("Custom Day", ((int)EnumDateTime.enumCustomDay).ToString()));
            // With the @today end date set below, the first view covers the last thirty days.
            ddlStartDate.SelectedValue = ((int)EnumDateTime.enumBeforeOneMonth).ToString();

            //ddlEndDate
            ddlEndDate.Items.Add(new ListItem("@today", ((int)EnumDateTime.enumToday).ToString()));
            ddlEndDate.Items.Add(new ListItem("@today-1", ((int)EnumDateTime.enumYesterday).ToString()));
            ddlEndDate.Items.Add(new ListItem("@today-7", ((int)EnumDateTime.enumBeforeOneWeek).ToString()));
            ddlEndDate.Items.Add(new ListItem("@today-30", ((int)EnumDateTime.enumBeforeOneMonth).ToString()));
            ddlEndDate.Items.Add(new ListItem("Custom Day", ((int)EnumDateTime.enumCustomDay).ToString()));
            ddlEndDate.SelectedValue = ((int)EnumDateTime.enumToday).ToString();

            //ddlInterval
            ddlInterval.Items.Add(new ListItem("Day", ((int)EnumInterval.enumDay).ToString()));
            ddlInterval.Items.Add(new ListItem("Week", ((int)EnumInterval.enumWeek).ToString()));
            ddlInterval.Items.Add(new ListItem("Month", ((int)EnumInterval.enumMonth).ToString()));
            ddlInterval.Items.Add(new ListItem("Year", ((int)EnumInterval.enumYear).ToString()));

            // "All" has value 0, and LoadData passes that 0 on to GetTrendChartGrid as the page
            // size.
            ddlPerPage.Items.Add(new ListItem("All", "0"));
            ddlPerPage.Items.Add(new ListItem("10", "10"));
            ddlPerPage.Items.Add(new ListItem("20", "20"));
            ddlPerPage.Items.Add(new ListItem("50", "50"));
            ddlPerPage.Items.Add(new ListItem("100", "100"));

            // Preselects 20, the same size LoadData falls back to when no value is selected.
            foreach (ListItem item in ddlPerPage.Items) {
                if (item.Value == "20") {
                    item.Selected = true;
                }
            }
        }

        private void InitDdlField() {
            DbProvider dbprovider = null;

            FieldArray allFields = new FieldArray();

            try {
                dbprovider = new DbProvider();

                Project project = new Project(GetProjectId(), dbprovider);
                allFields = project.GetFieldsWhichUsedAsTrendReportFilterField();

                // The blank first entry has value 0 and is selected by default. Project fields
                // follow, each with its field id as value.
                ListItem item = new ListItem("", "0");
                this.ddlField.Items.Add(item);
                item.Selected = true;

                foreach (Field f in allFields) {
                    this.ddlField.Items.Add(new ListItem(f.GetFieldName(), f.GetFieldId().ToString()));
                }
            } catch (Exception ex) {
                this.lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                this.lblErrMessage.Visible = true;
            } finally {
                if (dbprovider != null) {
                    dbprovider.CloseConnection();
                }
            }
        }

        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent() {
            this.lstIssueType.SelectedIndexChanged += new EventHandler(lstIssueType_SelectedIndexChanged);
            this.btnView.Click += new EventHandler(btnView_Click);
            this.ddlPerPage.SelectedIndexChanged += new EventHandler(ddlPerPage_SelectedIndexChanged);
            this.Load += new EventHandler(Page_Load);
        }

        /// <summary>
        /// Builds the ChartInfo from the controls first and opens the database only afterwards. Any
        /// exception, from parsing, the project or ChartPopulate, hides both grid and chart and
        /// shows the message instead.
        /// </summary>
        private void LoadData() {
            DbProvider dbprovider = null;

            ChartInfo chartInfo = new ChartInfo();
            try {
                // Cleared at the start. GetStartDate and GetEndDate may set a new message later in
                // this same call.
                lblErrMessage.Text = "";

                // Either list is null when nothing is selected in its list box.
                chartInfo.IssueTypeIdList = GetIssueTypeIdList();
                chartInfo.StateIdList = GetStateIdList();
                chartInfo.ProjectId = GetProjectId();

                chartInfo.ChartType = EnumChartType.enumTrend;
                // Values are the enum numbers stored by InitControls, so casting restores the
                // chosen member. An empty selection makes Convert.ToInt32 throw, which lands in
                // the catch below.
                chartInfo.ChartDisplayType = (EnumDisplayType)Convert.ToInt32(ddlDisplayType.SelectedValue);
                chartInfo.Interval = (EnumInterval)Convert.ToInt32(ddlInterval.SelectedValue);

                // The Y axis counts issues by id with fixed axis labels. Users choose only the
                // counting mode, through HowToCount.
                chartInfo.VerticalAxisY_FieldId = (int)EnumSystemAndCommonField.enumIssueId;
                chartInfo.VerticalAxisY_Function = EnumChartFunction.enumCount;

                chartInfo.HowToCount = (EnumTrendChartFunction)Convert.ToInt32(ddlHowToCount.SelectedValue);

                chartInfo.AxisLabelsY = "Count";
                chartInfo.AxisLabelsX = "Date";
                chartInfo.HorizontalAxisX_FieldId = (int)EnumSystemAndCommonField.enumState;

                // The blank field entry has value 0, which passes this test, so Legends_fieldId1
                // becomes 0 with the chosen sort order.
                if (Convert.ToInt32(ddlField.SelectedValue) != -1) {
                    chartInfo.Legends_fieldId1 = Convert.ToInt32(ddlField.SelectedValue);
                    chartInfo.Legends_fieldId1_SortType = (EnumSortType)Convert.ToInt32(ddlFieldOrder.SelectedValue);
                }

                // Data-source positions are listed in index order, from Picture at index 0 to
                // Series at index 3.
                chartInfo.ColumnIndexToProperty = new int[] {
                    (int)EnumDataSourcePosition.Picture,
                    (int)EnumDataSourcePosition.Legends_fieldId1,
                    (int)EnumDataSourcePosition.Legends_fieldId2,
                    (int)EnumDataSourcePosition.Series
                };

                chartInfo.StartDate = GetStartDate();
                chartInfo.EndDate = GetEndDate();

                dbprovider = new DbProvider();

                GeneralConfiguration generalConfiguration = new GeneralConfiguration(dbprovider);
                // Copied into txtDateFormat on each load, so the page always gets the format
                // currently configured.
                txtDateFormat.Value = generalConfiguration.GetDateFormat();

                Project project = new Project(GetProjectId(), dbprovider);
                chartInfo.ChartTitle = "";
                lblPageTitle.Text = "Trend Chart of Project \"" + Server.HtmlEncode(project.GetName()) + "\"";

                // Example: "All" gives perPage 0, "50" gives 50, and an empty selection keeps 20.
                string perPageString = ddlPerPage.SelectedValue;
                int perPage = 20;
                if (perPageString != "") {
                    perPage = Convert.ToInt32(perPageString);
                }

                ChartPopulate chartPopulate = new ChartPopulate(dbprovider);
                // txtCurrentPageIndex must hold an integer. int.Parse throws otherwise, and the
                // catch then hides grid and chart.
                this.grdDataGrid.Source = chartPopulate.GetTrendChartGrid(int.Parse(txtCurrentPageIndex.Text), perPage, txtSortExpression.Text, chartInfo);
                // Written as raw HTML, so the runat attribute here is plain markup, not a server
                // control.
                this.divChartDiv.InnerHtml = string.Format("<IMG id='drawChartId' src='{0}' runat='server'>", chartInfo.GetUrl());
                this.grdDataGrid.Visible = true;
                this.divChartDiv.Visible = true;
            } catch (ITAException ex) {
                this.lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                this.grdDataGrid.Visible = false;
                this.divChartDiv.Visible = false;
            } catch (Exception ex) {
                this.lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                this.grdDataGrid.Visible = false;
                this.divChartDiv.Visible = false;
            } finally {
                if (dbprovider != null) {
                    dbprovider.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Joins the values of the selected items with commas, then splits and converts them back.
        /// Example: items 3 and 7 selected give "3,7" and then {3, 7}. Returns null, not an empty
        /// array, when nothing is selected.
        /// </summary>
        private int[] GetIssueTypeIdList() {
            int[] list = null;
            string tempStr = "";

            foreach (ListItem item in this.lstIssueType.Items) {
                if (item.Selected) {
                    if (tempStr != "") {
                        tempStr += ",";
                    }

                    tempStr += item.Value;
                }
            }

            if (tempStr != "") {
                string[] tempList = tempStr.Split(',');
                list = new int[tempList.Length];

                for (int i = 0; i < tempList.Length; i++) {
                    list[i] = Convert.ToInt32(tempList[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// Adds every issue type of the project, each preselected, with the issue type id as value.
        /// On error the label shows the message and the list keeps what was added so far.
        /// </summary>
        private void InitLstIssueType() {
            DbProvider dbprovider = null;

            try {
                dbprovider = new DbProvider();

                Project project = new Project(GetProjectId(), dbprovider);
                IssueTypeArray issueTypes = project.GetIssueTypes().GetAllIssueTypes();

                User user = null;
                user = GetCurrentUser();

                ListItem item;

                foreach (IssueType issueType in issueTypes) {
                    item = new ListItem(issueType.GetName(), issueType.GetIssueTypeId().ToString());
                    this.lstIssueType.Items.Add(item);
                    item.Selected = true;
                }
            } catch (ITAException ex) {
                this.lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                this.lblErrMessage.Visible = true;
            } catch (Exception ex) {
                this.lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                this.lblErrMessage.Visible = true;
            } finally {
                if (dbprovider != null) {
                    dbprovider.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Same join and split as GetIssueTypeIdList, but keeps the state values as strings.
        /// Example: Open and Closed selected give {"Open", "Closed"}. Returns null when nothing is
        /// selected.
        /// </summary>
        private string[] GetStateIdList() {
            string[] list = null;
            string tempStr = "";

            foreach (ListItem item in this.lstState.Items) {
                if (item.Selected) {
                    if (tempStr != "") {
                        tempStr += ",";
                    }

                    tempStr += item.Value;
                }
            }

            if (tempStr != "") {
                string[] tempList = tempStr.Split(',');
                list = new string[tempList.Length];

                for (int i = 0; i < tempList.Length; i++) {
                    list[i] = tempList[i];
                }
            }

            return list;
        }

        /// <summary>
        /// Rebuilds the state list from the workflow states of every selected issue type. It clears
        /// the list first, which lets it run again when the issue type selection changes. It
        /// collects each state once in first-seen order, sorts them and adds them all preselected.
        /// </summary>
        private void InitLstState() {
            DbProvider dbprovider = null;

            StringArray list = new StringArray();

            try {
                lstState.Items.Clear();
                dbprovider = new DbProvider();

                int[] allIssueTypeId = GetIssueTypeIdList();

                System.Collections.IList values = new System.Collections.ArrayList();

                // Example: type A with Open and Closed, and type B with Open and Fixed, collect
                // Open, Closed, Fixed. The sort then gives Closed, Fixed, Open.
                foreach (int id in allIssueTypeId) {
                    WorkflowStates workflowStates = new WorkflowStates(id, dbprovider);
                    StringArray tempStrs = workflowStates.GetStateValueInIssueType();

                    foreach (string str in tempStrs) {
                        int i;
                        // Linear scan: if i reaches values.Count, no match was found and the state
                        // is new. values and list receive the same entries, and only list is
                        // sorted.
                        for (i = 0; i < values.Count; i++) {
                            if ((string)values[i] == str) {
                                break;
                            }
                        }

                        if (i >= values.Count) {
                            values.Add(str);
                            list.Add(str);
                        }
                    }
                }

                StringArray sortList = SortIList(list);

                ListItem item;

                foreach (string a in sortList) {
                    item = new ListItem(a, a);
                    this.lstState.Items.Add(item);
                    item.Selected = true;
                }
            } catch (ITAException ex) {
                this.lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                this.lblErrMessage.Visible = true;
            } catch (Exception ex) {
                this.lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                this.lblErrMessage.Visible = true;
            } finally {
                if (dbprovider != null) {
                    dbprovider.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Returns a new StringArray with the same strings in case-insensitive order. It uses Count
        /// passes of a bubble sort that swaps neighbours when the left one compares greater.
        /// Example: "open", "Closed", "fixed" give "Closed", "fixed", "open". An empty input
        /// returns an empty array.
        /// </summary>
        private StringArray SortIList(StringArray strArray) {
            StringArray returnSArray = new StringArray();

            string[] olist = new string[strArray.Count];

            int i = 0;

            foreach (string a in strArray) {
                olist[i] = a;
                i++;
            }

            string tempStr = "";
            for (int j = 0; j < strArray.Count; j++) {
                for (int k = 0; k < strArray.Count - 1; k++) {
                    if (string.Compare(olist[k], olist[k + 1], true) > 0) {
                        tempStr = olist[k];
                        olist[k] = olist[k + 1];
                        olist[k + 1] = tempStr;
                    }
                }
            }

            for(int ii = 0; ii < olist.Length; ii++) {
                returnSArray.Add(olist[ii]);
            }

            return returnSArray;
        }

        private DateTime GetStartDate() {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            DateTime startDate;
            DateTime currentDate = DateTime.Now.Date;
            startDate = currentDate;
            int tempInt;
            if (ddlStartDate.SelectedValue != "") {
                tempInt = Convert.ToInt32(ddlStartDate.SelectedValue);
                switch ((EnumDateTime)tempInt) {
                    case EnumDateTime.enumToday:
                        startDate = DateTime.Now.Date;
                        break;
                    case EnumDateTime.enumYesterday:
                        startDate = DateTime.Now.AddDays(-1).Date;
                        break;
                    case EnumDateTime.enumBeforeOneWeek:
                        startDate = DateTime.Now.AddDays(-7).Date;
                        break;
                    case EnumDateTime.enumBeforeOneMonth:
                        startDate = DateTime.Now.AddDays(-30).Date;
                        break;
                    case EnumDateTime.enumCustomDay:
                        if (txtStartDate.Value == "") {
                            startDate = new DateTime(1, 1, 1);
                        } else {
                            try {
                                startDate = dateTimeHelper.ParseDate(txtStartDate.Value);
                            } catch (Exception) {
                                lblErrMessage.Text = "Error: invalid start date.";
                            }
                        }
                        break;
                }
            }

            return startDate;
        }

        private DateTime GetEndDate() {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            DateTime endDate = DateTime.Now;

            if (ddlEndDate.SelectedValue != "") {
                int tempInt = Convert.ToInt32(ddlEndDate.SelectedValue);
                switch ((EnumDateTime)tempInt) {
                    case EnumDateTime.enumToday:
                        endDate = DateTime.Now;;
                        break;
                    case EnumDateTime.enumYesterday:
                        endDate = DateTime.Now.AddDays(-1).Date;
                        break;
                    case EnumDateTime.enumBeforeOneWeek:
                        endDate = DateTime.Now.AddDays(-7).Date;
                        break;
                    case EnumDateTime.enumBeforeOneMonth:
                        endDate = DateTime.Now.AddDays(-30).Date;
                        break;
                    case EnumDateTime.enumCustomDay:
                        if (txtEndDate.Value == "") {
                            endDate = DateTime.Now.Date;
                        } else {
                            try {
                                endDate = dateTimeHelper.ParseDate(txtEndDate.Value);
                            } catch (Exception) {
                                lblErrMessage.Text = "Error: invalid end date.";
                            }
                        }
                        break;
                }
            }

            return endDate;
        }

        /// <summary>
        /// A missing, empty or non-numeric ProjectId yields -1 instead of an exception, and callers
        /// pass that -1 on to Project and the home tree.
        /// </summary>
        private int GetProjectId() {
            int projectId = -1;

            if (Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "") {
                try {
                    projectId = Convert.ToInt32(Request.QueryString["ProjectId"]);
                } catch (Exception) {
                    projectId = -1;
                }
            }

            return projectId;
        }

        private User GetCurrentUser() {
            return AccountController.GetCurrentUser();
        }

        private void btnView_Click(object sender, EventArgs e) {
            LoadData();
        }

        /// <summary>
        /// Rebuilding the states first means LoadData filters on the states of the new issue types,
        /// all of them preselected again.
        /// </summary>
        private void lstIssueType_SelectedIndexChanged(object sender, EventArgs e) {
            InitLstState();
            LoadData();
        }

        /// <summary>
        /// Goes back to page 1 before reloading, because the old page index may lie past the last
        /// page at the new size.
        /// </summary>
        private void ddlPerPage_SelectedIndexChanged(object sender, EventArgs e) {
            this.txtCurrentPageIndex.Text = "1";
            LoadData();
        }
    }
}
