/*
 * Shows a per-project distribution chart and grid that count issues grouped by one field on the X
 * axis, optionally split by a second legend field. On the first request Page_Load fills the issue
 * type list, the two field drop-downs, their sort orders and the display types, then calls
 * LoadData. LoadData reads those controls into a ChartInfo, binds the grid from ChartPopulate and
 * embeds an image whose source is the chart URL. On later requests LoadData runs only from the
 * view button, so the posted selections drive the rebuilt chart. Each database step opens its own
 * DbProvider and closes it in a finally block.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for Distribution.
	/// </summary>
	public class Distribution : HomeBasePage
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;

		/// <summary>
		/// Prepended to exception messages before they are HTML-encoded into lblErrMessage.
		/// </summary>
		private string ERRORPREFIX="Error: ";
		
		
		/// controls on hidden field


		#region controls

        protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;

		protected System.Web.UI.WebControls.TextBox txtSortExpression;

			
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;

		protected System.Web.UI.WebControls.ListBox lstIssueType;
		protected System.Web.UI.WebControls.DropDownList ddlField1;
		protected System.Web.UI.WebControls.DropDownList ddlField2;
		protected System.Web.UI.WebControls.DropDownList ddlField1Order;
		protected System.Web.UI.WebControls.DropDownList ddlField2Order;
		protected System.Web.UI.WebControls.DropDownList ddlDisplayType;
        protected System.Web.UI.WebControls.CheckBox chklStyle;
		protected System.Web.UI.WebControls.LinkButton btnView;

		protected System.Web.UI.HtmlControls.HtmlGenericControl divChartDiv;
		protected System.Web.UI.WebControls.TextBox Key;
		/// <summary>
		/// Row holding the 3D style checkbox; it is hidden on first load.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTableRow tdStyle;
		/// <summary>
		/// Receives the rows built by ChartPopulate in LoadData.
		/// </summary>
		protected Dynamsoft.ITA.Framework.ITAGrid grdDataGrid;
		#endregion

		#region page life

		/// <summary>
		/// The home tree is rebuilt on every request, but the controls are filled only on the
		/// first, so selections posted back are not replaced.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			//reset help file
			this.InitHelpLink();	
			
			// The project id comes from the query string and is -1 when it is missing or not a
			// number.
			HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Report_Distribution,GetProjectId(),0,0));		

			if(!IsPostBack)
			{			
				//build combo ,drop down list and else
				this.InitControls();
				
				//load data
				this.LoadData();

				//hide chart style
				tdStyle.Visible=false;
			}
		}

		/// <summary>
		/// Widths are set first, then the issue types and field lists are loaded from the database,
		/// then the fixed sort and display choices are added.
		/// </summary>
		private void InitControls()
		{
			//lst
			lstIssueType.Style.Add("Width","200");
			ddlField1.Style.Add("Width","200");
            ddlField1Order.Style.Add("Width", "200");
            ddlField2.Style.Add("Width", "200");
            ddlField2Order.Style.Add("Width", "200");
            ddlDisplayType.Style.Add("Width", "200");

			//issue type	
			this.InitLstIssueType();
			
			//field1
			this.InitDdlField();
			
			//ddl order
			ddlField1Order.Items.Add(new ListItem(" ",((int)(EnumSortType.enumNone)).ToString()));
			// Values are the integer form of EnumSortType, which LoadData casts back.
			ddlField1Order.Items.Add(new ListItem("Ascending",((int)(EnumSortType.enumAsc)).ToString()));
			ddlField1Order.Items.Add(new ListItem("Descending",((int)(EnumSortType.enumDesc)).ToString()));

			ddlField2Order.Items.Add(new ListItem(" ",((int)(EnumSortType.enumNone)).ToString()));
			ddlField2Order.Items.Add(new ListItem("Ascending",((int)(EnumSortType.enumAsc)).ToString()));
			ddlField2Order.Items.Add(new ListItem("Descending",((int)(EnumSortType.enumDesc)).ToString()));
	
			//chart type
			ddlDisplayType.Items.Add(new ListItem("Pie",((int)(EnumDisplayType.enumPie)).ToString()));
			// Display type values are cast back to EnumDisplayType in LoadData.
			ddlDisplayType.Items.Add(new ListItem("Bar",((int)(EnumDisplayType.enumBar)).ToString()));
			ddlDisplayType.Items.Add(new ListItem("Stacked Bar",((int)(EnumDisplayType.enumStackedBar)).ToString()));

		}
		
		/// <summary>
		/// Fills both field drop-downs from the project's report filter fields. ddlField1
		/// preselects the title field; ddlField2 starts with a blank "0" entry selected. Errors go
		/// to the label and leave the lists partly filled.
		/// </summary>
		private void InitDdlField()
		{
			DbProvider objDbProvider=null ;
			FieldArray arrObject=new FieldArray();
			try
			{
				objDbProvider=new DbProvider();

				//get collection from pm
				Project objProject=new Project(GetProjectId(),objDbProvider);			

				arrObject=objProject.GetFieldsWhichUsedAsReportFilterField();
			
				//init combo box filter field

                ListItem newItem;

				foreach (Field iterField in arrObject)
				{
                    newItem = new ListItem(iterField.GetFieldName(), iterField.GetFieldId().ToString());
                    ddlField1.Items.Add(newItem);
                    // If the title field is not among the fields, no item is marked and the
                    // drop-down falls back to its first item.
                    if (iterField.GetFieldId() == (int)EnumSystemAndCommonField.enumTitle)
                    {
                        newItem.Selected = true;
                    }
				}

                {
                    // The blank entry comes first, so by default no second field is chosen and
                    // LoadData receives "0".
                    ListItem newItem1 = new ListItem("", "0");
                    ddlField2.Items.Add(newItem1);
                    newItem1.Selected = true;

                    foreach (Field iterField in arrObject)
                    {
                        ddlField2.Items.Add(new ListItem(iterField.GetFieldName(), iterField.GetFieldId().ToString()));
                    }
                }
			}
			catch(Exception objerr)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objerr.Message);
				lblErrMessage.Visible=true;
			}
			finally
			{			
				// Closes the connection even when loading the fields threw.
				if(objDbProvider!=null)
					objDbProvider.CloseConnection();
			}
		}

		#endregion

		#region stuff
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
			btnView.Click+=new EventHandler ( btnView_Click );
			this.Load += new System.EventHandler(this.Page_Load);
		}		

		#endregion
	
		/// <summary>
		/// Validates that the two field choices differ, builds a ChartInfo from the controls, then
		/// binds the grid and writes the chart image. On any failure the message is shown and both
		/// grid and chart are hidden.
		/// </summary>
		private void LoadData()
		{
			DbProvider objDbProvider=null;
			ChartInfo objChartInfo=new ChartInfo();

			try
			{			

				// For example, choosing the same field id 5 in both lists stops here with an
				// error. If ddlField1 has no items its SelectedValue is "" and Convert.ToInt32
				// throws, which the general catch reports.
				if ( Convert.ToInt32(ddlField1.SelectedValue)==Convert.ToInt32(ddlField2.SelectedValue))
				{
					lblErrMessage.Text = HttpUtility.HtmlEncode("Error: field 2(Legend) field should be different from field 1(X axis) field.");
					this.grdDataGrid.Visible=false;
					this.divChartDiv.Visible=false;
					return;
				}

				// Clears an earlier validation message once the selections are valid.
				lblErrMessage.Text = "";


				//build chart info
				objChartInfo.IssueTypeIdList=GetIssueTypeIdList();
				if(chklStyle.Checked)
					objChartInfo.Is3D=true;
				else
					objChartInfo.Is3D=false;

				objChartInfo.ProjectId=GetProjectId();
				objChartInfo.ChartDisplayType=(EnumDisplayType)(Convert.ToInt32(ddlDisplayType.SelectedValue) );

				// The Y axis does not depend on user input: it is always a count, with field id 1.
				objChartInfo.VerticalAxisY_FieldId =1;		
				objChartInfo.VerticalAxisY_Function=EnumChartFunction.enumCount;

				objChartInfo.HorizontalAxisX_FieldId=Convert.ToInt32(ddlField1.SelectedValue);
				objChartInfo.HorizontalAxisX_SortType=(EnumSortType)(Convert.ToInt32(ddlField1Order.SelectedValue) );
				
				// The legend field and its sort are set only when the second field value is not
				// -1.
				if(Convert.ToInt32(ddlField2.SelectedValue)!=-1)
				{				
					objChartInfo.Legends_fieldId1=Convert.ToInt32(ddlField2.SelectedValue);
					objChartInfo.Legends_fieldId1_SortType=(EnumSortType)(Convert.ToInt32(ddlField2Order.SelectedValue) );
				}		
		
				//grid data column
				int [] intColumnIndexToProperty;	
				// Maps grid columns 0 to 3 to the data source positions: picture, the two legend
				// fields and the series.
				intColumnIndexToProperty=new int[4];
				intColumnIndexToProperty[0]=(int)EnumDataSourcePosition.Picture;	
				intColumnIndexToProperty[1]=(int)EnumDataSourcePosition.Legends_fieldId1;
				intColumnIndexToProperty[2]=(int)EnumDataSourcePosition.Legends_fieldId2;
				intColumnIndexToProperty[3]=(int)EnumDataSourcePosition.Series;	

				objChartInfo.ColumnIndexToProperty=intColumnIndexToProperty;
			
				objDbProvider=new DbProvider();			
				

				//axis x name
				if(ddlField1.SelectedValue != "")
				{
					// Loads the chosen field so its name labels the X axis.
					Field objField=new Field (Convert.ToInt32(ddlField1.SelectedValue), objDbProvider);
					objChartInfo.AxisLabelsX =objField.GetFieldName();
				}
				else
					objChartInfo.AxisLabelsX ="";
				
                objChartInfo.AxisLabelsY = "Count";
			 
				Project objProject=new Project(GetProjectId(), objDbProvider);
				objChartInfo.ChartTitle="";

                // The project name is HTML-encoded because it goes into the page title.
                lblPageTitle.Text = "Distribution Chart of Project \"" + HttpUtility.HtmlEncode(objProject.GetName()) + "\"";
				
				//init grid
				ChartPopulate objChartPopulate=new ChartPopulate (objDbProvider);							
				// The grid is bound before the image is written, and both use the same ChartInfo.
				this.grdDataGrid.Source=objChartPopulate.GetChartGrid(objChartInfo);

				//init chart
				this.divChartDiv.InnerHtml = string.Format("<IMG id='drawChartId' src='{0}' runat='server'>",objChartInfo.GetUrl());

				//visible

				this.grdDataGrid.Visible=true;
				this.divChartDiv.Visible=true;
							
			}
			catch(ITAException objItaError)
			{
                // ITA errors and other exceptions are handled the same way here.
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objItaError.Message);
				this.grdDataGrid.Visible=false;
				this.divChartDiv.Visible=false;
			}
			catch(Exception objErr)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objErr.Message);
				this.grdDataGrid.Visible=false;
				this.divChartDiv.Visible=false;
			}
			finally
			{
				if(objDbProvider!=null)
					objDbProvider.CloseConnection();	
			}


		}
		
		/// <summary>
		/// Collects the values of the selected issue types into a comma-joined string, then splits
		/// it back into integers. Example: items 3 and 7 selected gives "3,7", then [3, 7]. With
		/// nothing selected it returns null, not an empty array.
		/// </summary>
		private int []GetIssueTypeIdList()
		{
			int [] intIssueIdList=null;
			string strKeyList="";

			//extract issue type from list box			
			foreach (ListItem liItem in lstIssueType.Items)
			{
				if(liItem.Selected)
				{
					if (strKeyList!="")
						strKeyList+=",";

					strKeyList+=liItem.Value;
				}
			}

			//change to int array
			if(strKeyList!="")
			{
				string[] arrKeys=strKeyList.Split(',');
				intIssueIdList=new int[arrKeys.Length];
				for(int i=0;i<arrKeys.Length;i++)
				{
					intIssueIdList[i]=Convert.ToInt32(arrKeys[i]);
				}
			}

			return intIssueIdList;
		}
		
		/// <summary>
		/// Adds every issue type of the project and marks each one selected, so the first chart
		/// covers all types.
		/// </summary>
		private void InitLstIssueType()
		{
			DbProvider objDbProvider=null ;
			IssueTypeArray arrObject;
			try
			{
				objDbProvider=new DbProvider();

				//get collection from pm
				Project objProject=new Project(GetProjectId(),objDbProvider);
				IssueTypes objIssueTypeManager=objProject.GetIssueTypes();

				arrObject=  objIssueTypeManager.GetAllIssueTypes();

				//init combo box filter field
				User objUser=this.GetCurrentUser();

				ListItem newItem;
				foreach (IssueType iterIssueType in arrObject)
				{
                    newItem = new ListItem(iterIssueType.GetName(), iterIssueType.GetIssueTypeId().ToString());
                    lstIssueType.Items.Add(newItem);
					newItem.Selected=true;
				}
			}
			catch(ITAException objItaError)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objItaError.Message);
				lblErrMessage.Visible=true;
			}
			catch(Exception objerr)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objerr.Message);
				lblErrMessage.Visible=true;
			}
			finally
			{			
				if(objDbProvider!=null)
					objDbProvider.CloseConnection();
			}
		}

		/// <summary>
		/// Returns -1 when ProjectId is absent, empty or not an integer. For example "12" gives 12
		/// and "abc" gives -1.
		/// </summary>
		private int GetProjectId()
		{
			int iProjectId=-1;					

			if(Request.QueryString["ProjectId"]!=null && Request.QueryString["ProjectId"]!="")
			{
				try 
				{
					iProjectId=Convert.ToInt32(Request.QueryString["ProjectId"]);
				}
				catch(Exception)
				{
					iProjectId=-1;
				}
			}			

			return iProjectId;
		}
		private User GetCurrentUser()
		{
			return AccountController.GetCurrentUser();
		}


        /// <summary>
        /// Reruns LoadData with the selections posted from the form.
        /// </summary>
        private void btnView_Click(object sender, EventArgs e)
        {
            this.LoadData();
        }
		
        private void ddlField2_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
   
	}

}
