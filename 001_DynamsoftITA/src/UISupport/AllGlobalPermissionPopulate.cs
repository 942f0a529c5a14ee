/*
 * Builds the data for a grid that lists seven fixed global permissions, each with a checkbox. Both
 * GetAllGlobalPermissions overloads create a GridInfo, attach the four headers from
 * GetGridHeaderList, and then fill the rows through the matching LoadValues overload. The overload
 * that takes an assignment id reads that assignment's granted permission types through the stored
 * DbProvider and ticks the matching rows. The parameterless overload never reads the database and
 * leaves every row unticked. The DbProvider given at construction is the only state the class
 * keeps.
 */
using System.Collections;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for AllGlobalPermissionPopulate.
	/// </summary>
	public class AllGlobalPermissionPopulate
	{
		/// <summary>
		/// Database access handed to GlobalPermission. It is used only by the LoadValues overload
		/// that takes an assignment id.
		/// </summary>
		private DbProvider  m_objDbProvider;

		/// <summary>
		/// The provider is stored without a null check, and the parameterless path never touches
		/// it.
		/// </summary>
		public AllGlobalPermissionPopulate(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		
		/// <summary>
		/// The headers must be set before LoadValues runs, because LoadValues only sets the value
		/// list and the footer. LoadValues returns the same GridInfo it receives, so the
		/// reassignment keeps the same object.
		/// </summary>
		public GridInfo GetAllGlobalPermissions(int iGlobalPermissionAssignmentId)
		{
			GridInfo gridInfo = new GridInfo();
			ArrayList headerList = GetGridHeaderList();
			gridInfo.SetHeaderList(headerList);
			gridInfo = LoadValues(gridInfo, iGlobalPermissionAssignmentId);
			return gridInfo;
		}

		public GridInfo GetAllGlobalPermissions()
		{
			GridInfo gridInfo = new GridInfo();
			ArrayList headerList = GetGridHeaderList();
			gridInfo.SetHeaderList(headerList);
			gridInfo = LoadValues(gridInfo);
			return gridInfo;
		}

		/// <summary>
		/// Returns four headers with indices 0 to 3. These match the four slots of each row array
		/// that LoadValues builds: permission type id, checkbox state, name and description.
		/// </summary>
		private ArrayList GetGridHeaderList()
		{
			ArrayList headerList = new ArrayList();
			GridHeader header = null;
			int i;

			i = 0;
			// Column 0 carries the numeric permission type as the row key. It is hidden and has
			// zero absolute width, so it stays with the row without being shown.
			header = new GridHeader(i, "", EnumDisplayFormat.enumPlainText);
			header.SetIsVisible(false);
			header.SetWidth(0, EnumWidthType.enumAbosolute);
			headerList.Add(header);

			// The checkbox column reads the "true" or "false" string that LoadValues puts in slot
			// 1 of each row.
			header = new GridHeader(1, "Choose", EnumDisplayFormat.enumCheckBox);
			// The visible widths 10, 30 and 60 add up to 100. Changing one of them without the
			// others changes that total.
			header.SetWidth(10);
			headerList.Add(header);

			header = new GridHeader(2, "Permission", EnumDisplayFormat.enumPlainText);
			header.SetWidth(30);
			headerList.Add(header);

			header = new GridHeader(3, "Description", EnumDisplayFormat.enumPlainText);
			header.SetWidth(60);
			headerList.Add(header);

			return headerList;
		}

		/// <summary>
		/// Each of the seven blocks below fills the same four-slot row for one permission type. A
		/// new permission needs a block here and one in the other overload at the same position, so
		/// that both grids keep the same row order.
		/// </summary>
		public GridInfo LoadValues(GridInfo objGridInfo, int iGlobalPermissionAssignmentId)
		{
			ArrayList valueList = new ArrayList();

			EnumGlobalPermissionType type;

			// Loads the assignment once. tp_array holds the permission types it grants and is
			// scanned again for every row below.
			GlobalPermission GP = new GlobalPermission(iGlobalPermissionAssignmentId, m_objDbProvider);
			EnumGlobalPermissionTypeArray tp_array = GP.GetGlobalPermissionTypeList();
			
			//Projects 
			string[] strValues = new string[4];
			type = EnumGlobalPermissionType.enumProjectsManagement;
			// Slot 0 is the enum's integer value as text. It feeds the hidden key column.
			strValues[0] = ((int)type).ToString();
			// The row starts unticked, and the loop sets it to "true" if the type appears anywhere
			// in tp_array. The loop has no break, so a duplicate entry just sets "true" again, and
			// an empty tp_array leaves all seven rows "false".
			strValues[1] = "false";
			for (int i=0; i < tp_array.Count; i++)
			{
				if (tp_array.Get(i) == EnumGlobalPermissionType.enumProjectsManagement)
				{
					strValues[1] = "true";
				}
			}
			// The display name and description are looked up in ITAPermission by type, so none of
			// the text shown in the grid is held in this class.
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Users & groups
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumUsersGroupsManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			for (int i=0; i < tp_array.Count; i++)
			{	
				if (tp_array.Get(i) == EnumGlobalPermissionType.enumUsersGroupsManagement)
				{
					strValues[1] = "true";
				}
			}
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Fields
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumFieldsManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			for (int i=0; i < tp_array.Count; i++)
			{	
				if (tp_array.Get(i) == EnumGlobalPermissionType.enumFieldsManagement)
				{
					strValues[1] = "true";
				}
			}
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Project Templates
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumProjectTemplatesManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			for (int i=0; i < tp_array.Count; i++)
			{	
				if (tp_array.Get(i) == EnumGlobalPermissionType.enumProjectTemplatesManagement)
				{
					strValues[1] = "true";
				}
			}
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Global Permission
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumGlobalPermissionManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			for (int i=0; i < tp_array.Count; i++)
			{	
				if (tp_array.Get(i) == EnumGlobalPermissionType.enumGlobalPermissionManagement)
				{
					strValues[1] = "true";
				}
			}
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Global setting
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumSystemSettingManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			for (int i=0; i < tp_array.Count; i++)
			{	
				if (tp_array.Get(i) == EnumGlobalPermissionType.enumSystemSettingManagement)
				{
					strValues[1] = "true";
				}
			}
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Team Queries
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumTeamQueriesManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			for (int i=0; i < tp_array.Count; i++)
			{	
				if (tp_array.Get(i) == EnumGlobalPermissionType.enumTeamQueriesManagement)
				{
					strValues[1] = "true";
				}
			}
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);
			
			objGridInfo.SetValueList(valueList);
			// Paging and the record count are hidden, because both overloads always produce
			// exactly these seven rows.
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(false);
			return objGridInfo;
		}

		/// <summary>
		/// Builds the same seven rows in the same order as the other overload, but with no database
		/// lookup, so slot 1 is "false" in every row.
		/// </summary>
		public GridInfo LoadValues(GridInfo objGridInfo)
		{
			ArrayList valueList = new ArrayList();

			EnumGlobalPermissionType type;

			//Projects 
			string[] strValues = new string[4];
			type = EnumGlobalPermissionType.enumProjectsManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Users & groups
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumUsersGroupsManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Fields
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumFieldsManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Project Templates
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumProjectTemplatesManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Global Permission
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumGlobalPermissionManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Global setting
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumSystemSettingManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);

			//Team Queries
			strValues = new string[4];
			type = EnumGlobalPermissionType.enumTeamQueriesManagement;
			strValues[0] = ((int)type).ToString();
			strValues[1] = "false";
			strValues[2] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermission(type);
			strValues[3] = Dynamsoft.ITA.Framework.ITAPermission.GetGlobalPermissionDescription(type);
			valueList.Add(strValues);
			
			objGridInfo.SetValueList(valueList);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(false);
			return objGridInfo;
		}
	}
}
