/*
 * Builds a paged time report grid for the project whose id comes from the query string. On the
 * first request the filter controls are filled: every issue type is selected, the state list is
 * derived from those types' workflows, and the legend field list, date presets, interval and page
 * size are set. On every request LoadData reads the controls into a ChartInfo and asks
 * ChartPopulate for one page of grid data. Changing the issue type selection rebuilds the state
 * list before reloading. Each method that touches the database opens its own DbProvider and closes
 * it in finally, and failures are shown HTML-encoded in lblErrMessage.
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
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for Time.
	/// </summary>
	public class Time : HomeBasePage
	{
        protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.ListBox lstIssueType;
        protected System.Web.UI.WebControls.DropDownList ddlStartDate;
		protected System.Web.UI.WebControls.DropDownList ddlEndDate;
		protected System.Web.UI.WebControls.ListBox lstState;
		protected System.Web.UI.WebControls.DropDownList ddlField;
		protected System.Web.UI.WebControls.DropDownList ddlFieldOrder;
		protected System.Web.UI.WebControls.LinkButton btnView;
		protected System.Web.UI.WebControls.DropDownList ddlPerPage;

		protected Dynamsoft.ITA.Framework.ITAGrid grdDataGrid;
		/// <summary>
		/// LoadData reads the page index and sort expression from these boxes on every request. The
		/// page index must parse as an integer, or the grid is hidden and the parse error is shown.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.HtmlControls.HtmlInputText txtStartDate;
		protected System.Web.UI.HtmlControls.HtmlInputText txtEndDate;
		protected System.Web.UI.HtmlControls.HtmlInputText txtDateFormat;
		protected System.Web.UI.HtmlControls.HtmlInputHidden txtIsShowTab;
		protected System.Web.UI.HtmlControls.HtmlInputHidden txtFlag;
		protected System.Web.UI.WebControls.DropDownList ddlInterval;


		/// <summary>
		/// Prepended to exception messages before they are HTML-encoded into lblErrMessage.
		/// </summary>
		private string ERRORPREFIX = "Error: ";
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			InitHelpLink();
			// Runs on every request, before any control is read. It uses the project id from the
			// query string, or -1 when that value is absent or not a number.
			HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Report_Time, GetProjectId(), 0, 0));
			// The lists are filled only on the first request. On postbacks their items and
			// selections come back from view state, so refilling them here would discard the
			// user's choices.
			if(!IsPostBack)
			{
				InitControls();
			}
			// Runs on every request. Control event handlers fire after Load, so a View click or an
			// issue type change calls LoadData again afterwards.
			LoadData();
		}
		
		/// <summary>
		/// Sets the control widths and fills every filter control with its items and default
		/// selection.
		/// </summary>
		private void InitControls()
		{
			lstIssueType .Style.Add("Width","200");
			lstState.Style.Add("Width","200");
			ddlField.Style.Add("Width","200");
			ddlFieldOrder.Style.Add("Width","200");
			ddlStartDate.Style.Add("Width","200");
			ddlEndDate.Style.Add("Width","200");


			ddlInterval.Style.Add("Width","200");
			ddlPerPage.Style.Add("Width","200");
			

			// Order matters here. InitLstState reads the issue types selected by InitLstIssueType,
			// and all of them start selected, so the first state list covers every type's
			// workflow.
			InitLstIssueType();
			InitLstState();
			InitDdlField();

			//Field Order
			ddlFieldOrder.Items.Add(new ListItem(" ",((int)EnumSortType.enumNone).ToString()));
			ddlFieldOrder.Items.Add(new ListItem("Ascending", ((int)EnumSortType.enumAsc).ToString() ));
			ddlFieldOrder.Items.Add(new ListItem("Descending", ((int)EnumSortType.enumDesc).ToString()));

			//Start date
			ddlStartDate.Items.Add(new ListItem("@today", ((int)EnumDateTime.enumToday).ToString()));
			ddlStartDate.Items.Add(new ListItem("@today-1",((int)EnumDateTime.enumYesterday).ToString()));
			ddlStartDate.Items.Add(new ListItem("@today-7",((int)EnumDateTime.enumBeforeOneWeek).ToString()));
			ddlStartDate.Items.Add(new ListItem("@today-30",((int)EnumDateTime.enumBeforeOneMonth).ToString()));
			ddlStartDate.Items.Add(new ListItem("Custom Day",((int)EnumDateTime.enumCustomDay).ToString()));
			// The default range runs from 30 days ago to today, as resolved by GetStartDate and
			// GetEndDate.
			ddlStartDate.SelectedValue = ((int)EnumDateTime.enumBeforeOneMonth).ToString();

			//End date
			ddlEndDate.Items.Add(new ListItem("@today", ((int)EnumDateTime.enumToday).ToString()));
			ddlEndDate.Items.Add(new ListItem("@today-1",((int)EnumDateTime.enumYesterday).ToString()));
			ddlEndDate.Items.Add(new ListItem("@today-7",((int)EnumDateTime.enumBeforeOneWeek).ToString()));
			ddlEndDate.Items.Add(new ListItem("@today-30",((int)EnumDateTime.enumBeforeOneMonth).ToString()));
			ddlEndDate.Items.Add(new ListItem("Custom Day",((int)EnumDateTime.enumCustomDay).ToString()));
			ddlEndDate.SelectedValue = ((int)EnumDateTime.enumToday).ToString();
	
			//Interval
			ddlInterval.Items.Add(new ListItem("Hour", ((int)EnumInterval.enumHour).ToString()));
			ddlInterval.Items.Add(new ListItem("Day", ((int)EnumInterval.enumDay).ToString()));
			ddlInterval.SelectedValue = ((int)EnumInterval.enumHour).ToString();
			
			//Per Page
			ddlPerPage.Items.Add(new ListItem("All","0"));
			ddlPerPage.Items.Add(new ListItem("10","10"));
			ddlPerPage.Items.Add(new ListItem("20","20"));
			ddlPerPage.Items.Add(new ListItem("50","50"));
			ddlPerPage.Items.Add(new ListItem("100","100"));

			// Selects the "20" item, which matches the 20 rows LoadData falls back to when
			// ddlPerPage has no selected value.
			foreach(ListItem item in ddlPerPage.Items)
			{
				if(item.Value == "20")
				{
					item.Selected = true;
				}
			}
		}

		/// <summary>
		/// Title ,single valued text field
		/// </summary>
        private void InitDdlField()
        {
            // Fills ddlField with the fields returned by
            // GetFieldsWhichUsedAsTrendReportFilterField, after a blank entry. Each item's value
            // is the field id that LoadData passes on as the legend field.
            DbProvider objDbProvider = null;
            FieldArray objFieldArray = new FieldArray();

            try
            {
                //Init database
                objDbProvider = new DbProvider();

                //get the Field list
                Dynamsoft.ITA.Business.Project objProject = null;
                objProject = new Dynamsoft.ITA.Business.Project(GetProjectId(), objDbProvider);

                objFieldArray = objProject.GetFieldsWhichUsedAsTrendReportFilterField();


                // The blank item is selected by default, so a new page starts with legend field
                // value 0.
                ListItem listItemDefault = new ListItem("", "0");
                ddlField.Items.Add(listItemDefault);
                listItemDefault.Selected = true;

                foreach (Field objField in objFieldArray)
                {
                    ListItem listItem = new ListItem(objField.GetFieldName(), (objField.GetFieldId()).ToString());
                    ddlField.Items.Add(listItem);
                }
            }
            catch (Exception exp)
            {
                // On failure, ddlField keeps whatever items were added before the exception.
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
                this.lblErrMessage.Visible = true;
            }
            finally
            {
                //Close database connection
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
            }
        }

		#region Web Form
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so Page_Load and the control handlers
			// are attached before the Load event is raised.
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
        
		#region "Load Data"
		//<summary>
		// Function: LoadData
		//Description: Load data from backend, call order
		//Parameters:
		//Return:
		//Memo: created on 2006-04-04
		//</summary>
		private void LoadData()
		{
			// Reads every filter control into a ChartInfo and binds one page from
			// ChartPopulate.GetTimeChartGrid to grdDataGrid. Any exception hides the grid and
			// shows its message.
			DbProvider objDbProvider = null;
			ChartInfo objChartInfo = new ChartInfo();

			try
			{
				// Cleared first. GetStartDate and GetEndDate run later and may set their own
				// invalid-date messages, which survive a successful load.
				this.lblErrMessage.Text = "";

				//Trend settings
				objChartInfo.IssueTypeIdList = GetIssueTypeIdList();
				objChartInfo.StateIdList = GetStateIdList();
				objChartInfo.ProjectId = GetProjectId();
                objChartInfo.ChartType = EnumChartType.enumTime;
				objChartInfo.ChartDisplayType = EnumDisplayType.enumLine;
				objChartInfo.Interval = (EnumInterval)Convert.ToInt32(this.ddlInterval.SelectedValue);
				
				objChartInfo.VerticalAxisY_FieldId = 1;//issue's id
				objChartInfo.VerticalAxisY_Function = EnumChartFunction.enumCount;
				objChartInfo.AxisLabelsY = "";
				objChartInfo.AxisLabelsX = "";
				objChartInfo.HorizontalAxisX_FieldId = 4;
				
				// Example: choosing field id 12 with Descending sets Legends_fieldId1 to 12 and
				// the sort type to enumDesc. The blank item's "0" also passes this check, so the
				// legend field becomes 0.
				if( Convert.ToInt32(this.ddlField.SelectedValue) != -1 )
				{
					objChartInfo.Legends_fieldId1 = Convert.ToInt32(this.ddlField.SelectedValue);
					objChartInfo.Legends_fieldId1_SortType = (EnumSortType)Convert.ToInt32(this.ddlFieldOrder.SelectedValue);
				}
				
				//Assignee Id,Assigned Date,State,Resolution		
				objChartInfo.ColumnIndexToProperty = new int [] {3,5,7,1};

				objChartInfo.StartDate = GetStartDate();
				objChartInfo.EndDate = GetEndDate();

				objDbProvider = new DbProvider();
				GeneralConfiguration objGeneralConfiguration = new GeneralConfiguration(objDbProvider);
				// The configured date format is written to a client-side field on every load.
				this.txtDateFormat.Value = objGeneralConfiguration.GetDateFormat();

				Dynamsoft.ITA.Business.Project objProject = new Dynamsoft.ITA.Business.Project(GetProjectId(), objDbProvider);
				objChartInfo.ChartTitle = "";
				// The project name is HTML-encoded because the label renders its text as markup.
				this.lblPageTitle.Text = "Average Time Report of Project \"" + HttpUtility.HtmlEncode( objProject.GetName()) + "\"";
                
				string  sPerPage = this.ddlPerPage.SelectedValue;
				// 20 is only the fallback when ddlPerPage has no selected value. "All" passes 0,
				// and "50" passes 50.
				int iPerPage = 20;
				if(sPerPage != "")
				{
                    iPerPage = Convert.ToInt32(ddlPerPage.SelectedValue);
				}

				ChartPopulate objChartPopulate = new ChartPopulate(objDbProvider);
				// Int32.Parse throws if txtCurrentPageIndex is not an integer; the general catch
				// below then hides the grid.
				this.grdDataGrid.Source = objChartPopulate.GetTimeChartGrid(Int32.Parse(this.txtCurrentPageIndex.Text),iPerPage,this.txtSortExpression.Text,objChartInfo);
				this.grdDataGrid.Visible = true;
			}
			catch(Dynamsoft.ITA.Framework.ITAException ITAExp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ITAExp.Message);
				this.grdDataGrid.Visible = false;
			}
			catch(System.Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				this.grdDataGrid.Visible = false;
			}	
			finally
			{
				//Close database connection
				if(objDbProvider != null)
				{
					// Closes the provider on success and failure alike, after GetDateFormat and
					// the grid population have both used it.
					objDbProvider.CloseConnection();
				}
			}
		}

		/// <summary>
		/// Collects the selected issue type ids. For example, selected values "3" and "8" build
		/// "3,8", which splits into {3, 8}. Returns null, not an empty array, when nothing is
		/// selected.
		/// </summary>
		private int[] GetIssueTypeIdList()
		{
			int [] result = null;
			string strIssueTypeIdList = "";
						
			foreach(ListItem item in this.lstIssueType.Items)
			{
				if(item.Selected == true)
				{
					if(strIssueTypeIdList != "")
					{
						strIssueTypeIdList = strIssueTypeIdList + ",";
					}

					strIssueTypeIdList = strIssueTypeIdList + item.Value;
				}
			}
		
			if(strIssueTypeIdList != "")
			{
				string[] array = strIssueTypeIdList.Split(',');
				result = new int[array.Length];

				for(int i = 0;i < array.Length; i++)
				{
					// Convert.ToInt32 throws on a non-numeric value; LoadData catches it, and so
					// does InitLstState.
					result[i] = Convert.ToInt32(array[i]);
				}
			}
			return result;
		}

		//<summary>
		// Function: InitLstIssueType
		//Description: Load the lstIssueType
		//Parameters:
		//Return:
		//Memo: 
		//</summary>
		private void InitLstIssueType()
		{
			// Adds every issue type of the project to lstIssueType, each one selected. The item
			// value is the issue type id that GetIssueTypeIdList later parses back.
			DbProvider objDbProvider = null;

			try
			{
				//Init database
				objDbProvider = new DbProvider();

                Dynamsoft.ITA.Business.Project objProject = null;
                objProject = new Dynamsoft.ITA.Business.Project(GetProjectId(), objDbProvider);
                IssueTypeArray issueTypeArray = objProject.GetIssueTypes().GetAllIssueTypes();                
                GetCurrentUser();

				foreach (IssueType objIssueType in issueTypeArray)
				{
					ListItem listItem = new ListItem( objIssueType.GetName(),(objIssueType.GetIssueTypeId()).ToString() );
					lstIssueType.Items.Add(listItem);
					listItem.Selected = true;
				}
			}
			catch(Dynamsoft.ITA.Framework.ITAException ITAExp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ITAExp.Message);
				this.lblErrMessage.Visible = true;
			}
			catch(System.Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				this.lblErrMessage.Visible = true;
			}	
			finally
			{
				//Close database connection
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}

		/// <summary>
		/// Uses the same comma join and split as GetIssueTypeIdList, but keeps the state names as
		/// strings. Returns null when no state is selected.
		/// </summary>
		private string[] GetStateIdList()
		{
			string [] result = null;
			string strStateIdList = "";
						
			foreach(ListItem item in this.lstState.Items)
			{
				if(item.Selected == true)
				{
					if(strStateIdList != "")
					{
						strStateIdList = strStateIdList + ",";
					}

					strStateIdList = strStateIdList + item.Value;
				}
			}
		
			if(strStateIdList != "")
			{
				string[] array = strStateIdList.Split(',');
				result = new string[array.Length];

				for(int i = 0;i < array.Length; i++)
				{
					result[i] = array[i];
				}
			}
			return result;
		}

		//<summary>
		// Function: InitLstState
		//Description: Load the lstState determined by user-selected issuetypes
		//Parameters:
		//Return:
		//Memo: 
		//</summary>
		private void InitLstState()
		{
			// Rebuilds lstState as the union of the workflow states of the currently selected
			// issue types. The states are deduplicated, sorted and all selected.
			DbProvider objDbProvider = null;
			StringArray arrStringState = new StringArray();	//save states

			try
			{
				// Cleared first because this runs again on every issue type change; without it,
				// the states would be appended a second time.
				lstState.Items.Clear();
				
				//Init database
				objDbProvider = new DbProvider();

				
				//get all states for the selected issueTypes
				int[] result = null;
				// This is null when no issue type is selected, so the foreach below relies on at
				// least one being selected.
				result = GetIssueTypeIdList();

				IList arrList = new ArrayList();	//use to save duplicated states but sorted.Only use to compare.
				
				foreach(int issuetypeId in result)
				{
					//get project's workflow
					Dynamsoft.ITA.Business.WorkflowStates objWorkflowStates = new Dynamsoft.ITA.Business.WorkflowStates(issuetypeId, objDbProvider);
					//issuetype's states
					StringArray arrStrTemp = objWorkflowStates.GetStateValueInIssueType();
					foreach (string sState in arrStrTemp)
					{
						// A linear, case-sensitive search of the states kept so far; i reaching
						// arrList.Count means sState is new. Example: types with {New, Open} and
						// {Open, Closed} keep New, Open, Closed, which SortIList turns into
						// Closed, New, Open.
						int i = 0;
						for (; i < arrList.Count; ++i)
						{
							if (((String)arrList[i]).Equals(sState))
							{
								break;
							}
						}
						
						//Add to arrList
						if (i >= arrList.Count)
						{
							arrList.Add(sState);		//arrList is used to save duplicated states, we need compare duplication here.
							arrStringState.Add(sState);
						}
					}
				}
				
				StringArray arrSortedStringState = this.SortIList(arrStringState);

				foreach (string str in arrSortedStringState)
				{
					ListItem item = new ListItem (str, str);
					lstState.Items.Add(item);
					item.Selected = true;
				}
			}
			catch(Dynamsoft.ITA.Framework.ITAException ITAExp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ITAExp.Message);
				this.lblErrMessage.Visible = true;
			}
			catch(System.Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				this.lblErrMessage.Visible = true;
			}	
			finally
			{
				//Close database connection
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}

		/// <summary>
		/// Copies the items into an array and bubble-sorts them with a case-insensitive compare,
		/// making n passes over n-1 adjacent pairs. For example, open, Closed, active becomes
		/// active, Closed, open. Returns a new StringArray, and an empty input gives an empty one.
		/// </summary>
		private StringArray SortIList(StringArray strArray)
		{
			StringArray tempArray = new StringArray();
			string[] array = new string[strArray.Count];
			int i = 0;
			foreach (string str in strArray)
			{
				array[i] = str;
				i++;
			}

			string temp = "";

			for (int j = 0; j < strArray.Count; ++j)
			{
				for (int k = 0; k < strArray.Count - 1; ++k)
				{
					if (string.Compare(array[k], array[k+1], true) > 0)
					{
						temp = array[k];
						array[k] = array[k+1];
						array[k+1] = temp;
					}
				}
			}

			for (int l = 0; l < array.Length; ++l)
			{
				tempArray.Add(array[l]);
			}

			return tempArray;
		}

		private DateTime GetStartDate()
		{
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
			DateTime startDate = DateTime.Now.Date;

			if(this.ddlStartDate.SelectedValue != "")
			{
				int nStartDate = Convert.ToInt32(this.ddlStartDate.SelectedValue);
				switch((EnumDateTime)nStartDate)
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
						// @today-30 counts back 30 days, not one calendar month.
						startDate = DateTime.Now.AddDays(-30).Date;
						break;
					case EnumDateTime.enumCustomDay:
						if(this.txtStartDate.Value == "")
						{
							// An empty custom start date becomes 1 January of year 1, the earliest
							// DateTime.
							startDate = new DateTime(1,1,1);
						}
						else
						{
							try
							{
								startDate = dateTimeHelper.ParseDate(this.txtStartDate.Value);
							}
							catch(System.Exception)
							{
								// On a bad date, the start stays today and LoadData continues.
								// This message remains unless a later exception replaces it.
								this.lblErrMessage.Text = "Error: invalid start date.";
							}
						}
						break;
	
				}
			}
			return startDate;
			
		}

		/// <summary>
		/// Uses the same presets as GetStartDate, but an empty custom end date means today rather
		/// than the earliest date.
		/// </summary>
		private DateTime GetEndDate()
		{
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
			DateTime endDate = DateTime.Now.Date;
		
			if(this.ddlEndDate.SelectedValue != "")
			{
				int nEndDate = Convert.ToInt32(this.ddlEndDate.SelectedValue);
				switch((EnumDateTime)nEndDate)
				{
					case EnumDateTime.enumToday:
						endDate = DateTime.Now.Date;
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
                        if (this.txtEndDate.Value == "")
						{
							endDate = DateTime.Now.Date;
						}
						else
						{
							try
							{
                                endDate = dateTimeHelper.ParseDate(this.txtEndDate.Value);
							}
							catch(System.Exception)
							{
								// As with the start date, a bad end date leaves today in place and
								// only sets the message.
								this.lblErrMessage.Text = "Error: invalid end date.";
							}
						}
						break;
		
				}
			}
			return endDate;
			
		}

		/// <summary>
		/// Returns the ProjectId query value, or -1 when it is missing, empty, non-numeric or out
		/// of Int32 range.
		/// </summary>
		private int GetProjectId()
		{
			int iProjectId = -1;
			
			if(Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "")
			{
				try
				{
					iProjectId = Convert.ToInt32(Request.QueryString["ProjectId"]);
				}
				catch(System.Exception)
				{
					iProjectId = -1;
				}
			}

			return iProjectId;
		}

		private User GetCurrentUser()
		{
            return AccountController.GetCurrentUser();
		}


		#endregion Load Data

		#region Event Handlers
		//<summary>
		// Function: btnView_Click
		//Description: View Submit button on click event
		//Parameters: sender, e
		//Return:
		//Memo:
		//</summary>
		private void btnView_Click(object sender, System.EventArgs e)
		{
			LoadData();
		}

		private void lstIssueType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// States depend on the selected issue types, so the state list is rebuilt before the
			// grid reloads. The rebuild selects every state again.
			this.InitLstState();
			LoadData();
		}


		//</summary>
		//Function: ddlPerPage_SelectedIndexChanged
		//Description: When ddlPerPage changed,reload
		//Parameter: 
		//Return:
		//Memo: 
		//</summary>
		private void ddlPerPage_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Resets to the first page so the index is not left past the last page when the page
			// size grows.
			this.txtCurrentPageIndex.Text="1";
			LoadData();			
		}

		#endregion Event Handlers

	}
}
