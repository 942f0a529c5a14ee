/*
 * Manages the user and group permission assignments of one project or template, and stores each
 * assignment through ProjectPermissionAccess as an integer mask of five bits. Each instance is
 * bound to a project or template id and to a DbProvider that its methods share. Every writing
 * method begins a serializable transaction on that provider, commits on success, and rolls back
 * when an ITAException or SystemException escapes. The add methods encode a list of permission
 * types into a mask and validate it before inserting. The read and check methods decode stored
 * masks back into lists. The copy and init methods clear the project's assignments first and then
 * rebuild them on the same provider.
 */
using System;
using System.Collections;
using System.Data;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Caches no permission data: every call re-reads through new ProjectOrTemplateAccess or
	/// ProjectPermissionAccess objects built on the shared provider.
	/// </summary>
	public class ProjectPermissions
	{
		/// <summary>
		/// Id of the project or template whose assignments this instance reads and writes. It is
		/// set once at construction, and only the methods that query ProjectOrTemplateAccess check
		/// that it exists.
		/// </summary>
		private int					m_iProjectOrTemplateId;		
		/// <summary>
		/// Every data-access object created here uses this provider, and so do the nested calls
		/// between methods. For example, Delete called from CopyFromProjectPermission runs on the
		/// same provider the caller began its transaction on.
		/// </summary>
		private DbProvider			m_objDbProvider;
		

		public int GetProjectOrTemplateId()
		{
			return m_iProjectOrTemplateId;
		}
		

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}


		/// <summary>
		/// Only stores the two arguments and validates neither. A missing project therefore
		/// surfaces later, as enumProjectOrTemplateNotExist from the methods that look it up.
		/// </summary>
		public ProjectPermissions( int iProjectOrTemplateId, DbProvider objDbProvider )
		{
			try
			{		
				m_iProjectOrTemplateId = iProjectOrTemplateId;
				m_objDbProvider = objDbProvider;
				
			}
			catch ( ITAException objEx )		
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}
		}


		/// <summary>
		/// Add User's permission to the project or template
		/// </summary>
		/// <param name="isUser">true:user,false:group</param>
		/// <param name="iUserOrGroupId"></param>
		/// <param name="aryProjectPermissionTypeList"></param>
		/// <returns></returns>
		public int AddProjectPermission( bool isUser, int iUserOrGroupId, EnumProjectPermissionTypeArray aryProjectPermissionTypeList )
		{
			int iProjectPermissionId;
			
			try
			{
				// The existence check, the validation and the insert below all run in this one
				// serializable transaction. Any ITAException or SystemException rolls it back, so
				// no partial assignment is left behind.
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );
							
				// The mask is the sum of the enum values in the list. An empty list gives 0, which
				// IsValidateField rejects with enumProjectPermissionEmpty.
				int iPermission = ChangeProjectPermissionType( aryProjectPermissionTypeList );

				ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess( m_objDbProvider );
				DataResultTable dtProOfTemplate = objProjectOrTemplateAccess.SelectByProjectOrTemplateId( m_iProjectOrTemplateId );
				// No rows means the project or template id does not exist. Rows after the first
				// are not examined.
				if ( dtProOfTemplate.GetRows().Count < 1 )
				{
					throw new ITAException( EnumITAException.enumProjectOrTemplateNotExist );
				}

				// Rejects a mask of 0 or a mask outside 1..31. It also rejects a user or group
				// that already has a row in this project, so this path never adds a second row for
				// the same user or group.
				IsValidateField( isUser, iUserOrGroupId, iPermission );
	
				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				// The id returned by Insert is what the method hands back once the commit
				// succeeds.
				iProjectPermissionId = objProjectPermissionAccess.Insert( iPermission, iUserOrGroupId, isUser, m_iProjectOrTemplateId );

				m_objDbProvider.CommitTransaction();	

			}
			catch ( ITAException objEx )		
			{
				// Undoes the transaction, then logs the message and rethrows the same exception
				// object to the caller.
				m_objDbProvider.RollbackTransaction();				
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}

			return iProjectPermissionId;
		}



		/// <summary>
		/// Add User's permission to the project or template
		/// </summary>
		/// <param name="iUserId"></param>
		/// <param name="aryProjectPermissionTypeList"></param>
		/// <returns></returns>
		public int AddProjectPermissionToUser( int iUserId, EnumProjectPermissionTypeArray aryProjectPermissionTypeList )
		{
			int iProjectPermissionId;
			
			try
			{
				// Follows the same steps as AddProjectPermission with the user flag fixed to true.
				// Validation checks the id as a user, and the row is stored as a user assignment.
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );
							
				int iPermission = ChangeProjectPermissionType( aryProjectPermissionTypeList );

				ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess( m_objDbProvider );
				DataResultTable dtProOfTemplate = objProjectOrTemplateAccess.SelectByProjectOrTemplateId( m_iProjectOrTemplateId );
				if ( dtProOfTemplate.GetRows().Count < 1 )
				{
					throw new ITAException( EnumITAException.enumProjectOrTemplateNotExist );
				}
				
				IsValidateField( true, iUserId, iPermission );
	
				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				iProjectPermissionId = objProjectPermissionAccess.Insert( iPermission, iUserId, true, m_iProjectOrTemplateId );

				m_objDbProvider.CommitTransaction();	

			}
			catch ( ITAException objEx )		
			{
				m_objDbProvider.RollbackTransaction();				
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}

			return iProjectPermissionId;
		}


		/// <summary>
		/// Add Group's permission to the project or template
		/// </summary>
		/// <param name="iGroupId"></param>
		/// <param name="aryProjectPermissionTypeList"></param>
		/// <returns></returns>
		public int AddProjectPermissionToGroup( int iGroupId, EnumProjectPermissionTypeArray aryProjectPermissionTypeList )
		{
			int iProjectPermissionId;
			
			try
			{
				// Follows the same steps as AddProjectPermission with the user flag fixed to
				// false. Validation checks the id as a group, and the row is stored as a group
				// assignment.
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );
							
				int iPermission = ChangeProjectPermissionType( aryProjectPermissionTypeList );

				ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess( m_objDbProvider );
				DataResultTable dtProOfTemplate = objProjectOrTemplateAccess.SelectByProjectOrTemplateId( m_iProjectOrTemplateId );
				if ( dtProOfTemplate.GetRows().Count < 1 )
				{
					throw new ITAException( EnumITAException.enumProjectOrTemplateNotExist );
				}
				
				IsValidateField( false, iGroupId, iPermission );
	
				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				iProjectPermissionId = objProjectPermissionAccess.Insert( iPermission, iGroupId, false, m_iProjectOrTemplateId );

				m_objDbProvider.CommitTransaction();	

			}
			catch ( ITAException objEx )		
			{
				m_objDbProvider.RollbackTransaction();				
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}

			return iProjectPermissionId;
		}


		/// <summary>
		/// Check the user's permission that he can do something to the project
		/// </summary>
		/// <param name="iUserId"></param>
		/// <param name="enumProjectPermissionType"></param>
		public void CheckProjectPermission( int iUserId, EnumProjectPermissionType enumProjectPermissionType )
		{
			// Delegates with the inactive check turned on, so callers of this overload are refused
			// on projects that are neither active nor templates.
			CheckProjectPermission( iUserId, enumProjectPermissionType, true );
		}


        /// <summary>
        /// Check the user's permission that he can do something to the project
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="enumProjectPermissionType"></param>
        /// <param name="isCheckInaciveProject">If it needs check the inactive project</param>
        public void CheckProjectPermission(int iUserId, EnumProjectPermissionType enumProjectPermissionType, bool isCheckInaciveProject)
        {
            try
            {
                ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess(m_objDbProvider);
                // The first row of this lookup also supplies the IsActive and IsTemplate flags
                // tested next.
                DataResultTable dtProOfTemplate = objProjectOrTemplateAccess.SelectByProjectOrTemplateId(m_iProjectOrTemplateId);
                if (dtProOfTemplate.GetRows().Count < 1)
                {
                    throw new ITAException(EnumITAException.enumProjectOrTemplateNotExist);
                }

				// If you chage something in the inactive project, checkProjectPermission will throw Exceptiop.
                if (isCheckInaciveProject && !dtProOfTemplate.GetRow(0).GetBoolean(ProjectOrTemplateAccess.IsActive) && !dtProOfTemplate.GetRow(0).GetBoolean(ProjectOrTemplateAccess.IsTemplate))
                {
                    // Templates are exempt: only a row with IsActive false and IsTemplate false is
                    // refused. Passing false for isCheckInaciveProject skips this test entirely.
                    throw new ITAException(EnumITAException.enumProjectIsInactive);
                }

                //Check Permission
                int iPermissionType = (int)enumProjectPermissionType;                               
				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				// The integer value of the requested type is passed as the filter. Which rows come
				// back is decided by CheckUserPermission.
				DataResultTable dtProjectPermission = objProjectPermissionAccess.CheckUserPermission( iUserId, iPermissionType, m_iProjectOrTemplateId );
                
				if ( dtProjectPermission.GetRows().Count != 0 )				
				{
						//Right User
						foreach (DataResultRow objProjectPermission in dtProjectPermission.GetRows())
						{
                            // One row with a positive Permission value is enough to grant access
                            // and return. Rows holding 0 or less are passed over.
                            if (objProjectPermission.GetInt32(ProjectPermissionAccess.Permission) > 0)
							{
								return;
							}						
						}
				}

				// Reached only when no row granted access. Each of the five known types throws its
				// own not-exist code, so callers can tell which right was missing.
				switch (enumProjectPermissionType)
				{
					case EnumProjectPermissionType.enumManageProject:
						throw new ITAException( EnumITAException.enumProjectPermissionManageProjectNotExist );
					case EnumProjectPermissionType.enumViewIssues:
						throw new ITAException( EnumITAException.enumProjectPermissionViewIssuesNotExist );
					case EnumProjectPermissionType.enumEditIssues:
						throw new ITAException( EnumITAException.enumProjectPermissionEditIssuesNotExist );
					case EnumProjectPermissionType.enumDeleteIssues:
						throw new ITAException( EnumITAException.enumProjectPermissionDeleteIssuesNotExist );
					case EnumProjectPermissionType.enumManageTeamQueries:
						throw new ITAException( EnumITAException.enumProjectPermissionManageTeamQueriesNotExist );
					// Any other type value falls through here, and the method returns normally
					// even though no row granted it.
					default :
						break;
				}				
			}
			catch ( ITAException objEx )		
			{
				// This method begins no transaction, so its handlers only log and rethrow and
				// there is nothing to roll back.
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}
			
		}


		/// <summary>
		/// Get the complete list of permissions given to a user
		/// </summary>
		/// <param name="iUserId"></param>
		/// <returns></returns>
		public EnumProjectPermissionTypeArray GetProjectPermissionList( int iUserId )
		{
			// Starts empty and is returned empty when the user has no row with a positive mask.
			EnumProjectPermissionTypeArray aryProjectPermissionList = new EnumProjectPermissionTypeArray();
			DataResultTable dtUserPermissions = null;

			try
			{				
				ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess( m_objDbProvider );
				DataResultTable dtProOfTemplate = objProjectOrTemplateAccess.SelectByProjectOrTemplateId( m_iProjectOrTemplateId );
				if ( dtProOfTemplate.GetRows().Count < 1 )
				{
					throw new ITAException( EnumITAException.enumProjectOrTemplateNotExist );
				}

				// Unlike CheckProjectPermission, there is no switch to skip this test. A project
				// that is neither active nor a template always throws enumProjectIsInactive here.
				if ( !dtProOfTemplate.GetRow(0).GetBoolean( ProjectOrTemplateAccess.IsActive ) && !dtProOfTemplate.GetRow(0).GetBoolean( ProjectOrTemplateAccess.IsTemplate ) )
				{
					throw new ITAException( EnumITAException.enumProjectIsInactive );
				}

				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				// Several rows may come back, and their masks are merged into one list.
				dtUserPermissions = objProjectPermissionAccess.GetUserPermissions( iUserId, m_iProjectOrTemplateId );

				if ( dtUserPermissions.GetRows().Count != 0 )
				{
					//Check Permission
					foreach ( DataResultRow rowPermission in dtUserPermissions.GetRows() )
					{
						// Rows with a mask of 0 or less are skipped. This also keeps the decoding
						// step from throwing on a mask of 0.
						if ( rowPermission.GetInt32( ProjectPermissionAccess.Permission ) > 0 )
						{
							int iPermission = rowPermission.GetInt32( ProjectPermissionAccess.Permission );
							// Merges without duplicates. For example, rows with masks 2 then 3
							// first add view issues, then add manage project, and skip view issues
							// the second time because it is already present.
							aryProjectPermissionList = AddMoreProjectPermission( aryProjectPermissionList, iPermission );
						}
					}
				}
			}
			catch ( ITAException objEx )		
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}

			return aryProjectPermissionList;
		}

		/// <summary>
		/// Delete All the Permissions in this project
		/// </summary>
		public void Delete()
		{
			try
			{
				// Unlike DeleteTheGroupPermission, this method applies no Administrators guard.
				// InitProjectPermission and CopyFromProjectPermission call it to clear the project
				// before rebuilding it.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				objProjectPermissionAccess.DeletePermissionInProject( m_iProjectOrTemplateId );
		
				m_objDbProvider.CommitTransaction();

			}
			catch ( ITAException objEx )		
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}
		}


		/// <summary>
		/// Copy the project permissions from Source project to current project
		/// </summary>
		/// <param name="objSourceProjectPermissions"></param>
		public void CopyFromProjectPermission(ProjectPermissions objSourceProjectPermissions)
		{
			try
			{
				// The nested Delete and AddProjectPermission calls each begin and commit their own
				// transaction on this provider while this one is still open. How those
				// transactions nest is decided by DbProvider.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				//Delete the current permissions
				Delete();

				//Insert the user's permission to the destinate project
				foreach (ProjectPermission userProjectPermission in objSourceProjectPermissions.GetUserProjectPermissions())
				{
					// Each source assignment is decoded, re-encoded and re-validated, then
					// inserted as a new row with its own new id. Any validation error aborts the
					// copy and triggers this method's rollback.
					AddProjectPermission(userProjectPermission.GetIsUser(), userProjectPermission.GetUserOrGroupId(), userProjectPermission.GetProjectPermissionTypeList());
				}

				//Insert the group's permission to the destinate project
				foreach (ProjectPermission groupProjectPermission in objSourceProjectPermissions.GetGroupProjectPermissions())
				{
					// Groups are inserted after all users. Both source lists come back sorted by
					// name, so rows are inserted in that order.
					AddProjectPermission(groupProjectPermission.GetIsUser(), groupProjectPermission.GetUserOrGroupId(), groupProjectPermission.GetProjectPermissionTypeList());
				}
		
				m_objDbProvider.CommitTransaction();

			}
			catch ( ITAException objEx )		
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}
		}


		/// <summary>
		/// Init the project permission, Set the project creator as a manage project permission and administrator as a project member
		/// </summary>
		/// <param name="iProjectCreatorId"></param>
		public void InitProjectPermission( int iProjectCreatorId )
		{
			// Builds the full mask 1 + 2 + 4 + 8 + 16 = 31, which sets all five bits and so
			// decodes to every permission type.
			int iPermission = 1;
			iPermission += 2;
			iPermission += 4;
			iPermission += 8;
			iPermission += 16;

			try
			{
				// Delete runs first inside this transaction, so calling this method again replaces
				// the initial rows instead of adding to them.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				//Delete the current permissions
				Delete();
				
				//Set the project creator's permission as project manager
				Group objGroup = new Group( "Administrators", m_objDbProvider );
				// The Administrators group is found by its name. If the Group constructor throws,
				// the transaction is rolled back before any insert.
				int iGroupId = objGroup.GetGroupId();

				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				// Both inserts bypass IsValidateField, so no range or duplicate check applies. The
				// Administrators group gets mask 31, and the creator gets mask 1, which decodes to
				// manage project only.
				objProjectPermissionAccess.Insert( iPermission, iGroupId, false, m_iProjectOrTemplateId );
				objProjectPermissionAccess.Insert( 1, iProjectCreatorId, true, m_iProjectOrTemplateId );
		
				m_objDbProvider.CommitTransaction();

			}
			catch ( ITAException objEx )		
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}
		}


		/// <summary>
		/// Get the list of permissions Assigned to User, sorted by user name, in ascending order
		/// </summary>
		/// <returns></returns>
		public ProjectPermissionArray GetUserProjectPermissions()
		{
			// The handlers set this back to null, but they rethrow, so a caller never receives
			// that null.
			ProjectPermissionArray objUserProjectPermissionArray = null;

			try
			{
				objUserProjectPermissionArray = new ProjectPermissionArray();

				ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess( m_objDbProvider );
				DataResultTable dtProOfTemplate = objProjectOrTemplateAccess.SelectByProjectOrTemplateId( m_iProjectOrTemplateId );
				if ( dtProOfTemplate.GetRows().Count < 1 )
				{
					throw new ITAException( EnumITAException.enumProjectOrTemplateNotExist );
				}

				// Retrieve the user permission list
				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				DataResultTable dtUserList = objProjectPermissionAccess.GetUserList( m_iProjectOrTemplateId );

				ArrayList aryList = new ArrayList();
				// Keys are assignment ids as strings. After the name and id pairs are sorted, each
				// pair is mapped back to its object, and two users with the same name stay
				// separate. A repeated id would make Hashtable.Add throw an ArgumentException,
				// which the SystemException handler logs and rethrows.
				Hashtable hashtable = new Hashtable();

				//Get the permission data and save them in hashtable, it will help to get the User sorted by user name
				foreach (DataResultRow objProject in dtUserList.GetRows())
				{
					// Rows are not filtered by a positive mask first, unlike in
					// GetProjectPermissionList. A stored mask of 0 makes this decoding throw
					// enumProjectPermissionAssignmentNotExist, and the whole listing fails.
					EnumProjectPermissionTypeArray ryProjectPermissionTypeList = ChangeProjectPermissionType( objProject.GetInt32( ProjectPermissionAccess.Permission ) );
					
					ProjectPermission objProjectPermission = new ProjectPermission( objProject.GetInt32( ProjectPermissionAccess.ProjectPermissionId ), objProject.GetBoolean( ProjectPermissionAccess.IsUser ), objProject.GetInt32( ProjectPermissionAccess.UserOrGroupId ), objProject.GetInt32( ProjectPermissionAccess.ProjectId ), ryProjectPermissionTypeList, m_objDbProvider );
					hashtable.Add( objProject.GetInt32( ProjectPermissionAccess.ProjectPermissionId ).ToString(), objProjectPermission );

					// One User object is loaded per row just to obtain the sort key.
					User objUser = new User( objProject.GetInt32( ProjectPermissionAccess.UserOrGroupId ), m_objDbProvider );
					aryList.Add( new string[2] { objUser.GetUserName(), objProject.GetInt32( ProjectPermissionAccess.ProjectPermissionId ).ToString() } );
				}

				//Sort in asceding
				aryList = PopulatePublic.SortData( aryList, 0, EnumSortType.enumAsc );

				//To the result
				for ( int i = 0; i < aryList.Count; i++ )
				{
					// Walks the pairs in the order SortData produced on column 0, the name,
					// ascending. Column 1 holds the id used as the hashtable key.
					string[] strTemp = (string[])aryList[i];
					string strProjectPermissionId = strTemp[1];
					// Pairs whose id has no hashtable entry are skipped rather than added as null.
					if ( hashtable[strProjectPermissionId] != null )
					{
						ProjectPermission objUserProjectPermission = (ProjectPermission)hashtable[strProjectPermissionId];
						objUserProjectPermissionArray.Add( objUserProjectPermission );
					}
				}
			}
			catch ( ITAException objEx )		
			{
				objUserProjectPermissionArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				objUserProjectPermissionArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}

			return objUserProjectPermissionArray;
		}


		/// <summary>
		/// Get the list of permissions Assigned to Group, sorted by group name, in ascending order
		/// </summary>
		/// <returns></returns>
		public ProjectPermissionArray GetGroupProjectPermissions()
		{
			ProjectPermissionArray objGroupProjectPermissionArray = null;

			try
			{
				objGroupProjectPermissionArray = new ProjectPermissionArray();

				ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess( m_objDbProvider );
				DataResultTable dtProOfTemplate = objProjectOrTemplateAccess.SelectByProjectOrTemplateId( m_iProjectOrTemplateId );
				if ( dtProOfTemplate.GetRows().Count < 1 )
				{
					throw new ITAException( EnumITAException.enumProjectOrTemplateNotExist );
				}

				// Retrieve the group permission list
				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				// Mirrors GetUserProjectPermissions for group rows: the same hashtable keyed by
				// assignment id, and group names as the sort key.
				DataResultTable dtGroupList = objProjectPermissionAccess.GetGroupList( m_iProjectOrTemplateId );

				ArrayList aryList = new ArrayList();
				Hashtable hashtable = new Hashtable();

				//Get the permission data and save them in hashtable, it will help to get the Group sorted by group name
				foreach (DataResultRow objProject in dtGroupList.GetRows())
				{
					// As in the user listing, a stored mask of 0 throws here and aborts the whole
					// listing.
					EnumProjectPermissionTypeArray PryProjectPermissionTypeList = ChangeProjectPermissionType( objProject.GetInt32( ProjectPermissionAccess.Permission ) );
					
					ProjectPermission objProjectPermission = new ProjectPermission( objProject.GetInt32( ProjectPermissionAccess.ProjectPermissionId ), objProject.GetBoolean( ProjectPermissionAccess.IsUser ), objProject.GetInt32( ProjectPermissionAccess.UserOrGroupId ), objProject.GetInt32( ProjectPermissionAccess.ProjectId ), PryProjectPermissionTypeList, m_objDbProvider );
					hashtable.Add( objProject.GetInt32( ProjectPermissionAccess.ProjectPermissionId ).ToString(), objProjectPermission );

					// One Group object is loaded per row to obtain its name for sorting.
					Group objGroup = new Group( objProject.GetInt32( ProjectPermissionAccess.UserOrGroupId ), m_objDbProvider );
					aryList.Add( new string[2] { objGroup.GetName(), objProject.GetInt32( ProjectPermissionAccess.ProjectPermissionId ).ToString() } );
				}

				//Sort in asceding
				aryList = PopulatePublic.SortData( aryList, 0, EnumSortType.enumAsc );

				//To the result
				for ( int i = 0; i < aryList.Count; i++ )
				{
					string[] strTemp = (string[])aryList[i];
					string strProjectPermissionId = strTemp[1];
					if ( hashtable[strProjectPermissionId] != null )
					{
						ProjectPermission objGroupProjectPermission = (ProjectPermission)hashtable[strProjectPermissionId];
						objGroupProjectPermissionArray.Add( objGroupProjectPermission);
					}
				}
			}
			catch ( ITAException objEx )		
			{
				objGroupProjectPermissionArray = null;		
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				objGroupProjectPermissionArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}

			return objGroupProjectPermissionArray;
		}


		/// <summary>
		/// Delete the user's permission in this project
		/// </summary>
		/// <param name="iUserId"></param>
		public void DeleteTheUserPermission( int iUserId )
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );

				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				DataResultTable dtProjectPermission = objProjectPermissionAccess.SelectByUserId( iUserId, m_iProjectOrTemplateId );
				// The asserts state the rules this path expects: a non-null table, and at most one
				// row for this user in this project.
				AssertHelper.AssertNotNull( dtProjectPermission, "DataResultTable drtProjectPermission" );
				AssertHelper.Assert( dtProjectPermission.GetRows().Count < 2, "ProjectPermission Id should be unique." );

				// Deleting is skipped when the user has no row. Removing an unassigned user
				// therefore commits an empty transaction without error.
				if ( dtProjectPermission.GetRows().Count != 0 )
				{
					objProjectPermissionAccess.DeleteUserPermissionInProject( iUserId, m_iProjectOrTemplateId );
				}

				m_objDbProvider.CommitTransaction();

			}
			catch ( ITAException objEx )		
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}
		}


		/// <summary>
		/// Delete the group's permission in this project
		/// </summary>
		/// <param name="iGroupId"></param>
		public void DeleteTheGroupPermission( int iGroupId )
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );

				Group objGroup = new Group( iGroupId, m_objDbProvider );
				// A group named exactly Administrators cannot lose its assignment. The attempt
				// throws enumProjectPermissionAssignmentNotExist, and the transaction is rolled
				// back.
				if ( objGroup.GetName() == "Administrators" )
				{
					throw new ITAException( EnumITAException.enumProjectPermissionAssignmentNotExist );	
				}

				ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
				DataResultTable dtProjectPermission = objProjectPermissionAccess.SelectByGroupId( iGroupId, m_iProjectOrTemplateId );
				AssertHelper.AssertNotNull( dtProjectPermission, "DataResultTable drtProjectPermission" );
				AssertHelper.Assert( dtProjectPermission.GetRows().Count < 2, "ProjectPermission Id should be unique." );

				// As with users, a group without a row commits without deleting anything.
				if ( dtProjectPermission.GetRows().Count != 0 )
				{
					objProjectPermissionAccess.DeleteGroupPermissionInProject( iGroupId, m_iProjectOrTemplateId );
				}

				m_objDbProvider.CommitTransaction();

			}
			catch ( ITAException objEx )		
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}
		}
		

		/// <summary>
		/// Collects users who have an assignment row in this project, either directly or through
		/// any group they belong to. Each user appears at most once, in the order GetAllUsers
		/// returns them.
		/// </summary>
		public UserArray GetHasPermissionUsers()
		{
			UserArray objCanBeAssignedUserArray = null;

			try
			{
				objCanBeAssignedUserArray = new UserArray();

				//Get user array
				Users objUsers = new Users( m_objDbProvider );
				UserArray objUserArray = objUsers.GetAllUsers();

				foreach (User objUser in objUserArray)
				{
					int iUserId = objUser.GetUserId();

					//Check for user
					if ( CheckHasProjectPermission( iUserId, true ) )
					{
						objCanBeAssignedUserArray.Add( objUser );
						// continue skips the group scan, so a user with a direct row is added only
						// once.
						continue;
					}

					//Check in the groups that the user in
					GroupArray objUserInGroupArray = objUser.GetGroupsTheUserIn();

					foreach (Group objGroup in objUserInGroupArray)
					{
						int iUserInGroupId = objGroup.GetGroupId();

						if ( CheckHasProjectPermission( iUserInGroupId, false ) )
						{
							objCanBeAssignedUserArray.Add( objUser );
							// break stops at the first assigned group, so a user in several
							// assigned groups is still added only once.
							break;
						}
					}
				}
			}
			catch ( ITAException objEx )		
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}

			return objCanBeAssignedUserArray;
		}


		/// <summary>
		/// Collects each group that has an assignment row in this project, in GetAllGroups order,
		/// issuing one query per group.
		/// </summary>
		public GroupArray GetHasPermissionGroups()
		{
			GroupArray objCanBeAssignedGroupArray = null;

			try
			{
				objCanBeAssignedGroupArray = new GroupArray();

				//Get group array
				Groups objGroups = new Groups( m_objDbProvider );
				GroupArray objGroupArray = objGroups.GetAllGroups();

				foreach (Group objGroup in objGroupArray)
				{
					int iGroupId = objGroup.GetGroupId();

					//Check for group
					if ( CheckHasProjectPermission( iGroupId , false ) )
					{
						objCanBeAssignedGroupArray.Add( objGroup );
					}
				}
			}
			catch ( ITAException objEx )		
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 	
			}
			catch ( SystemException objEx )
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objEx.Message);
				throw objEx; 
			}

			return objCanBeAssignedGroupArray;
		}


		/// <summary>
		/// Check If the user or the group has permission of the project
		/// </summary>
		/// <param name="iUserIdOrGroupId"></param>
		/// <param name="isUser"></param>
		/// <returns>true:has,false:not has</returns>
		public bool CheckHasProjectPermission( int iUserIdOrGroupId, bool isUser )
		{
			// Users are checked with GetUserPermissions and groups with SelectByGroupId. Any
			// returned row counts as having permission, whatever its mask, including 0.
			ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
			DataResultTable dtProjectPermission = null;	

			//for user
			if ( isUser )
			{
				dtProjectPermission = objProjectPermissionAccess.GetUserPermissions( iUserIdOrGroupId, m_iProjectOrTemplateId );
	
				if ( dtProjectPermission.GetRows().Count != 0 )
				{
					return true;
				}
				
			}
			//for group
			else
			{
				Group objGroup = new Group( iUserIdOrGroupId, m_objDbProvider );
				dtProjectPermission = objProjectPermissionAccess.SelectByGroupId( iUserIdOrGroupId , m_iProjectOrTemplateId );	

				if ( dtProjectPermission.GetRows().Count != 0 )
				{
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Check if the user has assigned permission to the user or group
		/// </summary>
		/// <param name="iUserOrGroupId"></param>
		/// <param name="isUser"></param>
		/// <returns></returns>
		public bool CheckHasAssignProjectPermission( int iUserOrGroupId, bool isUser )
		{
			// For users this uses SelectByUserId, not GetUserPermissions as
			// CheckHasProjectPermission does, so only the rows SelectByUserId returns count. A
			// null table is treated like an empty one and gives false.
			ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
			DataResultTable dtProjectPermission = null;	

			//for user
			if ( isUser )
			{
				dtProjectPermission = objProjectPermissionAccess.SelectByUserId( iUserOrGroupId , m_iProjectOrTemplateId );	
			}
			//for group
			else
			{
				dtProjectPermission = objProjectPermissionAccess.SelectByGroupId( iUserOrGroupId , m_iProjectOrTemplateId );	
			}

			if ( dtProjectPermission == null || dtProjectPermission.GetRows().Count == 0 )
			{
				return false;
			}
			else
			{
				return true;
			}
		}


		/// <summary>
		/// Decodes the mask from the lowest bit: bit 0 manage project, bit 1 view issues, bit 2
		/// edit issues, bit 3 delete issues, bit 4 manage team queries. Higher bits are ignored.
		/// For example, 13 is odd and adds manage project; 6 is even and skips view; 3 is odd and
		/// adds edit; 1 is odd and adds delete; 0 skips team queries.
		/// </summary>
		private EnumProjectPermissionTypeArray ChangeProjectPermissionType( int iPermission )
		{
			EnumProjectPermissionTypeArray aryProjectPermissionTypeList = new EnumProjectPermissionTypeArray();

			// A mask of 0 throws here instead of returning an empty list.
			if ( iPermission == 0 )
			{
				throw new ITAException( EnumITAException.enumProjectPermissionAssignmentNotExist );
			}

			//Check Permission		
			if ( iPermission % 2 == 1 )
			{
				aryProjectPermissionTypeList.Add( EnumProjectPermissionType.enumManageProject );
			}
			
			// Integer division by 2 moves the next bit into the lowest position. For a negative
			// mask, C# remainders are 0 or -1, so no type is ever added.
			iPermission = iPermission / 2;
			if ( iPermission % 2 == 1 )
			{
				aryProjectPermissionTypeList.Add( EnumProjectPermissionType.enumViewIssues );
			}
			
			iPermission = iPermission / 2;
			if ( iPermission % 2 == 1 )
			{
				aryProjectPermissionTypeList.Add( EnumProjectPermissionType.enumEditIssues );
			}
			
			iPermission = iPermission / 2;
			if ( iPermission % 2 == 1 )
			{
				aryProjectPermissionTypeList.Add( EnumProjectPermissionType.enumDeleteIssues );
			}

			iPermission = iPermission / 2;
			if ( iPermission % 2 == 1 )
			{
				aryProjectPermissionTypeList.Add( EnumProjectPermissionType.enumManageTeamQueries );
			}
			
			return aryProjectPermissionTypeList;
		}


		/// <summary>
		/// Encodes by adding each entry's enum value. An empty list yields 0. A type listed twice
		/// is added twice, so the sum is then no longer the sum of distinct types.
		/// </summary>
		private int ChangeProjectPermissionType( EnumProjectPermissionTypeArray aryProjectPermissionTypeList )
		{
			int iPermission = 0;
			for ( int i = 0; i < aryProjectPermissionTypeList.Count; i++ )
			{
				EnumProjectPermissionType enumProjectPermission = aryProjectPermissionTypeList.Get( i );
				iPermission += (int)enumProjectPermission;
			}

			return iPermission;
		}


		/// <summary>
		/// Appends each decoded type not already present and returns the very list it was given, so
		/// the caller's list is changed in place.
		/// </summary>
		private EnumProjectPermissionTypeArray AddMoreProjectPermission( EnumProjectPermissionTypeArray aryProjectPermissionList, int iPerssion )
		{
			EnumProjectPermissionTypeArray aryTempList = ChangeProjectPermissionType( iPerssion );
			bool isHas = false;

			// Add into list if it has not been in the list.
			for ( int i = 0; i < aryTempList.Count; i++ )
			{
				// isHas is cleared on each mismatch and set on the first match, so after this loop
				// it is true only when the type was found. With the list still empty, the loop
				// does not run and isHas stays false from its initial value, so the first type is
				// added.
				for ( int j = 0; j < aryProjectPermissionList.Count; j++ )
				{
					if ( aryTempList.Get( i ) == aryProjectPermissionList.Get( j ) )
					{
						isHas = true;
						break;
					}
					else
					{
						isHas = false;
					}
				}

				if ( !isHas )
				{
					aryProjectPermissionList.Add( aryTempList.Get( i ) );
				}
			}

			return aryProjectPermissionList;
		}


		/// <summary>
		/// Checks the mask range first, then the user or group. Each failure throws, so the calling
		/// add method rolls back its transaction.
		/// </summary>
		private void IsValidateField( bool isUser, int iUserOrGroupId, int iPermission )
		{
			IsValidPermission( iPermission );

			//assign user
			if ( isUser )
			{
				IsValidUser( iUserOrGroupId );
			}
			//assign group
			else
			{
				IsValidGroup( iUserOrGroupId );
			}
		}


		private void IsValidUser( int iUserId )
		{
			// The User instance is not kept. Only the constructor call, and whatever it throws for
			// this id, matters here.
			new User( iUserId, m_objDbProvider );

			DataResultTable dtProjectPermission = null;
			ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
			dtProjectPermission = objProjectPermissionAccess.SelectByUserId( iUserId, m_iProjectOrTemplateId );

			//For add operatio
			if ( dtProjectPermission.GetRows().Count >= 1 )
			{
				// Any existing row for this user in the project blocks a new one, whatever that
				// row's mask.
				throw new ITAException( EnumITAException.enumProjectPermissionUserExist );
			}
		}


		private void IsValidGroup( int iGroupId )
		{
			// The Group instance is not kept. Only the constructor call, and whatever it throws
			// for this id, matters here.
			new Group( iGroupId, m_objDbProvider );

			DataResultTable dtProjectPermission = null;
			
			ProjectPermissionAccess objProjectPermissionAccess = new ProjectPermissionAccess( m_objDbProvider );
			dtProjectPermission = objProjectPermissionAccess.SelectByGroupId( iGroupId, m_iProjectOrTemplateId );

			if ( dtProjectPermission.GetRows().Count >= 1 )
			{
				// Any existing row for this group in the project blocks a new one, whatever that
				// row's mask.
				throw new ITAException( EnumITAException.enumProjectPermissionGroupExist );
			}
		}


		private void IsValidPermission( int iPermission )
		{
			if ( iPermission == 0 )
			{
				throw new ITAException( EnumITAException.enumProjectPermissionEmpty );
			}

			// Valid masks are 1 to 31, the five bits that Math.Pow(2, 5) = 32 bounds. Negative
			// masks fail here too, while 0 was already rejected above with its own code.
			if ( iPermission  < 0 || iPermission >= System.Math.Pow( 2, 5 ) )
			{
				throw new ITAException( EnumITAException.enumProjectPermissionNotExist );
			}
		}
	}
}
