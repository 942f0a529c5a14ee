/*
 * Loads, validates, edits and deletes one group row, and manages which users belong to it. Each
 * instance caches the id, name and description read at construction, and all of its database work
 * goes through the DbProvider given then. GroupAccess and UserInGroupAccess handle the group and
 * membership tables, while Users, Issues, Projects and similar classes handle data tied to the
 * group. Changing methods open a transaction on that shared provider and call
 * UserGroupChange.SetUserGroupChange before committing; on failure they roll back, log and
 * rethrow, wrapping business errors with the group name. The groups named "Administrators" and
 * "Everyone" get special handling: neither can be renamed or deleted, and "Everyone" counts every
 * user as a member without needing membership rows.
 */
using System;
using System.Text;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Represents a group object.
    /// </summary>
	public class Group
	{
        /// <summary>
        /// Provider used for every query and transaction of this instance; each constructor sets it
        /// once and no method replaces it.
        /// </summary>
        private Framework.DbProvider m_objDbProvider;

        #region members
        /// <summary>
        /// Cached values of the group row. Name and description are reassigned only after
        /// SetGroupInfo commits, so a failed update leaves the old values in place.
        /// </summary>
        int m_iGroupId;
        string m_strName;
        string m_strDescription;
        #endregion

        #region get functions
        public int GetGroupId()
        {
            return m_iGroupId;
        }

        public string GetName()
        {
            return m_strName;
        }


        public string GetDescription()
        {
            return m_strDescription;
        }
        /// <summary>
        /// Exposes the shared provider so callers can run further work on the same provider this
        /// group uses.
        /// </summary>
        public Framework.DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        #endregion

        #region private functions

        /// <summary>
        /// Runs the name checks and then the description check; the first failure throws and skips
        /// the rest. The current m_iGroupId is passed so that this group's own row never counts as
        /// a clash.
        /// </summary>
        private void ValidateFields(string strName, string strDescription)
        {
            IsValidName(m_iGroupId, strName);
            IsValidDescription(strDescription);
        }

        /// <summary>
        /// Checks in order: null or empty, the 256 limit of the Common length helper, a different
        /// group already using the name, and then a user with that name. Each failure throws its
        /// own ITAException code, so callers can tell the causes apart.
        /// </summary>
        private void IsValidName(int iGroupId, string strGroupName)
        {
            if (strGroupName == null || strGroupName == "")
            {
                throw new Framework.ITAException(EnumITAException.enumGroupNameEmpty);
            }

            if (!Common.CheckLenIsNotLargerThan256(strGroupName))
            {
                throw new Framework.ITAException(EnumITAException.enumGroupNameLengthError);
            }

            // Example: group 5 keeping the name "Dev" passes, because the only "Dev" row found has
            // id 5; if group 7 already holds "Dev", this throws enumGroupNameExist.
            if (IsNameUsedByOther(iGroupId, strGroupName))
            {
                throw new Framework.ITAException(EnumITAException.enumGroupNameExist);
            }

            // A group name that matches an existing user name is rejected, so one name cannot
            // refer to both a user and a group through this path.
            if (IsGroupNameExistInUsers(strGroupName))
            {
                throw new Framework.ITAException(EnumITAException.enumGroupNameSameAsUser);
            }

            return;
        }

        /// <summary>
        /// Returns true when any row found by name belongs to a different group id. A null or empty
        /// result, or rows that carry only iGroupId, gives false.
        /// </summary>
        private bool IsNameUsedByOther(int iGroupId, string strGroupName)
        {
            DataAccess.GroupAccess objGroupAccess = new Dynamsoft.ITA.DataAccess.GroupAccess(m_objDbProvider);
            DataResultTable drtGroup;

           
                drtGroup = objGroupAccess.SelectByName(strGroupName);
            
            if (drtGroup == null || drtGroup.GetRows().Count <= 0)
            {
                return false;
            }
            else
            {
                // Every match is scanned, not just the first, so a single row with a foreign id is
                // enough to report a clash.
                foreach (DataResultRow drrGroup in drtGroup.GetRows())
                {
                    if (drrGroup.GetInt32(GroupAccess.GroupId) != iGroupId)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Delegates to Users.IsNameUsedByOther with the name only; no id is passed, so any user
        /// holding this name counts.
        /// </summary>
        private bool IsGroupNameExistInUsers(string strGroupName)
        {
            Users objUsers = new Users(m_objDbProvider);
            return objUsers.IsNameUsedByOther(strGroupName);
        }

        /// <summary>
        /// Only the length is checked here. The 512 limit, and how a null description is treated,
        /// are decided by the Common helper.
        /// </summary>
        private void IsValidDescription(string strDescription)
        {
            if (!Common.CheckLenIsNotLargerThan512(strDescription))
            {
                throw new Framework.ITAException(EnumITAException.enumGroupDescriptionLengthError);
            }
            return;
        }
        #endregion

        #region Factory Methods and Constructor

        /// <summary>
        /// Loads an existing group by id. The result must have fewer than two rows, and zero rows
        /// throw enumGroupNotExist. Every failure is logged with the method name and rethrown.
        /// </summary>
        public Group(int iGroupId,Framework.DbProvider objDbProvider)
        {
            try
            {
                Framework.AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;

                DataResultTable drtGroup = null;
                GroupAccess objGroupAccess = new GroupAccess(m_objDbProvider);
                drtGroup = objGroupAccess.SelectByGroupId(iGroupId);
                Framework.AssertHelper.AssertNotNull(drtGroup,
                    "DataResultTable drtGroup");
                Framework.AssertHelper.Assert(drtGroup.GetRows().Count < 2, "Group Id should be unique!");

                if (drtGroup.GetRows().Count == 0)
                {
                    throw new Framework.ITAException(Framework.EnumITAException.enumGroupNotExist);
                }

                // Fields come from the stored row, so the cached id is the one the database
                // returned.
                Framework.DataResultRow drrGroup = drtGroup.GetRow(0);
                m_iGroupId = drrGroup.GetInt32(GroupAccess.GroupId);
                m_strName = drrGroup.GetString(GroupAccess.Name);
                
                m_strDescription = drrGroup.GetString(GroupAccess.Description);
            }
            catch (Framework.ITAException objITAException)
            {
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);

                throw objITAException;
            }
            catch (System.SystemException objSystemException)
            {
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);

                throw objSystemException;
            }

            return;
        }
        /// <summary>
        /// Loads an existing group by name, with the same row rules as the id constructor. The
        /// cached name is read back from the row rather than copied from strName.
        /// </summary>
        public Group(string strName, Framework.DbProvider objDbProvider)
        {
            try
            {
                Framework.AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;

                DataResultTable drtGroup = null;
                GroupAccess objGroupAccess = new GroupAccess(m_objDbProvider);
                drtGroup = objGroupAccess.SelectByName(strName);
                Framework.AssertHelper.AssertNotNull(drtGroup,
                    "DataResultTable drtGroup");
                Framework.AssertHelper.Assert(drtGroup.GetRows().Count < 2, "Group Id should be unique!");

                // No row for this name throws enumGroupNotExist, for example when constructing
                // with the name of a group that was just deleted.
                if (drtGroup.GetRows().Count <=0)
                {
                    throw new Framework.ITAException(Framework.EnumITAException.enumGroupNotExist);
                }

                Framework.DataResultRow drrGroup = drtGroup.GetRow(0);
                m_iGroupId = drrGroup.GetInt32(GroupAccess.GroupId);
                m_strName = drrGroup.GetString(GroupAccess.Name);
                m_strDescription = drrGroup.GetString(GroupAccess.Description);
            }
            catch (Framework.ITAException objITAException)
            {
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);

                throw objITAException;
            }
            catch (System.SystemException objSystemException)
            {
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);

                throw objSystemException;
            }

            return;
        }
        /// <summary>
        /// Builds an instance from values the caller already holds, with no database read and no
        /// length or uniqueness checks. A null name passes the assert below, since null != "" is
        /// true.
        /// </summary>
        public Group(int iGroupId,
                          string strName,
                          string strDescription, 
                          Framework.DbProvider objDbProvider)
        {
            Framework.AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

            Framework.AssertHelper.Assert(strName != "", "Group name cannot be empty!");

            m_objDbProvider = objDbProvider;

            m_iGroupId = iGroupId;

            m_strName = strName;
            m_strDescription = strDescription;

            return;
        }

        /// <summary>
        /// Removes the group and the data that refers to it inside one serializable transaction, so
        /// a failure at any step rolls all of the steps back. The built-in groups are refused by
        /// name before any database work.
        /// </summary>
        public void Delete()
        {
            try
            {
                if (m_strName == "Administrators")
                {
                    throw new Framework.ITAException(EnumITAException.enumGroupDeleteCannotAdministratorsFail);
                }
                else if (m_strName == "Everyone")
                {
                    throw new Framework.ITAException(EnumITAException.enumGroupDeleteCannotEveryoneFail);
                }

                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                // References are cleared in this order: global permissions, projects, project
                // templates, and then memberships. The group row itself is deleted only after all
                // of them.
                GlobalPermissions objGlobalPermissions = new GlobalPermissions(m_objDbProvider);
                objGlobalPermissions.DeleteTheGroupInGlobalPermission(m_iGroupId);

                Projects objProjects = new Projects(m_objDbProvider);
                objProjects.DeleteTheGroupInProjects(m_iGroupId);

                ProjectTemplates objProjectTemplates = new ProjectTemplates(m_objDbProvider);
                objProjectTemplates.DeleteTheGroupInProjectTemplates(m_iGroupId);

                UserInGroupAccess objUserInGroupAccess = new UserInGroupAccess(m_objDbProvider);
                objUserInGroupAccess.DeleteAllGroupMembers(m_iGroupId);

                GroupAccess objGroupAccess = new GroupAccess(m_objDbProvider);
                objGroupAccess.Delete(m_iGroupId);

                // The change marker is set inside the same transaction, so it is committed or
                // rolled back together with the deletion.
                UserGroupChange objUserGroupChange = new UserGroupChange(m_objDbProvider);
                objUserGroupChange.SetUserGroupChange();

                m_objDbProvider.CommitTransaction();

            }
            catch (Framework.ITAException objITAException)
            {
                m_objDbProvider.RollbackTransaction();

                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);

                // Business errors are wrapped in a new ITAException whose message names the group,
                // with the original kept as the inner exception. System exceptions are rethrown as
                // they are.
                throw new Framework.ITAException(String.Format("Group \"{0}\"", this.m_strName), objITAException);
            }
            catch (System.SystemException objSystemException)
            {
                m_objDbProvider.RollbackTransaction();

                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);

                throw objSystemException;
            }

            return;

        }

        /// <summary>
        /// Renames the group and sets its description. The check against the built-in names uses
        /// the cached name, so a group currently called "Everyone" cannot be changed, even to
        /// another name.
        /// </summary>
        public void SetGroupInfo(string strName, string strDescription)
        {
            try
            {
                if (m_strName == "Administrators")
                {
                    throw new Framework.ITAException(EnumITAException.enumGroupUpdateCannotAdministratorsFail);
                }
                else if (m_strName == "Everyone")
                {
                    throw new Framework.ITAException(EnumITAException.enumGroupUpdateCannotEveryoneFail);
                }

                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                GroupAccess objGroupAccess = new GroupAccess(m_objDbProvider);

                // Trimming happens before validation, so " Dev " is checked and stored as "Dev". A
                // null name throws NullReferenceException here, which the SystemException handler
                // rolls back and rethrows.
                strName = strName.Trim();

                ValidateFields(strName, strDescription);

                DataResultTable drtGroup = null;


                // The row is read again inside the transaction, so the rename test compares
                // against the name now in the database rather than the cached one.
                drtGroup = objGroupAccess.SelectByGroupId(m_iGroupId);

                
                Framework.AssertHelper.AssertNotNull(drtGroup,
                    "DataResultTable drtGroup");

                if (drtGroup.GetRows().Count == 0)
                {
                    throw new Framework.ITAException(Framework.EnumITAException.enumGroupNotExist);
                }

                Framework.DataResultRow drrGroup = drtGroup.GetRow(0);
                // Example: stored "QA" and new "Testers" gives true. Stored "QA" and new " QA "
                // trims to "QA" and gives false, so issues are left alone.
                bool isChangedGroupName = drrGroup.GetString(GroupAccess.Name) != strName;
                
                objGroupAccess.Update(m_iGroupId, strName, strDescription);
                
                // On a rename, Issues.SetUserOrGroupName is called with the old and new names
                // within the same transaction.
                if (isChangedGroupName)
                {
                    Issues objIssues = new Issues(m_objDbProvider);
                    objIssues.SetUserOrGroupName(drrGroup.GetString(GroupAccess.Name), strName);
                }
                
                UserGroupChange objUserGroupChange = new UserGroupChange(m_objDbProvider);
                objUserGroupChange.SetUserGroupChange();

                m_objDbProvider.CommitTransaction();

                // The cache is updated only after commit, so a wrapped error from a failed rename
                // still names the group by its old name.
                m_strName = strName;
                m_strDescription = strDescription;
            }
            catch (Framework.ITAException objITAException)
            {
                m_objDbProvider.RollbackTransaction();

                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);
                throw new Framework.ITAException(String.Format("Group \"{0}\"", this.m_strName), objITAException);
            }
            catch (System.SystemException objSystemException)
            {
                m_objDbProvider.RollbackTransaction();

                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);
                
                throw objSystemException;
            }

            return;

        }

        #endregion
        # region Member functions

        /// <summary>
        /// Returns the group's members as User objects. For "Everyone", the full list from
        /// Users.GetAllUsers is returned directly, without the sort below. Otherwise each
        /// membership row becomes a User and the array is sorted via GetUserName.
        /// </summary>
        public UserArray GetMemberUsers()
        {
            UserArray objUsers = new UserArray();

            try
            {
                if (this.GetName() == "Everyone")
                {
                    Users objAllUsers = new Users(m_objDbProvider);
                    return objAllUsers.GetAllUsers();
                }

                UserInGroupAccess objUserInGroupAccess = new UserInGroupAccess(m_objDbProvider);

                DataResultTable drtUsers = objUserInGroupAccess.GetAllGroupMembersList(m_iGroupId);

                Framework.AssertHelper.AssertNotNull(drtUsers,
                    "DataResultTable drtUsers");
                User objUser;
                foreach (DataResultRow drUsers in drtUsers.GetRows())
                {
                    // One User object is built for each membership row, using the UserOrGroupId
                    // column as the user id.
                    objUser = new User(drUsers.GetInt32(UserInGroupAccess.UserOrGroupId), m_objDbProvider);
                    objUsers.Add(objUser);
                }

                objUsers.Sort(typeof(User), "GetUserName", true);

              
            }
            catch (Framework.ITAException objITAException)
            {
                objUsers = null;

                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);

                throw objITAException;
            }
            catch (System.SystemException objSystemException)
            {
                objUsers = null;

                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);

                throw objSystemException;
            }

            return objUsers;
        }

        /// <summary>
        /// Delegates the lookup to Users.GetUsersNotInTheGroup with this group's id.
        /// </summary>
        public UserArray GetUsersNotMember()
        {
            Users objUsers = new Users(m_objDbProvider);

            return objUsers.GetUsersNotInTheGroup(m_iGroupId);
        }

        /// <summary>
        /// Adds one membership row. For "Everyone" the method returns without any database work or
        /// error, since GetMemberUsers already treats every user as a member of that group.
        /// </summary>
        public void AddUserToGroup(int iUserId)
        {
            if (this.m_strName != "Everyone")
            {
                try
                {
                    // Serializable isolation is used so that the membership check and the insert
                    // run together under the strictest level.
                    m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                    UserInGroupAccess objUserInGroupAccess = new UserInGroupAccess(m_objDbProvider);

                    DataResultTable drtUserInGroup = objUserInGroupAccess.SelectByUserIdAndGroupId(iUserId, this.m_iGroupId);

                    // If the User constructor fails, control goes to the handlers below before any
                    // insert, and the transaction is rolled back.
                    User objUser = new User(iUserId, m_objDbProvider, false);
                    if (objUser != null)
                    {
                        if (drtUserInGroup == null || drtUserInGroup.GetRows().Count <= 0)
                        {
                            objUserInGroupAccess.Insert(iUserId, this.m_iGroupId);
                        }
                        else
                        {
                            // A membership that already exists is reported as
                            // enumUserInGroupExist, then wrapped with the group name.
                            throw new ITAException(EnumITAException.enumUserInGroupExist);
                        }
                    }

                    UserGroupChange objUserGroupChange = new UserGroupChange(m_objDbProvider);
                    objUserGroupChange.SetUserGroupChange();

                    m_objDbProvider.CommitTransaction();
                }
                catch (Framework.ITAException objITAException)
                {
                    m_objDbProvider.RollbackTransaction();

                    Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);
                    throw new Framework.ITAException(String.Format("Group \"{0}\"", this.m_strName), objITAException);
                }
                catch (System.SystemException objSystemException)
                {
                    m_objDbProvider.RollbackTransaction();

                    Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);

                    throw objSystemException;
                }
            }

        }

        /// <summary>
        /// Removes one user from the group. Removal from "Everyone" is refused, and a user whose
        /// GetIsAdmin is true cannot be removed from "Administrators". A missing membership row
        /// throws enumUserInGroupNotExist.
        /// </summary>
        public void DeleteUserInGroup(int iUserId)
        {
            try
            {
                if (m_strName == "Everyone")
                {
                    throw new Framework.ITAException(EnumITAException.enumUserMoveEveryoneGroupError);
                }


                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (m_strName == "Administrators")
                {
                    User objUser = new User(iUserId, m_objDbProvider);
                    if (objUser.GetIsAdmin())
                    {
                        throw new Framework.ITAException(EnumITAException.enumGroupMoveAdminError);
                    }
                }
                UserInGroupAccess objUserInGroupAccess = new UserInGroupAccess(m_objDbProvider);

                DataResultTable drtUserInGroup = objUserInGroupAccess.SelectByUserIdAndGroupId(iUserId, m_iGroupId);

                if (drtUserInGroup == null || drtUserInGroup.GetRows().Count == 0)
                {
                    throw new Framework.ITAException(Framework.EnumITAException.enumUserInGroupNotExist);
                }

                objUserInGroupAccess.Delete(iUserId, m_iGroupId);

                UserGroupChange objUserGroupChange = new UserGroupChange(m_objDbProvider);
                objUserGroupChange.SetUserGroupChange();

                m_objDbProvider.CommitTransaction();

            }
            catch (Framework.ITAException objITAException)
            {
                m_objDbProvider.RollbackTransaction();

                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);
                throw new Framework.ITAException(String.Format("Group \"{0}\"", this.m_strName), objITAException);
            }
            catch (System.SystemException objSystemException)
            {
                m_objDbProvider.RollbackTransaction();

                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);

                throw objSystemException;
            }

            return;
        }

        #endregion
    }
}
