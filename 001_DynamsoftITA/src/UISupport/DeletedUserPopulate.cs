/*
 * Builds the grid data for the list of deleted users. GetUsers turns the sort string into a column
 * index and a direction and builds the headers. It then passes that index and direction to
 * LoadValues, which reads the users through Users.GetDeletedUsers, builds one string row per user,
 * sorts the rows and sets the footer count. Row slots line up with header indexes, so slot 0 of
 * every row holds the hidden user id.
 */
using System.Web.UI;
using System.Collections;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;


namespace Dynamsoft.ITA.UISupport
{
	public class DeletedUserPopulate 
	{
		private User m_objCurrentUser;
		private DbProvider m_objDbProvider;
		public DeletedUserPopulate(User objCurrentUser, DbProvider objDbProvider)
		{
			m_objCurrentUser = objCurrentUser;
			m_objDbProvider = objDbProvider;
		}
		public GridInfo GetUsers(string strSortInfo)
		{
			GridInfo objGridInfo = new GridInfo();
			// Defaults to column 1 (user name), ascending. DoSortForGrid takes both by ref and may
			// replace them with values from strSortInfo.
			int iSortColumIndex = 1;
			EnumSortType enumSortType = EnumSortType.enumAsc;
			PopulatePublic.DoSortForGrid(strSortInfo, ref iSortColumIndex, ref enumSortType);

			objGridInfo.SetSortColumnIndex(iSortColumIndex.ToString());
			ArrayList arrGridHeaderList = GetGridHeaderList(enumSortType);
			objGridInfo.SetHeaderList(arrGridHeaderList);
			objGridInfo = LoadValues(objGridInfo, iSortColumIndex, enumSortType);
			return objGridInfo;
		}
		private ArrayList GetGridHeaderList(EnumSortType enumSortType)
		{
			ArrayList aListGridHeader = new ArrayList();
			GridHeader objGridHeader = null;
			int i = 0;
			// Column 0 is hidden and has zero absolute width. It carries the user id that the
			// Recover link reads.
			objGridHeader = new GridHeader(i, "", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
			aListGridHeader.Add(objGridHeader);

			// header 1:User Name
			objGridHeader = new GridHeader(1, "User Name", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(40);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("1");
			aListGridHeader.Add(objGridHeader);

			// header 2: Email
			objGridHeader = new GridHeader(2, "Email", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(45);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("2");
			aListGridHeader.Add(objGridHeader);

			// header 3: Is Active
			objGridHeader = new GridHeader(3, "Is Active", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(10);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("3");
			aListGridHeader.Add(objGridHeader);

			// Because i is still 0 here, the parameter spec is "UserId,0", which pairs the UserId
			// query parameter with row slot 0.
			objGridHeader = new ImageGridHeader("Recover", "../UserManage/UserRecover.aspx",
				"UserId," + i, PopulatePublic.GetImageUrl(EnumImageName.enumUpdate), 5, 4);
			aListGridHeader.Add(objGridHeader);

			return aListGridHeader;
		}
		public GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
		{
			ArrayList aListValue = new ArrayList();
			int iRecordsCount = 0;
			Users users = new Users(m_objDbProvider);

			IList userList = users.GetDeletedUsers();
			iRecordsCount = userList.Count;
			for(int j=0; j<iRecordsCount; j++)
			{
				User user = (User)(userList[j]);
				if (user == null) AssertHelper.Assert(false, "the user cannot be null in userList.");

				// Slots 0 to 3 hold the id, name, email and active flag to match header indexes 0
				// to 3. Slot 4 is always "1", and slots 5 to 7 stay null.
				string[] objRow = new string[8];
				objRow[0] = user.GetUserId().ToString();
				objRow[1] = user.GetUserName();
				objRow[2] = user.GetEmail();
				objRow[3] = user.GetIsActive().ToString();
				objRow[4] = "1";
				aListValue.Add(objRow);
			}
			// Rows are sorted once, after all of them are built, by the column index that GetUsers
			// settled on.
			aListValue = PopulatePublic.SortData(aListValue, iSortColumIndex, enumSortType);

			objGridInfo.SetValueList(aListValue);
			// The total is the count of users read from the database, taken before sorting.
			objGridInfo.GetFooter().SetTotalRecords(iRecordsCount);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
			return objGridInfo;
		}


	}
}
