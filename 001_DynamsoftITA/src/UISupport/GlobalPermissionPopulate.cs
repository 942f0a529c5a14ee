/*
 * Builds the grid data for a page listing global permission assignments, and the pick lists of
 * users and groups that have no global permission yet. GetGlobalPermissions first sets five column
 * headers: a hidden assignment id, the name, the permission text, and two image link columns. It
 * then lets LoadValues fill one string row per assignment, with groups before users.
 * GetOnePermissions turns the permission types of one assignment into a single separator-joined
 * text. All the methods read through the DbProvider given to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;


namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// GlobalPermissionPopulate provide methods for populating controls with many common datasource.
    /// </summary>
    public class GlobalPermissionPopulate
    {
        #region Private members
        /// <summary>
        /// Shared by every method; each Business object built here, such as GlobalPermissions,
        /// Group and User, receives this provider.
        /// </summary>
        private DbProvider m_objDbProvider;
        #endregion 


        /// <summary>
        /// Constructor of GlobalPermissionPopulate
        /// </summary>
        /// <param name="objDbProvider">Interface DbProvider.</param>
        public GlobalPermissionPopulate(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }


        /// <summary>
        /// get global permissions
        /// </summary>
        /// <returns>Returns a GridInfo</returns>
        public GridInfo GetGlobalPermissions()
        {
            // The headers go on this GridInfo before LoadValues runs, and LoadValues fills and
            // returns the same object, so the header list survives the reassignment below.
            GridInfo objGridInfo = new GridInfo();
            ArrayList objGridHeaderList = GetGridHeaderList();
            objGridInfo.SetHeaderList(objGridHeaderList);

            objGridInfo = LoadValues(objGridInfo);

            return objGridInfo;
        }

        
        /// <summary>
        /// This method is used to get Gridhead list.
        /// </summary>
        /// <returns>Returns Gridhead list.</returns>
        private ArrayList GetGridHeaderList()
        {
            ArrayList objGridHeaderList = new ArrayList();

            GridHeader objGridHeader = null;

            // Zero is used twice: as the hidden first column's index, and in the link parameter
            // strings below, where it pairs GlobalPermissionAssignmentId with column 0. That is
            // the cell where LoadValues stores the assignment id.
            int iColumIndex = 0;
            objGridHeader = new GridHeader(iColumIndex, "", EnumDisplayFormat.enumPlainText);
            // The id column stays hidden with an absolute width of zero, so it can feed links
            // without being shown.
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            objGridHeaderList.Add(objGridHeader);

            objGridHeader = new GridHeader(1, "Users/Groups", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(30);
            objGridHeaderList.Add(objGridHeader);

            // Multi-line display is used because GetOnePermissions joins several permission names
            // with the big separator.
            objGridHeader = new GridHeader(2, "Permission", EnumDisplayFormat.enumMultiLinePlainText);
            objGridHeader.SetWidth(30);
            objGridHeaderList.Add(objGridHeader);

            // The last arguments 3 and 4 of these two image headers match the row cells where
            // LoadValues puts "0" or "1" for each row.
            objGridHeader = new ImageGridHeader("Set Permission",
                "GlobalPermissionEdit.aspx",
                "GlobalPermissionAssignmentId,"+ iColumIndex,
                PopulatePublic.GetImageUrl(EnumImageName.enumUpdate), 5, 3);
            objGridHeaderList.Add(objGridHeader);

            objGridHeader = new ImageGridHeader("Delete",
                "GlobalPermissionDelete.aspx",
                "GlobalPermissionAssignmentId,"+ iColumIndex,
                PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, 4);
            objGridHeaderList.Add(objGridHeader);

            return objGridHeaderList;
        }


        /// <summary>
        /// Load user or group list
        /// </summary>
        /// <param name="objGridInfo">Object of GridInfo.</param>
        /// <returns>Returns GridInfo.</returns>
        public GridInfo LoadValues(GridInfo objGridInfo)
        {
            // Each row is a string[5]: [0] assignment id, [1] name with a "(Group)" or "(User)"
            // suffix, [2] permission text, and [3] and [4] flags for the edit and delete image
            // columns.
            ArrayList objValueList = new ArrayList();

            int iUserOrGroupId;

            // Both lists are read once up front, and their Counts give the footer total below.
            GlobalPermissions objGlobalPermissions = new GlobalPermissions(m_objDbProvider);
            IList objUserGlobalPermissionList = objGlobalPermissions.GetUserGlobalPermissions();
            IList objGroupGlobalPermissionList = objGlobalPermissions.GetGroupGlobalPermissions();

            // Group rows are added before user rows, and no sorting is applied here, so that order
            // is the order shown.
            for (int i = 0; i < objGroupGlobalPermissionList.Count; i++)
            {
                GlobalPermission objGlobalPermission = (GlobalPermission)objGroupGlobalPermissionList[i];
                AssertHelper.Assert(objGlobalPermission != null, @"the global permission cannot be null in GlobalPermissionList.");

                string[] arrGlobalPermissionForList = new string[5];

                arrGlobalPermissionForList[0] = objGlobalPermission.GetGlobalPermissionAssignmentId().ToString();
                iUserOrGroupId = objGlobalPermission.GetUserOrGroupId();
                // Only the stored id is known for each assignment, so the group is built from it
                // to get its display name.
                Group group = new Group(iUserOrGroupId, m_objDbProvider);
                arrGlobalPermissionForList[1] = group.GetName() + "(Group)";
                arrGlobalPermissionForList[2] = GetOnePermissions(objGlobalPermission);
                //not can modify
                if (group.GetName() == "Administrators")
                {
                    // The name test is an exact, case-sensitive string match, so only a group
                    // named exactly "Administrators" gets "0" in both flag cells; "administrators"
                    // would get "1".
                    arrGlobalPermissionForList[3] = "0";
                    arrGlobalPermissionForList[4] = "0";
                }
                else
                {
                    arrGlobalPermissionForList[3] = "1";
                    arrGlobalPermissionForList[4] = "1";
                }

                objValueList.Add(arrGlobalPermissionForList);
            }

            // User rows always get "1" in both flag cells, whatever the user's name.
            for (int i = 0; i < objUserGlobalPermissionList.Count; i++)
            {
                GlobalPermission objGlobalPermission = (GlobalPermission)objUserGlobalPermissionList[i];
                AssertHelper.Assert(objGlobalPermission != null, @"the global permission cannot be null in GlobalPermissionList.");

                string[] arrGlobalPermissionForList = new string[5];

                arrGlobalPermissionForList[0] = objGlobalPermission.GetGlobalPermissionAssignmentId().ToString();
                iUserOrGroupId = objGlobalPermission.GetUserOrGroupId();
                User objUser = new User(iUserOrGroupId, m_objDbProvider);
                arrGlobalPermissionForList[1] = objUser.GetUserName()+"(User)";
                arrGlobalPermissionForList[2] = GetOnePermissions(objGlobalPermission);
                //can modify
                arrGlobalPermissionForList[3] = "1";
                arrGlobalPermissionForList[4] = "1";

                objValueList.Add(arrGlobalPermissionForList);
            }

            objGridInfo.SetValueList(objValueList);

            // The total equals the number of rows built; for example, 3 user assignments and 2
            // group assignments give 5.
            objGridInfo.GetFooter().SetTotalRecords(objUserGlobalPermissionList.Count + objGroupGlobalPermissionList.Count);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

            return objGridInfo;
        }


        /// <summary>
        /// Get one permissions string
        /// </summary>
        /// <param name="objGlobalPermission">Object of GlobalPermission.</param>
        /// <returns>Returns one permissions string.</returns>
        private string GetOnePermissions(GlobalPermission objGlobalPermission)
        {
            // Each recognised type appends its display text followed by the separator, so the
            // result ends with a trailing separator; two types give "A{sep}B{sep}".
            StringBuilder sbPermission = new StringBuilder("");
            EnumGlobalPermissionTypeArray enumGlobalPermissionTypeArray = objGlobalPermission.GetGlobalPermissionTypeList();

            int iCount = enumGlobalPermissionTypeArray.Count;

            string strSeparator = GridInfo.GetBigSeparator();
            string strPermission = "";

            for (int i = 0; i < iCount; i++)
            {
                EnumGlobalPermissionType enumGlobalPermissionType = enumGlobalPermissionTypeArray.Get(i);
                // All seven cases do the same thing. The switch only restricts which types are
                // accepted, and any other type goes to the assertion and appends nothing.
                switch (enumGlobalPermissionType)
                {
                    case EnumGlobalPermissionType.enumProjectsManagement:
                        strPermission = ITAPermission.GetGlobalPermission(enumGlobalPermissionType);
                        sbPermission.AppendFormat("{0}{1}", strPermission, strSeparator);
                        break;
                    case EnumGlobalPermissionType.enumUsersGroupsManagement:
                        strPermission = ITAPermission.GetGlobalPermission(enumGlobalPermissionType);
                        sbPermission.AppendFormat("{0}{1}", strPermission, strSeparator);
                        break;
                    case EnumGlobalPermissionType.enumFieldsManagement:
                        strPermission = ITAPermission.GetGlobalPermission(enumGlobalPermissionType);
                        sbPermission.AppendFormat("{0}{1}", strPermission, strSeparator);
                        break;
                    case EnumGlobalPermissionType.enumProjectTemplatesManagement:
                        strPermission = ITAPermission.GetGlobalPermission(enumGlobalPermissionType);
                        sbPermission.AppendFormat("{0}{1}", strPermission, strSeparator);
                        break;
                    case EnumGlobalPermissionType.enumGlobalPermissionManagement:
                        strPermission = ITAPermission.GetGlobalPermission(enumGlobalPermissionType);
                        sbPermission.AppendFormat("{0}{1}", strPermission, strSeparator);
                        break;
                    case EnumGlobalPermissionType.enumSystemSettingManagement:
                        strPermission = ITAPermission.GetGlobalPermission(enumGlobalPermissionType);
                        sbPermission.AppendFormat("{0}{1}", strPermission, strSeparator);
                        break;
                    case EnumGlobalPermissionType.enumTeamQueriesManagement:
                        strPermission = ITAPermission.GetGlobalPermission(enumGlobalPermissionType);
                        sbPermission.AppendFormat("{0}{1}", strPermission, strSeparator);
                        break;
                    default:
                        AssertHelper.Assert(false, "Permssion Assignment table does not contain the Type :" + enumGlobalPermissionType.ToString());
                        break;
                }

            }


            // The joined text goes through PopulatePublic.SortData, and the grid shows that
            // result.
            return PopulatePublic.SortData(sbPermission.ToString());
        }


        /// <summary>
        /// Get users without global permission.
        /// </summary>
        /// <returns>Returns page list</returns>
        public ArrayList GetUserWithoutGlobalPermission()
        {
            // Each entry is a two-element string array {name, id}, in the order GetAllUsers
            // returns. The list is empty when every user already has an assignment.
            ArrayList objDataSourceList = new ArrayList();

            int iId;
            string strName;
            GlobalPermissions objGlobalPermissions = new GlobalPermissions(m_objDbProvider);

            Users objUsers = new Users(m_objDbProvider);
            UserArray objUserArray = objUsers.GetAllUsers();
            foreach (User objUser in objUserArray)
            {
                iId = objUser.GetUserId();
                strName = objUser.GetUserName();

                // The true argument marks the id as a user id; GetGroupWithoutGlobalPermission
                // passes false for group ids.
                if (!objGlobalPermissions.CheckHasAssignGlobalPermission(iId, true))
                {
                    objDataSourceList.Add(new string[] { strName, iId.ToString() });
                }
            }

            return objDataSourceList;
        }


        /// <summary>
        /// Get groups without global permission.
        /// </summary>
        /// <returns>Returns page list</returns>
        public ArrayList GetGroupWithoutGlobalPermission()
        {
            // Works like GetUserWithoutGlobalPermission but walks all groups, producing {name, id}
            // pairs for groups with no assignment.
            ArrayList objDataSourceList = new ArrayList();

            int iId;
            string strName;
            GlobalPermissions objGlobalPermissions = new GlobalPermissions(m_objDbProvider);

            Groups objGroups = new Groups(m_objDbProvider);
            GroupArray objGroupArray = objGroups.GetAllGroups();
            foreach (Group objGroup in objGroupArray)
            {
                iId = objGroup.GetGroupId();
                strName = objGroup.GetName();

                if (!objGlobalPermissions.CheckHasAssignGlobalPermission(iId,false))
                {
                    objDataSourceList.Add(new string[] { strName, iId.ToString() });
                }
            }

            return objDataSourceList;
        }
    }
}
