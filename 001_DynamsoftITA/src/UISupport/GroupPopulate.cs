/*
 * Builds the group list grid as a header list plus one string row per group. GetGroups starts from
 * sort column 1 ascending and lets PopulatePublic.DoSortForGrid change both through ref from the
 * sort string. It then builds the headers and calls LoadValues to fill, sort and count the rows.
 * Row positions follow header order: 0 is the hidden group id, 1 the name, 2 the description, and
 * 3 to 5 hold the "1"/"0" flags for the Members, Edit and Delete image columns, whose control
 * indexes are 3, 4 and 5.
 */
using System;
using System.Data.SqlClient;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using System.Collections;

namespace Dynamsoft.ITA.UISupport
{
	public class GroupPopulate
	{
		private User m_objCurrentUser;
		private DbProvider m_objDbProvider;

		public GroupPopulate(User objCurrentUser,DbProvider objDbProvider)
		{
			m_objCurrentUser = objCurrentUser;
			m_objDbProvider  = objDbProvider;
		}

		public GridInfo GetGroups(string strSortInfo)
		{
			GridInfo objGridInfo  = new GridInfo();
			
			// Used when the sort string does not change it through ref.
			int iSortColumnIndex = 1;
			EnumSortType enumSortType = EnumSortType.enumAsc;
			PopulatePublic.DoSortForGrid(strSortInfo, 
				ref iSortColumnIndex, ref enumSortType);

			objGridInfo.SetSortColumnIndex(iSortColumnIndex.ToString());

			ArrayList alGridHeader = this.GetGridHeaderList(enumSortType);
			objGridInfo.SetHeaderList(alGridHeader);
				
			objGridInfo = this.LoadValues(objGridInfo, iSortColumnIndex, enumSortType);

			return objGridInfo;
		}

		//-------------------------------------------------------------------//
		private ArrayList GetGridHeaderList(EnumSortType enumSortType)
		{
			ArrayList alGridHeader = new ArrayList();
			GridHeader objGridHeader = null;

			int iIndex = 0 ;
			// Column 0 is hidden and zero-width; iIndex 0 is also appended to each link's URL
			// parameters, e.g. "GroupId,0".
			objGridHeader = new GridHeader(iIndex,"",EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0,EnumWidthType.enumAbosolute);
			alGridHeader.Add(objGridHeader);

			objGridHeader = new GridHeader(1, "Name", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(30);
			objGridHeader.SetSortType(enumSortType);
			// Replaces the caption copied by the short constructor with the column's position.
			objGridHeader.SetColumnName("1");
			alGridHeader.Add(objGridHeader);

			objGridHeader = new GridHeader(2,  "Description", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(40);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("2");
			alGridHeader.Add(objGridHeader);
			
			objGridHeader = new ImageGridHeader("Members",  
				"../GroupManage/GroupMembers.aspx", 
                "ViewGroupId," + iIndex, 
				PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,3);
			alGridHeader.Add(objGridHeader);
							
			objGridHeader = new ImageGridHeader("Edit",  
				"../GroupManage/GroupEdit.aspx", 
				"ModifyGroupId," + iIndex, 
				PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,4);
			alGridHeader.Add(objGridHeader);

			objGridHeader = new ImageGridHeader("Delete",  
				"../GroupManage/GroupDelete.aspx", 
				"GroupId," + iIndex, PopulatePublic.GetImageUrl(EnumImageName.enumDelete),5,5);
			alGridHeader.Add(objGridHeader);
	
			return alGridHeader;
		}

		/// <summary>
		/// 加载数据，并做排序。
		/// </summary>
		public GridInfo LoadValues( GridInfo objGridInfo, int iSortColumnIndex, EnumSortType enumSortType )
		{
            ArrayList alDataResultSet = new ArrayList();

			int iTotalRecords = 0 ;
		
			Groups groups = new Groups(m_objDbProvider);
			IList list = groups.GetAllGroups();
			iTotalRecords = list.Count;
			
			for (int i=0; i<iTotalRecords; i++)
			{
				Group objGroup = (Group)list[i];
				
				AssertHelper.AssertNotNull(objGroup,"Group objGroup");

				// Six slots, one per header in GetGridHeaderList.
				String[] strValues = new String[6];
				strValues[0] = objGroup.GetGroupId().ToString();
				strValues[1] = objGroup.GetName();
				strValues[2] = objGroup.GetDescription();
				
				// Edit flag , the default value is TRUE.
				strValues[3] = "1" ;
				strValues[4] = "1" ;
				strValues[5] = "1" ;

				// The Everyone and Administrators Group cann't edit and delete .
				if (objGroup.GetName() == "Everyone")
					strValues[3] = "0" ;

				// Everyone ends with all three flags "0" (Members is cleared just above), while
				// Administrators keep Members at "1" but lose Edit and Delete. The name match is
				// exact and case-sensitive.
				if (objGroup.GetName() == "Administrators" || objGroup.GetName() == "Everyone")
				{	
					strValues[4] = "0" ;					
					strValues[5] = "0" ;	
				}

				alDataResultSet.Add(strValues);
			}

            // Rows are sorted only after all are built, and the footer total is the full group
            // count.
            alDataResultSet = PopulatePublic.SortData(alDataResultSet, iSortColumnIndex, enumSortType);
			objGridInfo.SetValueList(alDataResultSet);
		
			objGridInfo.GetFooter().SetTotalRecords(iTotalRecords);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

			return objGridInfo;
		}
	}
}
