/*
 * Builds the grid data for a project permission picker with a hidden value column, a checkbox
 * column, a name column and a description column. Each public entry point first sets the column
 * headers and then passes the same GridInfo to a LoadValues overload, which adds one row per
 * permission type and returns that object. The overload that takes an id loads the saved
 * permissions through ProjectPermission and the held DbProvider, and checks the rows whose type is
 * in that saved list. The other overload gives every row an unchecked box and does not touch the
 * database.
 */
using System;
using System.Collections;
using Dynamsoft.ITA.Framework;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Class name : ProjectPermissionEnumPopulate
	/// function description : this class is for projectPermission
	/// version : ITA V1.0.1.
	/// </summary>
	public class ProjectPermissionEnumPopulate
	{
		/// <summary>
		/// Connection handed to every ProjectPermission this class creates. The class never opens
		/// or closes it, so the caller owns its lifetime.
		/// </summary>
		private DbProvider m_objDbProvider;

		/// <summary>
		/// ProjectPermissionEnumPopulate constructor
		/// </summary>
		/// <param name="objDbProvider">the dbprovider</param>
		public ProjectPermissionEnumPopulate(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		
		/// <summary>
		/// Get enum project permissions by project permission id
		/// </summary>
		/// <param name="iProjectPermissionId">the project permission id</param>
		/// <returns>the gridinfo</returns>
		public GridInfo GetEnumProjectPermissions(int iProjectPermissionId)
		{
			GridInfo objGridInfo = new GridInfo();
			
			// Headers go on before the values so the returned grid carries both. LoadValues fills
			// this same GridInfo and returns it.
			ArrayList arrHeaderList = GetGridHeaderList();
			objGridInfo.SetHeaderList(arrHeaderList);
			objGridInfo = LoadValues(objGridInfo,iProjectPermissionId);

			return objGridInfo;
		}

		/// <summary>
		/// Get enum project permissions
		/// </summary>
        /// <returns>the gridinfo</returns>
		public GridInfo GetEnumProjectPermissions()
		{
			GridInfo objGridInfo = new GridInfo();
			
			// The grid has the same shape as in the other overload, but no saved permissions are
			// read, so every row starts unchecked.
			ArrayList arrHeaderList = GetGridHeaderList();
			objGridInfo.SetHeaderList(arrHeaderList);
			objGridInfo = LoadValues(objGridInfo);

			return objGridInfo;
		}

		/// <summary>
		/// Get grid headerlist
		/// </summary>
		/// <returns>arraylist</returns>
		private ArrayList GetGridHeaderList()
		{
			// Column 0 is hidden and has zero absolute width. It holds each row's numeric
			// permission value, which is slot 0 of the records LoadValues builds.
			ArrayList arrHeaderList = new ArrayList();
			GridHeader objGridHeader = null;
			int iColIndex = 0;

			objGridHeader = new GridHeader(iColIndex, "",EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0,EnumWidthType.enumAbosolute);
			arrHeaderList.Add(objGridHeader);

			// Header indexes match the record slots written by LoadValues: 1 is the checkbox
			// state, 2 is the name and 3 is the description. The widths 10, 30 and 60 add up to
			// 100.
			objGridHeader = new GridHeader(1 , "Choose",EnumDisplayFormat.enumCheckBox);
			objGridHeader.SetWidth(10);
			arrHeaderList.Add(objGridHeader);

			objGridHeader = new GridHeader(2,"Permission",EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(30);
			arrHeaderList.Add(objGridHeader);

			objGridHeader = new GridHeader(3, "Description", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(60);
			arrHeaderList.Add(objGridHeader);		

			return arrHeaderList;
		}

		/// <summary>
		/// Load values
		/// </summary>
		/// <param name="objGridInfo">the grid info</param>
		/// <param name="iProjectPermission">the project permission id</param>
		/// <returns>the grid info</returns>
		public GridInfo LoadValues(GridInfo objGridInfo,int iProjectPermission)
		{
			ArrayList arrValueList = new ArrayList();

			EnumProjectPermissionType eProjectPermissionType;

			// Loads the saved permission set for this id through the held provider. Any exception
			// from that load is not caught here and reaches the caller.
			ProjectPermission projectPermission = new ProjectPermission(iProjectPermission,m_objDbProvider);

			EnumProjectPermissionTypeArray permissionArray = projectPermission.GetProjectPermissionTypeList();
			// Each row is a four-slot string record: the numeric enum value, "true" or "false" for
			// the checkbox, and the display name and description from ITAPermission. Rows always
			// come in the fixed order below, not in the order of the saved list.
			string[] strValueRecord = new String[4];
            eProjectPermissionType = EnumProjectPermissionType.enumManageProject;
            strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			// A linear scan of the saved list checks the box if the type appears at least once.
			// Duplicates change nothing, and an empty list leaves the box "false". Example: a
			// saved list of ViewIssues and EditIssues checks only the second and third rows.
			for(int i = 0;i < permissionArray.Count;i ++)
			{
				if(permissionArray.Get(i) == EnumProjectPermissionType.enumManageProject)
				{
					strValueRecord[1] = "true";
				}
			}
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] = ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);

			strValueRecord = new String[4];
			eProjectPermissionType = EnumProjectPermissionType.enumViewIssues;
			strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			for (int i = 0; i < permissionArray.Count; i++)
			{
				if (permissionArray.Get(i) == EnumProjectPermissionType.enumViewIssues)
				{
					strValueRecord[1] = "true";
				}
			}
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] =ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);

			strValueRecord = new String[4];
			eProjectPermissionType = EnumProjectPermissionType.enumEditIssues;
			strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			for (int i = 0; i < permissionArray.Count; i++)
			{
				if (permissionArray.Get(i) == EnumProjectPermissionType.enumEditIssues)
				{
					strValueRecord[1] = "true";
				}
			}
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] = ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);

			strValueRecord = new String[4];
			eProjectPermissionType = EnumProjectPermissionType.enumDeleteIssues;
			strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			for(int i = 0;i < permissionArray.Count;i ++)
			{
				if(permissionArray.Get(i) == EnumProjectPermissionType.enumDeleteIssues)
				{
					strValueRecord[1] = "true";
				}
			}
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] = ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);
			
			strValueRecord = new String[4];
			eProjectPermissionType = EnumProjectPermissionType.enumManageTeamQueries;
			strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			for(int i = 0;i < permissionArray.Count;i ++)
			{
				if(permissionArray.Get(i) == EnumProjectPermissionType.enumManageTeamQueries)
				{
					strValueRecord[1] = "true";
				}
			}
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] =ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);

			// Saved types other than these five produce no row. The footer's page and record
			// display is hidden because the list always has exactly five rows.
			objGridInfo.SetValueList(arrValueList);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(false);
			return objGridInfo;
		}

		/// <summary>
		/// Load values
		/// </summary>
		/// <param name="objGridInfo">the grid info</param>
		/// <returns>the grid info</returns>
		public GridInfo LoadValues(GridInfo objGridInfo)
		{
			ArrayList arrValueList = new ArrayList();

			EnumProjectPermissionType eProjectPermissionType;
			
			// Same five rows, in the same order, as the overload that takes an id. The checkbox
			// slot is fixed at "false" and no permissions are loaded.
			string[] strValueRecord = new String[4];
			eProjectPermissionType = EnumProjectPermissionType.enumManageProject;
			strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] =ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);

			strValueRecord = new String[4];
			eProjectPermissionType = EnumProjectPermissionType.enumViewIssues;
			strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] = ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);

			strValueRecord = new String[4];
			eProjectPermissionType = EnumProjectPermissionType.enumEditIssues;
			strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] = ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);

			strValueRecord = new String[4];
			eProjectPermissionType = EnumProjectPermissionType.enumDeleteIssues;
			strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] = ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);

			
			strValueRecord = new String[4];
			eProjectPermissionType = EnumProjectPermissionType.enumManageTeamQueries;
			strValueRecord[0] = ((int)eProjectPermissionType).ToString();
			strValueRecord[1] = "false";
			strValueRecord[2] = ITAPermission.GetProjectPermission(eProjectPermissionType);
			strValueRecord[3] = ITAPermission.GetProjectPermissionDescription(eProjectPermissionType);
			arrValueList.Add(strValueRecord);
		
			objGridInfo.SetValueList(arrValueList);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(false);
			return objGridInfo;
		}
	}
}
