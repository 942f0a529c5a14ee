/*
 * Manages the permission rows that decide who may use one workflow transition, bound to a
 * transition id and a DbProvider given at construction. Every read goes through
 * GetAllTransitionPermissionsInIssueType, which loads all rows for the transition into
 * TransitionPermission objects. The not-in lists, the duplicate check, the delete loops and the
 * copy all reuse that load. Writes run inside a serializable transaction on the shared provider;
 * when an ITAException or SystemException escapes, the transaction is rolled back, the message is
 * logged and the exception is rethrown. AddTransitionPermission checks the transition, the user or
 * group and uniqueness before it inserts, and CheckPermission treats an empty list as open to
 * everyone.
 */
using System;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public class TransitionPermissions
	{
		// data to store
		private DbProvider m_objDbProvider;
		/// <summary>
		/// Transition whose permissions every method reads and writes; it is set once in the
		/// constructor and never changed.
		/// </summary>
		private int m_iTransitionId;

		#region properties

		public int GetTransitionId() 
		{
			return this.m_iTransitionId;
		}
		public DbProvider GetDbProvider() 
		{
			return this.m_objDbProvider;
		}
		#endregion
		#region constructor

		public TransitionPermissions(int iTransitionId, DbProvider objDbProvider)
		{
			// The provider is required because every method uses it. The transition id is not
			// checked here; it is only checked when AddTransitionPermission validates.
			AssertHelper.Assert (objDbProvider != null, "DbProvider cannot be null.");
			this.m_objDbProvider = objDbProvider;
			m_iTransitionId = iTransitionId;
		}
		#endregion
		#region data access

		// Get users that are not in this permission.
		public UserArray GetUsersNotInTransitionPermission () 
		{
			UserArray arrUserArray = new UserArray ();
			// Filled from either the project or the project template, depending on which one owns
			// the issue type.
			UserArray arrUserArrayInIssueTypeProject = null;

			try
			{
				// 获取所有可用于阅读权限的用户
				WorkflowTransition objWorkflowTransition = new WorkflowTransition(m_iTransitionId, m_objDbProvider);
				// The candidates are the members of the project or project template that owns the
				// transition's issue type. GetIsProjectTemplate chooses which, because both kinds
				// of owner are identified through GetProjectOrTemplateId.
				IssueType objIssueType = new IssueType (objWorkflowTransition.GetIssueTypeId(), m_objDbProvider);
				if (!objIssueType.GetIsProjectTemplate())
				{
					Project objProject = new Project (objIssueType.GetProjectOrTemplateId(), m_objDbProvider);
					arrUserArrayInIssueTypeProject = objProject.GetProjectMemberUsers();
				}
				else
				{
					ProjectTemplate objProjectTemplate = new ProjectTemplate(objIssueType.GetProjectOrTemplateId(), m_objDbProvider);
					arrUserArrayInIssueTypeProject = objProjectTemplate.GetProjectTemplateMemberUsers();
				}

				// 获取权限中已有用户
				TransitionPermissionArray arrTransitionPermissionArray = objWorkflowTransition.GetTransitionPermissions().GetAllTransitionPermissionsInIssueType();

				// 去除权限中已有用户
				int i = 0;
				// Keeps each member that no user-type permission names. The inner loop counts
				// entries until it finds a match, so i reaches Count only when nothing matched.
				// Example: with permissions [group 5, user 7], user 7 stops at i = 1 and is
				// skipped, while user 9 ends at i = 2 and is kept.
				foreach (User objUserInIssueTypeProject in arrUserArrayInIssueTypeProject)
				{
					i = 0;
					foreach (TransitionPermission objTransitionPermission in arrTransitionPermissionArray)
					{
						// GetIsUser must be tested along with the id, because a group entry can
						// carry the same number as a user id.
						if (objTransitionPermission.GetIsUser() && objTransitionPermission.GetUserOrGroupId()==objUserInIssueTypeProject.GetUserId()) 
						{
							break;
						}
						i++;
					}
					if (i >= arrTransitionPermissionArray.Count)
					{
						arrUserArray.Add (objUserInIssueTypeProject);
					}
				}

				// Sorted through reflection on the GetUserName method of User.
				arrUserArray.Sort (typeof (User), "GetUserName", true);
			}
			catch (ITAException objITAException)
			{
				arrUserArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				throw (objITAException);
			}
			catch (SystemException objSystemException)
			{
				arrUserArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}
			return arrUserArray;
		}

		// Get groups that are not in this permission.
		public GroupArray GetGroupsNotInTransitionPermission () 
		{
			GroupArray arrGroupArray = new GroupArray ();
			// Filled from either the project or the project template, as in the user variant.
			GroupArray arrGroupArrayInIssueTypeProject = null;
			
			try
			{
				// 获取所有可用于阅读权限的组
				WorkflowTransition objWorkflowTransition = new WorkflowTransition(m_iTransitionId, m_objDbProvider);
				IssueType objIssueType = new IssueType (objWorkflowTransition.GetIssueTypeId(), m_objDbProvider);
				if (!objIssueType.GetIsProjectTemplate())
				{
					Project objProject = new Project (objIssueType.GetProjectOrTemplateId(), m_objDbProvider);
					arrGroupArrayInIssueTypeProject = objProject.GetProjectMemberGroups();
				}
				else
				{
					ProjectTemplate objProjectTemplate = new ProjectTemplate(objIssueType.GetProjectOrTemplateId(), m_objDbProvider);
					arrGroupArrayInIssueTypeProject = objProjectTemplate.GetProjectTemplateMemberGroups();
				}

				// 获取权限中已有组
				TransitionPermissionArray arrTransitionPermissionArray = objWorkflowTransition.GetTransitionPermissions().GetAllTransitionPermissionsInIssueType();

				// 去除权限中已有组
				int i = 0;
				// Same filter as the user variant, but only entries with GetIsUser false are
				// compared with group ids.
				foreach (Group objGroupInIssueTypeProject in arrGroupArrayInIssueTypeProject)
				{
					i = 0;
					foreach (TransitionPermission objTransitionPermission in arrTransitionPermissionArray)
					{
						if (!objTransitionPermission.GetIsUser() && objTransitionPermission.GetUserOrGroupId()==objGroupInIssueTypeProject.GetGroupId()) 
						{
							break;
						}
						i++;
					}
					if (i >= arrTransitionPermissionArray.Count)
					{
						arrGroupArray.Add (objGroupInIssueTypeProject);
					}
				}
				arrGroupArray.Sort (typeof (Group), "GetName", true);
			}
			catch (ITAException objITAException)
			{
				arrGroupArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				throw (objITAException);
			}
			catch (SystemException objSystemException)
			{
				arrGroupArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}
			return arrGroupArray;
		}
	
		public TransitionPermissionArray GetAllTransitionPermissionsInIssueType ()
		{
			TransitionPermissionArray arrTransitionPermissionArray = new TransitionPermissionArray();

			try
			{
				DataAccess.TransitionPermissionAccess objTransitionPermissionAccess = new DataAccess.TransitionPermissionAccess(m_objDbProvider);
                // All rows for this transition. A null table fails the assert before the loop
                // starts.
                DataResultTable drtTransitionPermissionAccess = objTransitionPermissionAccess.GetList(m_iTransitionId);
                AssertHelper.AssertNotNull(drtTransitionPermissionAccess, "DataResultTable drtTransitionPermissionAccess  cannot be null.");

				TransitionPermission objTransitionPermission;
				foreach (DataResultRow drrTransitionPermission in drtTransitionPermissionAccess.GetRows ())
				{
					// Columns are read by the name constants of TransitionPermissionAccess, so the
					// query must return them under those names.
					objTransitionPermission = new TransitionPermission (drrTransitionPermission.GetInt32(DataAccess.TransitionPermissionAccess.TransitionPermissionId),
						drrTransitionPermission.GetInt32(DataAccess.TransitionPermissionAccess.TransitionId),
						drrTransitionPermission.GetBoolean(DataAccess.TransitionPermissionAccess.IsUser),
						drrTransitionPermission.GetInt32(DataAccess.TransitionPermissionAccess.UserOrGroupId),
						m_objDbProvider);
					arrTransitionPermissionArray.Add (objTransitionPermission);
				}
			}
			catch (ITAException objITAException)
			{
				arrTransitionPermissionArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				throw (objITAException);
			}
			catch (SystemException objSystemException)
			{
				arrTransitionPermissionArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}

			return arrTransitionPermissionArray;
		}

		// Add a transition permission. Throws if the transition, user or group does not exist,
		// or if this permission already exists.
		public int AddTransitionPermission (Boolean isUser, int iUserOrGroupId)
		{
			try
			{
				// Validation runs inside the same serializable transaction as the insert, so the
				// existence and duplicate checks are made within it.
				this.m_objDbProvider.BeginTransaction (IsolationLevel.Serializable);

				ValidateFields (isUser, iUserOrGroupId);

				DataAccess.TransitionPermissionAccess objTransitionPermissionAccess = new DataAccess.TransitionPermissionAccess(m_objDbProvider);
				// The new row's id comes from the access layer's Insert and is returned to the
				// caller.
				int iTransitionPermissionId = objTransitionPermissionAccess.Insert(m_iTransitionId, iUserOrGroupId, isUser);

				this.m_objDbProvider.CommitTransaction ();

				return iTransitionPermissionId;
			}
			catch (ITAException objITAException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				// An ITAException is wrapped with a short context message, while a SystemException
				// is rethrown unwrapped.
				throw new ITAException (" transition permission", objITAException);
			}
			catch (SystemException objSystemException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}
		}

		#region delete

		public void DeleteAllPermission ()
		{
			try
			{
				this.m_objDbProvider.BeginTransaction (IsolationLevel.Serializable);

				// The list is loaded inside the transaction and each entry is removed through its
				// own Delete. When any entry fails, the catch rolls back this call's transaction.
				foreach (TransitionPermission objTransitionPermission in GetAllTransitionPermissionsInIssueType())
				{
					objTransitionPermission.Delete ();
				}

				this.m_objDbProvider.CommitTransaction ();
			}
			catch (ITAException objITAException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				throw (objITAException);
			}
			catch (SystemException objSystemException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}
		}

		// Copy from another one.
		public void CopyFromTransitionPermissions (TransitionPermissions objSourceTransitionPermissions)
		{
			// Each source entry is re-added through AddTransitionPermission, which opens and
			// commits its own transaction for each entry. It throws on a user or group this
			// transition already has, and that stops the loop.
			TransitionPermissions objTransitionPermissions = new TransitionPermissions (this.m_iTransitionId, this.m_objDbProvider);
			TransitionPermissionArray arrSourceTransitionPermissionArray = objSourceTransitionPermissions.GetAllTransitionPermissionsInIssueType();
			foreach (TransitionPermission objTransitionPermission in arrSourceTransitionPermissionArray)
			{
				objTransitionPermissions.AddTransitionPermission (objTransitionPermission.GetIsUser(), objTransitionPermission.GetUserOrGroupId());
			}
		}

		// When the user is deleted, then delete the transitions related with this user.
		public void DeleteTheUser (int iUserId)
		{
			try
			{
				this.m_objDbProvider.BeginTransaction (IsolationLevel.Serializable);

				// Every permission of the transition receives the id;
				// TransitionPermission.DeleteTheUser decides what each entry removes.
				foreach (TransitionPermission objTransitionPermission in GetAllTransitionPermissionsInIssueType ())
				{
					objTransitionPermission.DeleteTheUser (iUserId);
				}

				this.m_objDbProvider.CommitTransaction ();
			}
			catch (ITAException objITAException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				throw (objITAException);
			}
			catch (SystemException objSystemException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}
		}

		// When the group is deleted, then delete the transitions related with this group.
		public void DeleteTheGroup (int iGroupId)
		{
			try
			{
				this.m_objDbProvider.BeginTransaction (IsolationLevel.Serializable);

				// Same pattern as DeleteTheUser, with the group id passed to each entry.
				foreach (TransitionPermission objTransitionPermission in GetAllTransitionPermissionsInIssueType ())
				{
					objTransitionPermission.DeleteTheGroup (iGroupId);
				}

				this.m_objDbProvider.CommitTransaction ();
			}
			catch (ITAException objITAException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				throw (objITAException);
			}
			catch (SystemException objSystemException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}
		}
		#endregion

		/// <summary>
		/// check if a user have the permission to use the transition
		/// </summary>
		/// <param name="userId">user id</param>
		/// <returns>true if permitted</returns>
		public bool CheckPermission(int userId) 
		{
			// An empty permission list means the transition is unrestricted, so any user id
			// passes.
			if (GetAllTransitionPermissionsInIssueType().Count == 0) 
			{// if the Transition permission table is empty,then return true.
				return true;
			}

			// check if "Everyone" have permission
			Group objGroup = new Group("Everyone",m_objDbProvider);
			DataAccess.TransitionPermissionAccess objTransitionPermissionAccess = new DataAccess.TransitionPermissionAccess(m_objDbProvider);
			// The Everyone group is loaded by name and its id is looked up for this transition;
			// any matching row grants access to every user.
			DataResultTable drtTransitionPermisstionAccess = objTransitionPermissionAccess.SelectByGroupId(objGroup.GetGroupId(),m_iTransitionId);
			if (drtTransitionPermisstionAccess.GetRows().Count > 0) 
			{
				return true;
			}
			// check if the user have permission
			drtTransitionPermisstionAccess = objTransitionPermissionAccess.SelectByUserId(userId, m_iTransitionId);
			// Otherwise only a direct user entry grants access. Entries for groups other than
			// Everyone are not consulted in this method.
			if (drtTransitionPermisstionAccess.GetRows().Count > 0) 
			{
				return true;
			}
			return false;
		}

		#endregion //data access

		#region private methods about check

		// Add need to validate these fields.
		// isUser and UserOrGroupId must be used together.
		private void ValidateFields (Boolean isUser, int iUserOrGroupId)
		{
			// Order matters: the transition and the user or group are loaded first, so a missing
			// one throws before the duplicate scan runs.
			IsValidTransition();
			IsValidUserOrGroup(isUser, iUserOrGroupId);
			IsPermissionExist(isUser, iUserOrGroupId);
		}
		// If transition is not exist, loading it throws.
		private void IsValidTransition ()
		{
			WorkflowTransition objWorkflowTransition = new WorkflowTransition (m_iTransitionId, this.m_objDbProvider);
		}
		
		// If user or group is not exist, loading it throws.
		private void IsValidUserOrGroup (Boolean isUser, int iUserOrGroupId)
		{
			if (isUser) 
			{
				User objUser = new User (iUserOrGroupId, this.m_objDbProvider);
			}
			else 
			{
				Group objGroup = new Group (iUserOrGroupId, this.m_objDbProvider);
			}
		} 

		// If this permission is already exist, throw exception.
		private void IsPermissionExist (bool isUser, int iUserOrGroupId)
		{
			if (GetIsPermissionExist (isUser, iUserOrGroupId)) 
			{
				throw new ITAException (EnumITAException.enumTransitionPermissionExist);
			}
		}

		// Whether this permission already exists.
		private bool GetIsPermissionExist (Boolean isUser, int iUserOrGroupId)
		{
			TransitionPermissionArray arrTransitionPermissionArray = GetAllTransitionPermissionsInIssueType ();
			foreach (TransitionPermission objTransitionPermission in arrTransitionPermissionArray)
			{
				// Matches on transition, kind and id together, so user 3 and group 3 count as
				// different permissions.
				if (objTransitionPermission.GetTransitionId() == m_iTransitionId && objTransitionPermission.GetIsUser() == isUser && objTransitionPermission.GetUserOrGroupId() == iUserOrGroupId) 
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
