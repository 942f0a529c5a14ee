using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for StatePopulate.
	/// </summary>
	public class StatePopulate
	{
		private User m_objCurrentUser;
		private int m_iIssueTypeId;
		private DbProvider m_objDbProvider;

		/// <summary>
		///  constructor function.
		/// </summary>
		/// <param name="objCurrentUser">Current user.</param>
		/// <param name="iIssueTypeId">Current issue type id.</param>
		public StatePopulate(User objCurrentUser, int iIssueTypeId, DbProvider objDbProvider)
		{
			// Only the DbProvider is checked; the user may be passed as null.
			AssertHelper.Assert(objDbProvider!=null, "DbProvider cannot be null.");
			m_objCurrentUser = objCurrentUser;
			m_objDbProvider = objDbProvider;
			m_iIssueTypeId = iIssueTypeId;
		}

		/// <summary>
		/// Get grid info of all states for html table.
		/// </summary>
		/// <param name="strSortInfo">a string as "Name, desc".</param>
		/// <returns>a GridInfo object.</returns>
		public GridInfo GetStates(string strSortInfo)
		{
			GridInfo objGridInfo = new GridInfo();

			// Column 1 (state name) is the default sort when the sort string gives none.
			int iSortColumIndex = 1;//default sort colum init as num 1.
			EnumSortType enumSortType = EnumSortType.enumAsc;

			PopulatePublic.DoSortForGrid(strSortInfo,ref iSortColumIndex,ref enumSortType);
			objGridInfo.SetSortColumnIndex(iSortColumIndex.ToString());

			ArrayList headerList = GetGridHeaderList(enumSortType);
			objGridInfo.SetHeaderList(headerList);

			objGridInfo = LoadValues(objGridInfo,iSortColumIndex,enumSortType);

			return objGridInfo;
		}

		/// <summary>
		/// Get grid headers configuration information  for a state grid.
		/// </summary>
		/// <param name="enumSortType"> indicater a asc or desc </param>
		/// <returns>a arraylist of grid header configuration items. </returns>
		private ArrayList GetGridHeaderList(EnumSortType enumSortType)
		{
			ArrayList headerList = new ArrayList();
			GridHeader gridHeader;
			int col=0;

			//Hidden column
			gridHeader= new GridHeader(col,"",EnumDisplayFormat.enumPlainText);
			gridHeader.SetIsVisible(false);
			gridHeader.SetWidth(0,EnumWidthType.enumAbosolute);
			headerList.Add(gridHeader);

			gridHeader= new GridHeader(1,"State",EnumDisplayFormat.enumPlainText);
			gridHeader.SetWidth(60);
			gridHeader.SetSortType(enumSortType);
			gridHeader.SetColumnName("1");
			headerList.Add(gridHeader);

			// The link passes StateId from column 0, since col is still 0 here.
			gridHeader = new ImageGridHeader("Edit",
				"StateEdit.aspx",
				"StateId, " + col.ToString(),
				PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),
				5,		
				2);
			headerList.Add( gridHeader );

			gridHeader = new ImageGridHeader("Delete",
				"StateDelete.aspx",
				"StateId, " + col.ToString(),
				PopulatePublic.GetImageUrl(EnumImageName.enumDelete),
				5,		
				3);
			headerList.Add( gridHeader );

			return headerList;

		}


		/// <summary>
		/// load state info to 2-demension string ArrayList object.
		/// </summary>
		/// <param name="objGridInfo"> a specified GridInfo type object.</param>
		/// <param name="iSortColumIndex"> sort colume.</param>
		/// <param name="enumSortType"> sort type.</param>
		/// <returns> return a GridInfo object.</returns>
		public  GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
		{
			ArrayList valueList = new ArrayList();
			int iSum=0;

			WorkflowStates objWorkflowStates = new WorkflowStates(this.m_iIssueTypeId, this.m_objDbProvider);
			IList workflowStates = objWorkflowStates.GetAllWorkflowStatesInIssueType();
			iSum = workflowStates.Count;
			for(int i=0; i<iSum; i++)
			{
				WorkflowState workflowState = (WorkflowState)workflowStates[i];
				AssertHelper.Assert(workflowState!=null, "The state cannot be null in StateList.");
				// Four values per row: id, name, and "1" flags in columns 2 and 3, which the Edit
				// and Delete image headers point at.
				string[] values = new string[4];
				values[0] = workflowState.GetWorkflowStateId().ToString();
				values[1] = workflowState.GetStateName();				
				values[2] = "1";
				values[3] = "1";
				valueList.Add(values);
			}
			// Rows are sorted after loading, so the order from the database does not matter.
			valueList = PopulatePublic.SortData(valueList,iSortColumIndex,enumSortType);
			objGridInfo.SetValueList(valueList);

			// The total is the count before sorting; an issue type with no states gives an empty
			// grid with total 0.
			objGridInfo.GetFooter().SetTotalRecords(iSum);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
			return objGridInfo;
		}
	}
}
