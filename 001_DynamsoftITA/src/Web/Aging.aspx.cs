/*
 * Shows an aging chart and a paged grid for the project given by the ProjectId query string. On
 * the first request InitControls fills the issue-type, state, field, sort, date, interval and
 * page-size controls with defaults. Every load, postbacks included, then calls LoadData. LoadData
 * turns those selections into a ChartInfo, checks that the interval and period count are positive
 * integers, sets an image tag to the chart URL and asks ChartPopulate for the grid rows. Any
 * failure is written HTML-encoded to lblErrMessage and hides both the chart and the grid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web {
	public class Aging : HomeBasePage {
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.ListBox lstIssueType;
		protected System.Web.UI.WebControls.DropDownList ddlStartDate;
		protected System.Web.UI.WebControls.DropDownList ddlEndDate;
		protected System.Web.UI.WebControls.DropDownList ddlInterval;
		protected System.Web.UI.WebControls.ListBox lstState;
		protected System.Web.UI.WebControls.DropDownList ddlField;
		protected System.Web.UI.WebControls.DropDownList ddlFieldOrder;
		protected System.Web.UI.WebControls.DropDownList ddlDisplayType;
		protected System.Web.UI.WebControls.LinkButton btnView;
		protected System.Web.UI.WebControls.DropDownList ddlPerPage;
		protected Dynamsoft.ITA.Framework.ITAGrid grdDataGrid;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;

		protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.HtmlControls.HtmlInputText txtStartDate;
		protected System.Web.UI.HtmlControls.HtmlInputText txtEndDate;
		protected System.Web.UI.HtmlControls.HtmlTableRow tdDisplay;
		protected HtmlTable ITA_MultiTabs_Table;
		protected HtmlTableCell td_tab_1;
		protected HtmlTableCell td_tab_2;
		protected HtmlGenericControl div_tab_1;
		protected HtmlGenericControl divChartDiv;
		protected HtmlGenericControl div_tab_2;
		protected HtmlInputText txtDateFormat;
		protected HtmlInputHidden txtIsShowTab;

		protected HtmlInputHidden txtFlag;
		protected System.Web.UI.HtmlControls.HtmlInputText txtIntervalNum;
		protected System.Web.UI.HtmlControls.HtmlInputText txtNumberOf;
		protected System.Web.UI.WebControls.CheckBox chkIsCumulative;
	

		/// <summary>
		/// Controls are filled only on the first request, so postbacks keep the user's selections.
		/// LoadData runs here on every load, and the button and list handlers call it again after
		/// Page_Load.
		/// </summary>
		private void Page_Load(Object sender, EventArgs e) {
		
			InitHelpLink();
			HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Report_Aging,GetProjectId(),0,0));

			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				InitControls();
			}			
			LoadData();
			
		}

		/// <summary>
		/// InitLstIssueType must run before InitLstState, because InitLstState reads the issue
		/// types already selected through GetIssueTypeIdList.
		/// </summary>
		private void InitControls()
		{
			lstIssueType.Style.Add("Width","200");
			lstState.Style.Add("Width","200");
			ddlField.Style.Add("Width","200");
			ddlFieldOrder.Style.Add("Width","200");
			ddlStartDate.Style.Add("Width","200");
			ddlEndDate.Style.Add("Width","200");
			ddlInterval.Style.Add("Width","200");
			ddlDisplayType.Style.Add("Width","200");
			txtIntervalNum.Style.Add("Width","200");
			txtNumberOf.Style.Add("Width","200");

			InitLstIssueType();
			InitLstState();
			InitDdlField();
			tdDisplay.Visible=false;

			// init order
			ddlFieldOrder.Items.Add(new ListItem(" ",((int)EnumSortType.enumNone).ToString()));
			ddlFieldOrder.Items.Add(new ListItem("Ascending",((int)EnumSortType.enumAsc).ToString()));
			ddlFieldOrder.Items.Add(new ListItem("Descending",((int)EnumSortType.enumDesc).ToString()));

			// init start and end date
			ddlStartDate.Items.Add(new ListItem("","0"));
			ddlStartDate.Items.Add(new ListItem("Custom Day",((int)EnumDateTime.enumCustomDay).ToString()));
			ddlStartDate.SelectedValue = "0";

			ddlEndDate.Items.Add(new ListItem("@today",((int)EnumDateTime.enumToday).ToString()));
			ddlEndDate.Items.Add(new ListItem("@today-1",((int)EnumDateTime.enumYesterday).ToString()));
			ddlEndDate.Items.Add(new ListItem("@today-7",((int)EnumDateTime.enumBeforeOneWeek).ToString()));
			ddlEndDate.Items.Add(new ListItem("@today-30",((int)EnumDateTime.enumBeforeOneMonth).ToString()));
			ddlEndDate.Items.Add(new ListItem("Custom Day",((int)EnumDateTime.enumCustomDay).ToString()));
			ddlEndDate.SelectedValue = ((int)EnumDateTime.enumToday).ToString();

			// init interval
			ddlInterval.Items.Add(new ListItem("Day",((int)EnumInterval.enumDay).ToString()));
			ddlInterval.Items.Add(new ListItem("Week",((int)EnumInterval.enumWeek).ToString()));
			ddlInterval.Items.Add(new ListItem("Month",((int)EnumInterval.enumMonth).ToString()));
			ddlInterval.Items.Add(new ListItem("Year",((int)EnumInterval.enumYear).ToString()));
			
			// The defaults ask for 7 periods of 1 month each.
			ddlInterval.SelectedValue = ((int)EnumInterval.enumMonth).ToString();
			txtIntervalNum.Value = "1";
			txtNumberOf.Value = "7";

			// The page size passed to the grid is this value; "All" sends 0 and "20" starts
			// selected.
			ddlPerPage.Items.Add(new ListItem("All","0"));
			ddlPerPage.Items.Add(new ListItem("10","10"));
			ddlPerPage.Items.Add(new ListItem("20","20"));
			ddlPerPage.Items.Add(new ListItem("50","50"));
			ddlPerPage.Items.Add(new ListItem("100","100"));
			foreach(ListItem li in ddlPerPage.Items)
			{
				if(li.Value=="20")
				{
					li.Selected = true;
				}
			}
		}
		/// <summary>
		/// Puts a blank entry with value "0", selected, ahead of the project's trend-report filter
		/// fields. If loading fails, the message goes to the label and the list may stay empty.
		/// </summary>
		private void InitDdlField()
		{
			
			DbProvider objDbProvider = null ;
			FieldArray fieldArrayAll = new FieldArray();
			try
			{
				objDbProvider = new DbProvider();
				Project project = new Project(GetProjectId(),objDbProvider);
				fieldArrayAll = project.GetFieldsWhichUsedAsTrendReportFilterField();
				ListItem allIssueTypesLi = new ListItem("","0");
				ddlField.Items.Add(allIssueTypesLi);
				allIssueTypesLi.Selected = true;
				foreach(Field field in fieldArrayAll)
				{
					ddlField.Items.Add(new ListItem(field.GetFieldName(),field.GetFieldId().ToString()));
				}
			}
			catch( System.Exception ex)
			{
				lblErrMessage.Text =  HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				lblErrMessage.Visible = true;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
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
			this.lstIssueType.SelectedIndexChanged += new System.EventHandler(this.lstIssueType_SelectedIndexChanged);
			this.btnView.Click += new System.EventHandler(this.btnView_Click);
			this.ddlPerPage.SelectedIndexChanged += new System.EventHandler(this.ddlPerPage_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		/// <summary>
		/// Clears the previous error first. Each ITAException thrown by the checks below is caught
		/// at the end of this method, so a bad input only shows a message and hides the outputs.
		/// </summary>
		private void LoadData()
		{
			DbProvider objDbProvider = null ;
			ChartInfo chartInfo = new ChartInfo();
			try
			{
				lblErrMessage.Text = "";
				chartInfo.IssueTypeIdList = GetIssueTypeIdList();
				chartInfo.StateIdList = GetStateIdList();

				chartInfo.ProjectId = GetProjectId();
				chartInfo.ChartType = EnumChartType.enumAging;
				chartInfo.ChartDisplayType = EnumDisplayType.enumLine;

				// The dropdown value is the integer form of EnumInterval and is cast straight
				// back.
				chartInfo.Interval = (EnumInterval)Convert.ToInt32(ddlInterval.SelectedValue);
				int interval = 0;
				// Non-numeric text gives enumReportIntervalInvalid, and 0 or a negative value
				// gives the must-be-larger-than-zero error; txtNumberOf is checked the same way
				// below.
				try
				{
					interval = Convert.ToInt32(txtIntervalNum.Value);
				}
				catch
				{
					throw new ITAException(EnumITAException.enumReportIntervalInvalid);
				}
				if(interval>0)
				{
					chartInfo.IntervalNum = interval;
				}
				else
				{
					throw new ITAException(EnumITAException.enumReportIntervalMustLargerThanZero);
				}
				int numberOf = 0;
				try
				{
					numberOf = Convert.ToInt32(txtNumberOf.Value);
				}
				catch
				{
					throw new ITAException(EnumITAException.enumReportNumberOfInvalid);
				}
				if(numberOf>0)
				{
					chartInfo.NumberOf = numberOf;
				}
				else
				{
					throw new ITAException(EnumITAException.enumReportNumberOfMustLargerThanZero);
				}

				// Issue id (1) counted per submit time (4) are fixed for this chart; only the
				// legend field and its order come from the user.
				chartInfo.VerticalAxisY_FieldId = 1;//issue id
				chartInfo.VerticalAxisY_Function = EnumChartFunction.enumCount;
				chartInfo.IsCumulative = chkIsCumulative.Checked;
				chartInfo.AxisLabelsY = "Count";
				chartInfo.AxisLabelsX = "Date";
				chartInfo.HorizontalAxisX_FieldId = 4;//submit time				

				// The blank entry's value 0 passes this check, so Legends_fieldId1 is set to 0
				// when no field is chosen. An empty list gives "" here, which Convert rejects, and
				// the general catch reports it.
				if (Convert.ToInt32(ddlField.SelectedValue) != -1)
				{
					chartInfo.Legends_fieldId1 = Convert.ToInt32(ddlField.SelectedValue);
					chartInfo.Legends_fieldId1_SortType = (EnumSortType)Convert.ToInt32(ddlFieldOrder.SelectedValue);

				}

				chartInfo.ColumnIndexToProperty = new int[]{3,5,7,1};//subject,issue priority,state, count
				//0 : ID
				//1 : Count
				//2 : Severity
				//3 : Subject
				//4 : Submit Date
				//5 : Priority
				//6 : Submit Time
				//7 : State
				//8 : Resolution

				chartInfo.StartDate = GetStartDate();
				chartInfo.EndDate = GetEndDate();
				objDbProvider = new DbProvider();

				// init date format
				GeneralConfiguration genConfig = new GeneralConfiguration(objDbProvider);
				// The configured date format is written into a page field for use on the page.
				txtDateFormat.Value = genConfig.GetDateFormat();
                
				Project project = new Project(GetProjectId(),objDbProvider);

				chartInfo.ChartTitle = "";

				lblPageTitle.Text = "Aging Chart of Project \""+ HttpUtility.HtmlEncode(project.GetName())+"\"";
				// Grid
				string perPageValue = ddlPerPage.SelectedValue;
				// 20 is used only when the page-size dropdown has no selected value.
				int perPageNum = 20;
				if (perPageValue != "")
				{
					perPageNum = System.Convert.ToInt32(perPageValue);
				}
				ChartPopulate chartPopulate = new ChartPopulate(objDbProvider);

				// The chart is not drawn here; the image's src is the URL built from chartInfo, so
				// the chart comes from whatever serves that URL.
				divChartDiv.InnerHtml = String.Format("<IMG id='drawChartId' src='{0}' runat='server'>",chartInfo.GetUrl());
			
				// An empty or non-numeric page index makes int.Parse throw, which the general
				// catch turns into the error message.
				grdDataGrid.Source = chartPopulate.GetAgingChartGrid(int.Parse(txtCurrentPageIndex.Text)
					,perPageNum,txtSortExpression.Text,chartInfo );

				grdDataGrid.Visible = true;
				divChartDiv.Visible = true;
			}
			catch( ITAException ex )
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				grdDataGrid.Visible = false;
				divChartDiv.Visible = false;
			}
			catch( System.Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				grdDataGrid.Visible = false;
				divChartDiv.Visible = false;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}
		/// <summary>
		/// Joins the selected values with commas and splits them again into ints; selected values 2
		/// and 5 give "2,5" and then {2, 5}. Returns null when nothing is selected.
		/// </summary>
		private int[] GetIssueTypeIdList()
		{
			int[] issueTypeIdList = null;
			string temp = "";
			foreach(ListItem item in lstIssueType.Items)
			{
				if (item.Selected)
				{
					if (temp != "") temp += ",";
					temp += item.Value;
				}
			}
			if (temp != "")
				{
					string[] strTemp = temp.Split(',');
					issueTypeIdList = new int[strTemp.Length];
					for(int i=0;i<strTemp.Length;i++)
					{
						issueTypeIdList[i] = System.Convert.ToInt32(strTemp[i]);
					}
				}

			return issueTypeIdList;
		}
		private void InitLstIssueType()
		{
			
			DbProvider objDbProvider = null ;
			try
			{
				objDbProvider = new DbProvider();
				Project project = new Project(GetProjectId(),objDbProvider);
				IssueTypeArray issueTypeArray = project.GetIssueTypes().GetAllIssueTypes();
				User user = this.GetCurrentUser();

				foreach(IssueType issueType in issueTypeArray)
				{
					ListItem li = new ListItem(issueType.GetName(),issueType.GetIssueTypeId().ToString());
					lstIssueType.Items.Add(li);
					li.Selected = true;
				}
			}
			catch( ITAException ex )
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				lblErrMessage.Visible = true;
			}
			catch( System.Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				lblErrMessage.Visible = true;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}
		private string[] GetStateIdList()
		{
			string[] states = null;
			string temp = "";
			foreach(ListItem item in lstState.Items)
			{
				if (item.Selected)
				{
					if (temp != "") temp += ",";
					temp += item.Value;
				}
			}
			if (temp != "")
			{
				string[] strTemp = temp.Split(',');
				states = new string[strTemp.Length];
				for(int i=0;i<strTemp.Length;i++)
				{
					states[i] = strTemp[i];
				}
			}

			return states;
		}
		/// <summary>
		/// Rebuilds the state list from the workflow states of each selected issue type. With no
		/// issue type selected the id list is null and the foreach throws; the catch shows the
		/// message and the list stays cleared.
		/// </summary>
		private void InitLstState()
		{
			DbProvider objDbProvider = null ;
			StringArray states = new StringArray();
			try
			{
				lstState.Items.Clear();
				objDbProvider = new DbProvider();
				int[] issueTypeIdList = GetIssueTypeIdList();
				System.Collections.IList allIssueTypeState = new System.Collections.ArrayList();
				foreach(int issueTypeId in issueTypeIdList)
				{
					WorkflowStates workflowStates = new WorkflowStates(issueTypeId,objDbProvider);
					StringArray stateStrArray = workflowStates.GetStateValueInIssueType();

					foreach(string state in stateStrArray)
					{
						// A linear search keeps each state name once; a state shared by two issue
						// types is added only the first time.
						int i;
						for(i=0;i<allIssueTypeState.Count;i++)
						{
							if ((string)allIssueTypeState[i] == state)
							{
								break;
							}
						}
						if (i>=allIssueTypeState.Count)
						{
							allIssueTypeState.Add(state);
							states.Add(state);
						}
					}
				}
				{
					// States are shown sorted, ignoring case, and all start selected, so every
					// state is included until the user narrows the list.
					StringArray sorted = SortIList(states);
					foreach(string stateSub in sorted)
					{
						ListItem li = new ListItem(stateSub,stateSub);
						lstState.Items.Add(li);
						li.Selected = true;
					}
				}
			}
			catch( ITAException ex )
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				lblErrMessage.Visible = true;
			}
			catch( System.Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				lblErrMessage.Visible = true;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}

		}
		/// <summary>
		/// Bubble sort over a copy of the strings: each of Count passes swaps neighbours that
		/// String.Compare ranks out of order, ignoring case. For example {"open","Closed","new"}
		/// becomes {"Closed","new","open"}.
		/// </summary>
		private StringArray SortIList(StringArray strArray)
		{
			StringArray retVal = new StringArray();
			string[] arrayItems = new string[strArray.Count];
			int count = 0;
			foreach(string str in strArray)
			{
				arrayItems[count] = str;
				count ++;
			}
			string tempStr = "";
			for(int x = 0; x<strArray.Count; x++)
			{
				for(int y=0;y<strArray.Count-1;y++)
				{
					if(String.Compare(arrayItems[y],arrayItems[y+1], true) > 0)
					{
						//swap the string
						tempStr = arrayItems[y];
						arrayItems[y]=arrayItems[y+1];
						arrayItems[y+1] = tempStr;
					}				
				}
			}
			for(int c = 0; c<arrayItems.Length;c++)
			{
				retVal.Add(arrayItems[c]);
			}
			return retVal;
		}
		/// <summary>
		/// An empty selection gives today at midnight. "0", or Custom Day with an empty box, gives
		/// DateTime(1,1,1). If the custom date will not parse, startDate keeps today's midnight
		/// value.
		/// </summary>
		private DateTime GetStartDate()
		{
			DateTimeHelper dateHelper = new DateTimeHelper();
			DateTime startDate;
			DateTime dt = DateTime.Now;
			startDate = dt.Date;
			if (ddlStartDate.SelectedValue !="")
			{
				if (ddlStartDate.SelectedValue == "0")
				{
					startDate = new DateTime(1,1,1);
				}
				else
				{
					int enumValue = System.Convert.ToInt32(ddlStartDate.SelectedValue);
					switch((EnumDateTime)enumValue)
					{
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
							if (txtStartDate.Value =="")
							{
								startDate = new DateTime(1,1,1);
							}
							else
							{
								try
								{
									startDate = dateHelper.ParseDate(txtStartDate.Value);						
								}
								catch(Exception)
								{
									lblErrMessage.Text = "Error: invalid start date.";
								}
							}
							break;
					}
				}
				
			}
			
			return startDate;
		}
		private DateTime GetEndDate()
		{
			DateTimeHelper dateHelper = new DateTimeHelper();
			DateTime endDate = DateTime.Now;
			if(ddlEndDate.SelectedValue !="")
			{
				int enumValue = System.Convert.ToInt32(ddlEndDate.SelectedValue);
				switch((EnumDateTime)enumValue)
				{
					case EnumDateTime.enumToday:
						endDate = DateTime.Now;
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
						if (txtEndDate.Value =="")
						{
							endDate = DateTime.Now;
						}
						else
						{
							try
							{
								endDate = dateHelper.ParseDate(txtEndDate.Value);						
							}
							catch(Exception)
							{
								lblErrMessage.Text = "Error: invalid end date.";
							}
						}
						break;
				}
			}
			
			return endDate;
		}
		/// <summary>
		/// A ProjectId that is missing, empty or not an integer gives -1.
		/// </summary>
		private int GetProjectId()
		{
			int projectId = -1;
			
			if (Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] !="")
			{
				try
				{
					projectId = System.Convert.ToInt32(Request.QueryString["ProjectId"]);
				}
				catch(Exception)
				{
					projectId = -1;
				}
			}
			
			return projectId;
		}
		private User GetCurrentUser()
		{
			return AccountController.GetCurrentUser();
		}
		
		private void btnView_Click(object sender, System.EventArgs e)
		{
			LoadData();			
		}
		
		/// <summary>
		/// Rebuilding the state list selects every state again, so the user's earlier state choices
		/// are replaced before the reload.
		/// </summary>
		private void lstIssueType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			InitLstState();
			LoadData();
		}
		
		/// <summary>
		/// The page index goes back to 1 so the reload does not ask for a page past the end under
		/// the new page size.
		/// </summary>
		private void ddlPerPage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			txtCurrentPageIndex.Text = "1";
			LoadData();
		}

		/// <summary>
		/// Prefix placed before every exception message shown in lblErrMessage.
		/// </summary>
		private string ERRORPREFIX = "Error: " ;	
	}
}
