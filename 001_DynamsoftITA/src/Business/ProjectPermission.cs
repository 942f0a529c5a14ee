/*
 * Represents one assignment of project permissions to a user or group on a project or template,
 * and updates or deletes it. Permissions are stored as one integer whose five low bits each grant
 * one type; two private ChangeProjectPermissionType overloads convert between that integer and an
 * EnumProjectPermissionTypeArray. Both writing methods check that the project exists and that a
 * group target is not named Administrators, then re-read the row and write inside a transaction.
 * Delete also prunes notification subscriptions for the project's issue types. Failures roll back,
 * are logged and are rethrown.
 */
using System;
using System.Web;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Summary description for ProjectPermission.
    /// </summary>
    public class ProjectPermission
    {
        private int m_iProjectPermissionId;
        /// <summary>
        /// Decoded permission types; kept in step with the stored integer by the loading
        /// constructor, and by SetProjectPermissionInfo after a successful commit.
        /// </summary>
        private EnumProjectPermissionTypeArray m_aryProjectPermissionTypeList;
        private int m_iUserOrGroupId;
        /// <summary>
        /// True when m_iUserOrGroupId names a user, false for a group; the Administrators checks
        /// and the notification cleanup in Delete branch on it.
        /// </summary>
        private bool m_isUser;
        /// <summary>
        /// Id of the project or template that both writing methods check for existence and that
        /// Delete uses to find issue types and remaining permissions.
        /// </summary>
        private int m_iProjectOrTemplateId;
        private DbProvider m_objDbProvider;

        //functions							
        #region function group

        public int GetProjectPermissionId()
        {
            return this.m_iProjectPermissionId;
        }

        public EnumProjectPermissionTypeArray GetProjectPermissionTypeList()
        {
            return this.m_aryProjectPermissionTypeList;
        }

        public int GetUserOrGroupId()
        {
            return this.m_iUserOrGroupId;
        }

        public bool GetIsUser()
        {
            return this.m_isUser;
        }

        public int GetProjectOrTemplateId()
        {
            return this.m_iProjectOrTemplateId;
        }

        public DbProvider GetDbProvider()
        {
            return this.m_objDbProvider;
        }

        #endregion

        #region constructor group
        /// <summary>
        /// Loads the assignment by primary key. At most one row is allowed and none raises
        /// enumProjectPermissionAssignmentNotExist. The stored integer is decoded to the type list
        /// last, so a stored zero also raises that same exception.
        /// </summary>
        public ProjectPermission(int iProjectPermissionId, DbProvider objDbProvider)
        {
			try 
			{
                //parameter DbProvider check
                AssertHelper.Assert(!(objDbProvider == null), "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;
                //search specified Project
                DataResultTable drtProjectPermission = null;
                ProjectPermissionAccess projectPermissionAccess = new ProjectPermissionAccess(this.m_objDbProvider);
                drtProjectPermission = projectPermissionAccess.SelectByProjectPermissionId(iProjectPermissionId);
                AssertHelper.AssertNotNull(drtProjectPermission, "DataResultTable drtProjectPermission");
                AssertHelper.Assert((drtProjectPermission.GetRows().Count<2), "ProjectPermission Id should be unique.");
                if (drtProjectPermission.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumProjectPermissionAssignmentNotExist);
                }
                //initialize the member variables
                DataResultRow dbrProjectPermission = drtProjectPermission.GetRow(0);
                this.m_iProjectPermissionId = dbrProjectPermission.GetInt32(ProjectPermissionAccess.ProjectPermissionId);
                int iPermission = dbrProjectPermission.GetInt32(ProjectPermissionAccess.Permission);
                this.m_iUserOrGroupId = dbrProjectPermission.GetInt32(ProjectPermissionAccess.UserOrGroupId);
                this.m_isUser = dbrProjectPermission.GetBoolean(ProjectPermissionAccess.IsUser);
                this.m_iProjectOrTemplateId = dbrProjectPermission.GetInt32(ProjectPermissionAccess.ProjectId);
		        this.m_aryProjectPermissionTypeList = ChangeProjectPermissionType(iPermission);
			}
			catch(ITAException e)
			{  
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
			}
			catch(System.SystemException se)
			{
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), se.Message);
                throw se;
			}

        }
        /// <summary>
        /// Builds an assignment from given values after asserting only that the provider is
        /// non-null; the type list is kept as passed and is not checked against the valid range.
        /// </summary>
        public ProjectPermission(int iProjectPermissionId, bool isUser, int iUserOrGroupId, int iProjectOrTemplateId, EnumProjectPermissionTypeArray aryProjectPermissionTypeList, DbProvider objDbProvider)
        {
            //parameter DbProvider check
            AssertHelper.Assert(!(objDbProvider == null), "DbProvider cannot be null.");
            m_objDbProvider = objDbProvider;
            m_iProjectPermissionId = iProjectPermissionId;
            m_isUser = isUser;
            m_iUserOrGroupId = iUserOrGroupId;
            m_iProjectOrTemplateId = iProjectOrTemplateId;
            m_aryProjectPermissionTypeList = aryProjectPermissionTypeList;
        }

        #endregion

        #region Business Methods Group
        
        /// <summary>
        /// Replaces the permission types. The list is encoded first, then the project, range and
        /// Administrators checks run before any transaction opens. The local list is updated only
        /// after commit, so a failure leaves the object unchanged.
        /// </summary>
        public void SetProjectPermissionInfo(EnumProjectPermissionTypeArray aryProjectPermissionTypeList)
        {
            try
            {
                //change the array to int
                int iPermission = ChangeProjectPermissionType(aryProjectPermissionTypeList);
                //check the project existence
                ProjectOrTemplateAccess projectAccess = new ProjectOrTemplateAccess(this.m_objDbProvider);
                // The project or template must still exist; zero rows raise
                // enumProjectOrTemplateNotExist.
                DataResultTable drtProjectOrTemplate = projectAccess.SelectByProjectOrTemplateId(m_iProjectOrTemplateId);
                if (drtProjectOrTemplate.GetRows().Count<1)
                {
                    throw new ITAException(EnumITAException.enumProjectOrTemplateNotExist);
                }
                // An empty list encodes to 0 and fails here as enumProjectPermissionEmpty; a sum
                // of 32 or more fails as enumProjectPermissionNotExist.
                IsValidPermission(iPermission);

                //can't edit project permission for user 'administrator'
                if (!this.m_isUser)
                {
                    // Only group assignments are checked, since the check loads a Group by the
                    // same id.
                    IsEditAdministrators();
                }

                //begin database transaction
                m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

                //search specified ProjectPermission
                ProjectPermissionAccess projectPermissionAccess = new ProjectPermissionAccess(this.m_objDbProvider);
                // The row is read again inside the RepeatableRead transaction, so an assignment
                // removed since construction raises enumProjectPermissionAssignmentNotExist before
                // the update runs.
                DataResultTable drtProjectPermission = projectPermissionAccess.SelectByProjectPermissionId(m_iProjectPermissionId);
                AssertHelper.AssertNotNull(drtProjectPermission, "DataResultTable drtProjectPermission");
                AssertHelper.Assert((drtProjectPermission.GetRows().Count<2), "ProjectPermission Id should be unique.");
                if (drtProjectPermission.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumProjectPermissionAssignmentNotExist);
                }
                //update the permission
                projectPermissionAccess.UpdateProjectPermission(m_iProjectPermissionId, iPermission);
                
                //commit database transaction
                m_objDbProvider.CommitTransaction();

                //update local data members
                this.m_aryProjectPermissionTypeList = aryProjectPermissionTypeList;
            }
			catch(ITAException e)
			{  
                //rollback database transaction
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
			}
			catch(System.SystemException se)
			{
                //rollback database transaction
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), se.Message);
                throw se;
			}
        }

        /// <summary>
        /// Deletes the assignment and then cleans notifications, all inside one serializable
        /// transaction; the existence and Administrators checks run before the transaction opens.
        /// </summary>
        public void Delete()
        {
            try
            {
                //make sure that Project or Template with the specified Id exists
                //Business layer programming principle 1.3.4
                ProjectOrTemplateAccess projectAccess = new ProjectOrTemplateAccess(this.m_objDbProvider);
                DataResultTable drtProjectOrTemplate = projectAccess.SelectByProjectOrTemplateId(this.m_iProjectOrTemplateId);
                if (drtProjectOrTemplate.GetRows().Count<1)
                {
                    throw new ITAException(EnumITAException.enumProjectOrTemplateNotExist);
                }
                //can't delete project permission for user 'administrator'
                if (!this.m_isUser)
                {
                    // Deleting a group assignment for the group named Administrators raises
                    // enumProjectPermissionDeleteAdministrators.
                    IsDeleteAdministrators();
                }
                
                //start transaction
                m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
                //get ProjectPermissionAccess object instance
                ProjectPermissionAccess ppAccess = new ProjectPermissionAccess(this.m_objDbProvider);
                //go to table's record set, according to ProjectPermissionId
                DataResultTable drtProjectPermission = null;
                // The row is re-read under the transaction; a missing row raises
                // enumProjectPermissionAssignmentNotExist and nothing is deleted.
                drtProjectPermission = ppAccess.SelectByProjectPermissionId(m_iProjectPermissionId);
                AssertHelper.AssertNotNull(drtProjectPermission, "DataResultTable drtProjectPermission");
                AssertHelper.Assert((drtProjectPermission.GetRows().Count<2), "GlobalPermission Id should be unique.");
                if (drtProjectPermission.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumProjectPermissionAssignmentNotExist);
                }
                //delete 
                ppAccess.Delete( m_iProjectPermissionId);

                // Both collections are created after the row is deleted, on the same provider and
                // within the open transaction.
                IssueTypes allIssueTypes = new IssueTypes(this.m_iProjectOrTemplateId, this.m_objDbProvider);
                ProjectPermissions allProjectPermissions = new ProjectPermissions(this.m_iProjectOrTemplateId, this.m_objDbProvider);

                // For each issue type of the project, a Notifications set is loaded and trimmed.
                // Any exception from one issue type is caught and ignored, so the loop continues
                // and the delete still commits.
                if( allIssueTypes.GetAllIssueTypes() != null )
                foreach (IssueType issueType in allIssueTypes.GetAllIssueTypes())
                {
                    Notifications nss = new Notifications(issueType.GetIssueTypeId(), this.m_objDbProvider);
                    try
                    {
                        if ( this.m_isUser )
                        {
                            // A user is removed from this issue type's notifications only if
                            // CheckHasProjectPermission reports no remaining permission for the
                            // id.
                            if (!allProjectPermissions.CheckHasProjectPermission(this.m_iUserOrGroupId, true))
                            {
                                nss.DeleteTheUser( this.m_iUserOrGroupId );
                            }
                        }
                        else
                        {
                            // For a group, the group itself is always removed; then each member
                            // user is removed unless CheckHasProjectPermission still reports
                            // permission for that user.
                            nss.DeleteTheGroup( this.m_iUserOrGroupId );

                            //delete notifications of group members left without project permissions
                            Group group = new Group(this.m_iUserOrGroupId, this.m_objDbProvider);
                            foreach (User user in group.GetMemberUsers())
                            {
                                if (!allProjectPermissions.CheckHasProjectPermission(user.GetUserId(), true))
                                {
                                    nss.DeleteTheUser(user.GetUserId());
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                //commit transaction
                m_objDbProvider.CommitTransaction();

            }
			catch(ITAException e)
			{  
                //rollback database transaction
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);

				throw e;
			}
			catch(System.SystemException se)
			{
                //rollback database transaction
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), se.Message);
                throw se;
			}
        }
 
        #endregion

        /// <summary>
        /// Decodes the stored integer bit by bit from the lowest: bit 0 ManageProject, 1
        /// ViewIssues, 2 EditIssues, 3 DeleteIssues, 4 ManageTeamQueries. Higher bits are ignored
        /// and zero raises enumProjectPermissionAssignmentNotExist. For example, 13 (binary 01101)
        /// gives ManageProject, EditIssues and DeleteIssues.
        /// </summary>
        private EnumProjectPermissionTypeArray ChangeProjectPermissionType(int iPermission)
        {
            EnumProjectPermissionTypeArray aryProjectPermissionTypeList = new EnumProjectPermissionTypeArray();

            if (iPermission == 0)
            {
                throw new ITAException(EnumITAException.enumProjectPermissionAssignmentNotExist);
            }
            // Each step tests the lowest remaining bit with % 2, then halves the value with
            // integer division to move on to the next bit.
            if (iPermission % 2 == 1)
            {
                aryProjectPermissionTypeList.Add(EnumProjectPermissionType.enumManageProject);
            }
            iPermission = iPermission / 2;
            if (iPermission % 2 == 1)
            {
                aryProjectPermissionTypeList.Add(EnumProjectPermissionType.enumViewIssues);
            }
            iPermission = iPermission / 2;
            if (iPermission % 2 == 1)
            {
                aryProjectPermissionTypeList.Add(EnumProjectPermissionType.enumEditIssues);
            }
            iPermission = iPermission / 2;
            if (iPermission % 2 == 1)
            {
                aryProjectPermissionTypeList.Add(EnumProjectPermissionType.enumDeleteIssues);
            }
            iPermission = iPermission / 2;
            if (iPermission % 2 == 1)
            {
                aryProjectPermissionTypeList.Add(EnumProjectPermissionType.enumManageTeamQueries);
            }	
            return aryProjectPermissionTypeList;	
        }
        /// <summary>
        /// Encodes a list by adding the integer value of each enum member; an empty list gives 0,
        /// and a type listed twice is added twice.
        /// </summary>
        private int ChangeProjectPermissionType(EnumProjectPermissionTypeArray aryProjectPermissionTypeList)
        {
            int iPermission = 0;
            for ( int i = 0; i < aryProjectPermissionTypeList.Count; i++)
            {
                EnumProjectPermissionType enumProjectPermissionType =  aryProjectPermissionTypeList.Get(i);
                iPermission = iPermission + (int)enumProjectPermissionType;
            }
            return iPermission;	
        }
        
        /// <summary>
        /// Accepts only 1 through 31, the values five bits can hold with at least one bit set; 0,
        /// values below 0 and values from 32 up raise different exceptions.
        /// </summary>
        private void IsValidPermission(int iPermission)
        {
            if (iPermission == 0)
            {
                throw new ITAException(EnumITAException.enumProjectPermissionEmpty);
            }
            
            //in the database,the permission is from 0 to 2^5-1
            if ((iPermission < 0) || (iPermission >= Math.Pow(2, 5)))
            {
                throw new ITAException(EnumITAException.enumProjectPermissionNotExist);
            }
        }
        
        /// <summary>
        /// Loads the group by the assignment's id and compares its name to Administrators exactly,
        /// case included; a match blocks the delete.
        /// </summary>
        private void IsDeleteAdministrators()
        {
            Group objAdministratorsGroup = new Group(m_iUserOrGroupId, m_objDbProvider);
            if (objAdministratorsGroup.GetName() == "Administrators")
            {
                throw new ITAException(EnumITAException.enumProjectPermissionDeleteAdministrators);
            }
        }

        /// <summary>
        /// Same exact-name test as IsDeleteAdministrators, but raising
        /// enumProjectPermissionSetAdministrators to block an edit.
        /// </summary>
        private void IsEditAdministrators()
        {
            Group objAdministratorsGroup = new Group(m_iUserOrGroupId, m_objDbProvider);
            if (objAdministratorsGroup.GetName() == "Administrators")
            {
                throw new ITAException(EnumITAException.enumProjectPermissionSetAdministrators);
            }
        }

    }
}
