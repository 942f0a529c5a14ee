/*
 * Builds the permission grid for one project or template and lists the users and groups that have
 * no permission there yet. GetProjectPermissions first defines seven columns through
 * GetGridHeaderList. LoadValues then fills one seven-cell string row per group permission,
 * followed by one per user permission, using GetOnePermissions to render each permission list as
 * text. The first three cells are hidden and carry the permission id, the project or template id
 * and the template flag, which the edit and delete image columns pass on as link parameters. Every
 * method shares the id, template flag and DbProvider given to the constructor.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for ProjectPermissionPopulate.
	/// </summary>
	public class ProjectPermissionPopulate
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectPermissionPopulate"/> class.
		/// </summary>
		/// <param name="iProjectOrTemplateId">i project or template id.</param>
		/// <param name="isTemplate">if set to <c>true</c> [is template].</param>
		/// <param name="objDbPovider">The obj db povider.</param>
		public ProjectPermissionPopulate(int iProjectOrTemplateId, bool isTemplate, DbProvider objDbPovider)
		{
			m_objDbProvider = objDbPovider;
			m_iProjectOrTemplateId = iProjectOrTemplateId;
			m_isTemplate = isTemplate;
		}

		private DbProvider m_objDbProvider;
		private int m_iProjectOrTemplateId;
		/// <summary>
		/// Only written into grid rows as text; the permission lookups use the id alone.
		/// </summary>
		private bool m_isTemplate;

		/// <summary>
		/// Gets the project permissions.
		/// </summary>
		/// <returns></returns>
		public GridInfo GetProjectPermissions()
		{
			GridInfo objGridInfo = new GridInfo();
			ArrayList arrayHeader = GetGridHeaderList();
			objGridInfo.SetHeaderList(arrayHeader);
			// LoadValues fills the same GridInfo and returns it, so the headers set above stay in
			// place.
			objGridInfo = LoadValues(objGridInfo);
			return objGridInfo;
		}

		private ArrayList GetGridHeaderList()
		{
			ArrayList arrayHeader = new ArrayList();
			GridHeader objGridHeader = null;

			// Columns 0 to 2 are hidden with zero absolute width and exist only to supply values
			// for the link parameters built below.
			int iFieldColunm_PemissionId = 0;
			objGridHeader = new GridHeader(iFieldColunm_PemissionId, "", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
			arrayHeader.Add(objGridHeader);

			int iFieldColunm_ProjectOrTemplateId = 1;
			objGridHeader = new GridHeader(iFieldColunm_ProjectOrTemplateId, "", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
			arrayHeader.Add(objGridHeader);

			int iFieldColunm_IsTemplate = 2;
			objGridHeader = new GridHeader(iFieldColunm_IsTemplate, "", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
			arrayHeader.Add(objGridHeader);

			objGridHeader = new GridHeader(3, "Users/Groups", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(30);
			arrayHeader.Add(objGridHeader);

			objGridHeader = new GridHeader(4, "Permission", EnumDisplayFormat.enumMultiLinePlainText);
			objGridHeader.SetWidth(30);
			arrayHeader.Add(objGridHeader);

			// The parameter spec pairs a name with a column index, giving
			// "ProjectPermissionId,0|ProjectOrTemplateId,1|isTemplate,2", so each row's link
			// carries that row's hidden cells. The last argument (5 for edit, 6 for delete)
			// matches the row cell that LoadValues fills with "1" or "0".
			objGridHeader = new ImageGridHeader("Set Permission", "PermissionEdit.aspx", "ProjectPermissionId," + iFieldColunm_PemissionId + "|ProjectOrTemplateId," + iFieldColunm_ProjectOrTemplateId + "|isTemplate," + iFieldColunm_IsTemplate, PopulatePublic.GetImageUrl(EnumImageName.enumUpdate), 5, 5);
			arrayHeader.Add(objGridHeader);

			objGridHeader = new ImageGridHeader("Delete", "PermissionDelete.aspx", "ProjectPermissionId," + iFieldColunm_PemissionId + "|ProjectOrTemplateId," + iFieldColunm_ProjectOrTemplateId + "|isTemplate," + iFieldColunm_IsTemplate, PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, 6);
			arrayHeader.Add(objGridHeader);

			return arrayHeader;
		}

		/// <summary>
		/// Loads the values.
		/// </summary>
		/// <param name="objGridInfo">The obj grid info.</param>
		/// <returns></returns>
		public GridInfo LoadValues(GridInfo objGridInfo)
		{
			ArrayList arrayall = new ArrayList();

			int iUserOrGroupId;

			// Both the user and group lookups use the same project or template id; the template
			// flag is not passed to ProjectPermissions.
			ProjectPermissions objProjectPermissions = new ProjectPermissions(m_iProjectOrTemplateId, m_objDbProvider);
			IList lstProjectPermissionsUser = objProjectPermissions.GetUserProjectPermissions();
			IList lstProjectPermissionsGroup = objProjectPermissions.GetGroupProjectPermissions();

			// Group rows are added before user rows, so groups always come first in the grid.
			for (int i = 0; i < lstProjectPermissionsGroup.Count; i++)
			{
				ProjectPermission objProjectPermission = (ProjectPermission)lstProjectPermissionsGroup[i];
				AssertHelper.Assert(objProjectPermission != null, @"the project permission cannot be null in ProjectPermissionList.");

				string[] arrayrow = new string[7];
				arrayrow[0] = objProjectPermission.GetProjectPermissionId().ToString();
				arrayrow[1] = m_iProjectOrTemplateId.ToString();
				// bool.ToString gives "True" or "False", and that text is what the hidden
				// isTemplate cell and its link parameter carry.
				arrayrow[2] = m_isTemplate.ToString();
				iUserOrGroupId = objProjectPermission.GetUserOrGroupId();
				Group objGroup = new Group(iUserOrGroupId, m_objDbProvider);
				arrayrow[3] = objGroup.GetName() + "(Group)";
				arrayrow[4] = GetOnePermissions(objProjectPermission);
				// Compared by exact group name. Only the group named Administrators gets "0" in
				// the edit and delete cells; every other group row and every user row gets "1".
				if (objGroup.GetName() == "Administrators")
				{
					arrayrow[5] = "0";
					arrayrow[6] = "0";
				}
				else
				{
					arrayrow[5] = "1";
					arrayrow[6] = "1";
				}
				arrayall.Add(arrayrow);
			}

			for (int i = 0; i < lstProjectPermissionsUser.Count; i++)
			{
				ProjectPermission objProjectPermission = (ProjectPermission)lstProjectPermissionsUser[i];
				AssertHelper.Assert(objProjectPermission != null, @"the project permission cannot be null in ProjectPermissionList.");

				string[] arrayrow = new string[7];

				arrayrow[0] = objProjectPermission.GetProjectPermissionId().ToString();
				arrayrow[1] = m_iProjectOrTemplateId.ToString();
				arrayrow[2] = m_isTemplate.ToString();

				iUserOrGroupId = objProjectPermission.GetUserOrGroupId();
				User objUser = new User(iUserOrGroupId, m_objDbProvider);
				// The "(User)" or "(Group)" suffix tells the two kinds of row apart in the shared
				// Users/Groups column.
				arrayrow[3] = objUser.GetUserName() + "(User)";
				arrayrow[4] = GetOnePermissions(objProjectPermission);
				arrayrow[5] = "1";
				arrayrow[6] = "1";
				arrayall.Add(arrayrow);
			}

			objGridInfo.SetValueList(arrayall);
			// The total is the sum of both permission lists, which equals the number of rows added
			// above.
			objGridInfo.GetFooter().SetTotalRecords(lstProjectPermissionsUser.Count + lstProjectPermissionsGroup.Count);

			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

			return objGridInfo;
		}

		/// <summary>
		/// Joins the display text of each permission type and puts GridInfo's big separator after
		/// each one, so the string ends with a separator: two types give "A{sep}B{sep}". The joined
		/// text goes through PopulatePublic.SortData before it is returned.
		/// </summary>
		private string GetOnePermissions(ProjectPermission objProjectPermission)
		{
			StringBuilder strbuilderRet = new StringBuilder("");
			EnumProjectPermissionTypeArray arrayProjectPermissionType = objProjectPermission.GetProjectPermissionTypeList();
			int iCount = arrayProjectPermissionType.Count;

			string strGridSeparatorBig = GridInfo.GetBigSeparator();

			string strDisplay = "";
			for (int i = 0; i < iCount; i++)
			{
				EnumProjectPermissionType enumProjectPermissionType = arrayProjectPermissionType.Get(i);

				switch (enumProjectPermissionType)
				{
					case EnumProjectPermissionType.enumManageProject:
						strDisplay = ITAPermission.GetProjectPermission(enumProjectPermissionType);
						strbuilderRet.AppendFormat("{0}{1}", strDisplay, strGridSeparatorBig);
						break;
					case EnumProjectPermissionType.enumViewIssues:
						strDisplay = ITAPermission.GetProjectPermission(enumProjectPermissionType);
						strbuilderRet.AppendFormat("{0}{1}", strDisplay, strGridSeparatorBig);
						break;
					case EnumProjectPermissionType.enumEditIssues:
						strDisplay = ITAPermission.GetProjectPermission(enumProjectPermissionType);
						strbuilderRet.AppendFormat("{0}{1}", strDisplay, strGridSeparatorBig);
						break;
					case EnumProjectPermissionType.enumDeleteIssues:
						strDisplay = ITAPermission.GetProjectPermission(enumProjectPermissionType);
						strbuilderRet.AppendFormat("{0}{1}", strDisplay, strGridSeparatorBig);
						break;
					case EnumProjectPermissionType.enumManageTeamQueries:
						strDisplay = ITAPermission.GetProjectPermission(enumProjectPermissionType);
						strbuilderRet.AppendFormat("{0}{1}", strDisplay, strGridSeparatorBig);
						break;
					default:
						// Any type outside the five handled cases triggers the assertion and is
						// not added to the text.
						AssertHelper.Assert(false, "Permssion Assignment table does not contain the Type :" + enumProjectPermissionType);//遇到不认识的style
						break;
				}
			}

			return PopulatePublic.SortData(strbuilderRet.ToString());
		}

		/// <summary>
		/// Gets the user without project permission.
		/// </summary>
		/// <returns></returns>
		public ArrayList GetUserWithoutProjectPermission()
		{
			// Returns {user name, user id as text} pairs for each user with no permission assigned
			// on this project or template. This user lookup passes true to
			// CheckHasAssignProjectPermission, and the group lookup below passes false.
			ArrayList retList = new ArrayList();

			int iUserId;
			string strUserName;

			ProjectPermissions objProjectPermissionList = new ProjectPermissions(m_iProjectOrTemplateId, m_objDbProvider);
			Users objUsers = new Users(m_objDbProvider);
			UserArray objUserArray = objUsers.GetAllUsers();
			foreach (User objUser in objUserArray)
			{
				iUserId = objUser.GetUserId();
				strUserName = objUser.GetUserName();

				if (!objProjectPermissionList.CheckHasAssignProjectPermission(iUserId, true))
				{
					retList.Add(new string[2] { strUserName, iUserId.ToString() });
				}
			}
			return retList;
		}

		/// <summary>
		/// Gets the group without project permission.
		/// </summary>
		/// <returns></returns>
		public ArrayList GetGroupWithoutProjectPermission()
		{
			// Works like the user version but over all groups, passing false to
			// CheckHasAssignProjectPermission; each entry is {group name, group id as text}.
			ArrayList retList = new ArrayList();

			int iGroupId;
			string strProjectName;

			ProjectPermissions objProjectPermissionList = new ProjectPermissions(m_iProjectOrTemplateId, m_objDbProvider);

			Groups objGroups = new Groups(m_objDbProvider);
			GroupArray objGroupArray = objGroups.GetAllGroups();
			foreach (Group objGroup in objGroupArray)
			{
				iGroupId = objGroup.GetGroupId();
				strProjectName = objGroup.GetName();

				if (!objProjectPermissionList.CheckHasAssignProjectPermission(iGroupId, false))
				{
					retList.Add(new string[2] { strProjectName, iGroupId.ToString() });
				}
			}
			return retList;
		}
	}
}
