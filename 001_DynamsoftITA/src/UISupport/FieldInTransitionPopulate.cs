using System;
using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for FieldInTransitionPopulate.
	/// </summary>
	public class FieldInTransitionPopulate
	{
		private User m_objCurrentUser;
		private int m_iIssueTypeId;
		private int m_iTransitionId;
		private DbProvider m_objDbProvider;
		
		/// <summary>
		///  constructor function.
		/// </summary>
		/// <param name="objCurrentUser">Current user.</param>
		/// <param name="iIssueTypeId">Current issue type id.</param>
		public FieldInTransitionPopulate(User objCurrentUser, int iIssueTypeId, int iTransitionId, DbProvider objDbProvider)
		{
			// Only the DbProvider is checked; the user may be passed as null.
			AssertHelper.Assert(objDbProvider!=null, "DbProvider cannot be null.");
			m_objCurrentUser = objCurrentUser;
			m_objDbProvider = objDbProvider;
			m_iIssueTypeId = iIssueTypeId;
			m_iTransitionId = iTransitionId;
		}

		/// <summary>
		/// Get grid info of all fields in transition for html table.
		/// </summary>
		/// <param name="strSortInfo">a string as "Name, desc".</param>
		/// <returns>a GridInfo object.</returns>
		public GridInfo GetFieldsInTransition(string strSortInfo)
		{
			GridInfo objGridInfo = new GridInfo();

			// Column 1 (field name) is the default sort when the sort string gives none.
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
		/// Get grid headers configuration information  for a field in transition grid.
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

			gridHeader= new GridHeader(1,"Name",EnumDisplayFormat.enumPlainText);
			gridHeader.SetWidth(45);
			gridHeader.SetSortType(enumSortType);
			gridHeader.SetColumnName("1");
			headerList.Add(gridHeader);

			gridHeader= new GridHeader(2,"Data Type",EnumDisplayFormat.enumPlainText);
			gridHeader.SetWidth(45);
			gridHeader.SetSortType(enumSortType);
			gridHeader.SetColumnName("2");
			headerList.Add(gridHeader);

			// The link parameters are "name, column" pairs split by "|": FieldConfigurationId from
			// column 0 and IsFromIssueType from column 5.
			gridHeader = new ImageGridHeader("Field Rules Configure",
				"FieldRuleList.aspx",
				"FieldConfigurationId, " + col.ToString() + "|IsFromIssueType," + 5,
				PopulatePublic.GetImageUrl(EnumImageName.enumConfigure),
				5,
				3);
			headerList.Add( gridHeader );

			// The Delete link takes the same parameters as the Configure link, with its flag in
			// column 4.
			gridHeader = new ImageGridHeader("Delete",
				"FieldRemove.aspx",
				"FieldConfigurationId, " + col.ToString() + "|IsFromIssueType," + 5,
				PopulatePublic.GetImageUrl(EnumImageName.enumDelete),
				5,		
				4);
			headerList.Add( gridHeader );

			return headerList;

		}


		/// <summary>
		/// load field in transition info to 2-demension string ArrayList object.
		/// </summary>
		/// <param name="objGridInfo"> a specified GridInfo type object.</param>
		/// <param name="iSortColumIndex"> sort colume.</param>
		/// <param name="enumSortType"> sort type.</param>
		/// <returns> return a GridInfo object.</returns>
		public  GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
		{
			ArrayList valueList = new ArrayList();
			int iSum=0;

			FieldsInTransition objFieldsInTransition = new FieldsInTransition(this.m_iTransitionId, this.m_iIssueTypeId, this.m_objDbProvider);
			IList fieldsInTransition = objFieldsInTransition.GetAllFieldsInTransition();
			iSum = fieldsInTransition.Count;
			for(int i=0; i<iSum; i++)
			{
				FieldInTransition fieldInTransition = (FieldInTransition)fieldsInTransition[i];
				AssertHelper.Assert(fieldInTransition!=null, "the FieldInTransition cannot be null in FieldInTransitionList.");
				// Nine slots are allocated but only 0 to 5 are filled; the rest stay null.
				string[] values = new string[9];
				values[0] = fieldInTransition.GetFieldConfigurationId().ToString();
				values[1] = fieldInTransition.GetField().GetFieldName();
				values[2] = fieldInTransition.GetField().EnumFieldDataTypeToString();
				// Column 3 is "1" only for fields that accept rules, so the Configure image header
				// reads its flag from there.
				if ( fieldInTransition.GetField().GetCanAddRules() )
				{
					values[3] = "1";
				}
				else
				{
					values[3] = "0";
				}
				// Column 4 is always "1", so every row shows Delete; column 5 is always "0" and is
				// sent as IsFromIssueType.
				values[4] = "1";
				values[5] = "0";
				valueList.Add(values);
			}
			valueList = PopulatePublic.SortData(valueList,iSortColumIndex,enumSortType);
			objGridInfo.SetValueList(valueList);

			// The total is the number of fields loaded; a transition with no fields gives an empty
			// grid with total 0.
			objGridInfo.GetFooter().SetTotalRecords(iSum);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
			return objGridInfo;
		}
	}
}
