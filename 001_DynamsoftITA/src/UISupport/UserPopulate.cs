/*
 * Builds the grid model for the member users of one group. GetUsers resolves the sort column and
 * direction and sets up the column headers, then LoadValues fills one string row per user, sorts
 * the rows and sets the footer total. Row slots line up with header indexes: 0 for the hidden user
 * id, 1 to 3 for name, email and active flag, and 4 to 7 for the four image-button columns.
 */
#region Using directives

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using System.Collections;
#endregion

namespace Dynamsoft.ITA.UISupport
{
	public class UserPopulate
	{
		private User m_objCurrentUser;
		private DbProvider m_objDbProvider;

		public UserPopulate(User objCurrentUser,DbProvider objDbProvider)
		{
			m_objCurrentUser = objCurrentUser;
			m_objDbProvider = objDbProvider;
		}
		public GridInfo GetUsers(int iGroupId, string strSortInfo)
		{
			GridInfo objGridInfo = new GridInfo();

			// The defaults are column 1 ascending; DoSortForGrid receives both by ref and may
			// replace them from strSortInfo before they are used.
			int iSortedColumnIndex = 1;
			EnumSortType enumSortType = EnumSortType.enumAsc;

			PopulatePublic.DoSortForGrid(strSortInfo, ref iSortedColumnIndex, ref enumSortType);
			objGridInfo.SetSortColumnIndex(iSortedColumnIndex.ToString());

			ArrayList arrHeaderList = this.GetGridHeaderList(enumSortType);
			objGridInfo.SetHeaderList(arrHeaderList);				

			objGridInfo = LoadValues(objGridInfo, iGroupId,iSortedColumnIndex,enumSortType);

			return objGridInfo;
		}
		private ArrayList GetGridHeaderList(EnumSortType enumSortType)
		{
			ArrayList arrHeaderList = new ArrayList();
			GridHeader objGridHeader = null;

			// iUserId is never changed, so each button header's parameter text ends in ",0", as in
			// "ViewUserId,0".
			int iUserId = 0;
			objGridHeader = new GridHeader(0, "", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
			arrHeaderList.Add(objGridHeader);  //id column,invisible
	
			objGridHeader = new GridHeader(1, "User Name", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(30);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("1");
			arrHeaderList.Add(objGridHeader); // User Name
			
			objGridHeader = new GridHeader(2, "Email", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(30);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("2");
			arrHeaderList.Add(objGridHeader); // Email

            objGridHeader = new GridHeader(3, "Is Active", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(10);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("3");
			arrHeaderList.Add(objGridHeader); // Is Active

			// The last constructor argument of the four button headers runs from 4 to 7, matching
			// the row slot that LoadValues fills for each of them.
			objGridHeader = new ImageGridHeader("Member of","../UserManage/UserMemberOf.aspx","ViewUserId," + iUserId,
				PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,4);// member of button
			arrHeaderList.Add(objGridHeader); // member of button

			objGridHeader = new ImageGridHeader("Edit","../UserManage/UserEditBaseInfo.aspx","ModifyUserId," + iUserId,
				PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,5);// edit button
			arrHeaderList.Add(objGridHeader); // edit button

			objGridHeader = new ImageGridHeader("Password","../UserManage/UserEditPassword.aspx","UserId," + iUserId,
				PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,6); //change password button
			arrHeaderList.Add(objGridHeader);// change password button
			
			objGridHeader = new ImageGridHeader("Delete","../UserManage/UserDelete.aspx","UserId," + iUserId,
				PopulatePublic.GetImageUrl(EnumImageName.enumDelete),5,7);// delete button
			arrHeaderList.Add(objGridHeader); // delete button

			return arrHeaderList;
		}

		public GridInfo LoadValues(GridInfo objGridInfo, int iGroupId,int iSortColumIndex, EnumSortType enumSortType)
		{
			ArrayList arrAllUserList = new ArrayList();
			int iTotalRecords= 0;

			Group objGroup = new Group(iGroupId, m_objDbProvider);
			System.Collections.IList ilUser = objGroup.GetMemberUsers();
			
			// The total is the group's member count, taken before sorting, and it is passed to the
			// footer unchanged.
			iTotalRecords = ilUser.Count;
			for(int i=0; i<iTotalRecords; i++)
			{
				// The cast throws InvalidCastException if the list holds anything other than a
				// User, and the assert then requires every entry to be non-null.
				User objUser = (User)ilUser[i];
				AssertHelper.Assert(objUser != null, "the user cannot be null in userList.");
				string[] strUser = new string[8];
				strUser[0] = objUser.GetUserId().ToString();
				strUser[1] = objUser.GetUserName();
				strUser[2] = objUser.GetEmail();
				strUser[3] = objUser.GetIsActive().ToString();
				strUser[4] = "1";
				strUser[5] = "1";
				strUser[6] = "1";				
				
				// Slots 4 to 6 are always "1"; slot 7, which backs the Delete column, is "0" for
				// administrators and "1" for everyone else.
				if(objUser.GetIsAdmin())
				{
					strUser[7]="0";					
				}
				else
				{
					strUser[7]="1";					
				}
				arrAllUserList.Add(strUser);
			}

			// Sorting happens once, after every row is built, and the list SortData returns
			// replaces the unsorted one.
			arrAllUserList = PopulatePublic.SortData(arrAllUserList,iSortColumIndex, enumSortType);
			objGridInfo.SetValueList(arrAllUserList);
			objGridInfo.GetFooter().SetTotalRecords(iTotalRecords);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);			
			return objGridInfo;

		}
		
	
	}
}
