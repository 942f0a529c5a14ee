/*
 * Manages one user's saved issue queries through a single DbProvider. The same provider is passed
 * to every data-access and business object the class builds, and its transactions are begun,
 * committed and rolled back here. Creating a query goes through the private AddQuery, which trims
 * and validates the name, checks permissions when asked, inserts the record, and then fills in
 * default conditions, display columns and sort order. The listing methods turn the rows
 * QueryAccess returns into a QueryArray of Query objects. InitQueries, CopyFromQuery and the
 * delete methods open their own serializable transaction and call AddQuery or Query.Delete while
 * it is still open, so they depend on DbProvider accepting a BeginTransaction while one is already
 * active.
 */
using System;
using System.Reflection;
using System.Text;
using System.Data;

using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	public class Queries
	{
		// Private attributes
		private int m_iUserId;
		/// <summary>
		/// Provider shared with every collaborator built in this class. It is also the object whose
		/// transaction each write method begins and ends.
		/// </summary>
		private DbProvider m_objDbProvider;

		public int GetUserId()
		{
			return m_iUserId;
		}

		/// <summary>
		/// Neither argument is checked for null here. A null provider only fails later, at the
		/// first method that uses it.
		/// </summary>
		public Queries(int iUserId, DbProvider objDbProvider)
		{
			m_iUserId = iUserId;
			m_objDbProvider = objDbProvider;
		}

		public int AddGlobalQuery(string strName, bool isPublic)
		{
            return AddQuery(0, strName, isPublic, EnumQueryType.enumCommon, true);
		}

		public int AddQuery(int iProjectId, string strName, bool isPublic)
		{
            return AddQuery(iProjectId, strName, isPublic, EnumQueryType.enumCommon, true);
		}

		/// <summary>
		/// Project id 0 means a global query. When isCheckPermission is false, no permission check
		/// runs, but the name is still validated. InitQueries and CopyFromQuery rely on this to
		/// create queries with their own checks or none. Returns the id that QueryAccess.Insert
		/// assigns.
		/// </summary>
		private int AddQuery(int iProjectId, string strName, bool isPublic, EnumQueryType enumQueryType, bool isCheckPermission)
		{
			int iQueryId = 0; // The id of new Query
			try
			{
				// Serializable isolation keeps the duplicate-name check and the insert within one
				// transaction. This is how a name that passes validation is the one inserted.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				// Trim runs before validation, so a name of only spaces becomes "" and is rejected
				// as empty. A null name throws NullReferenceException here, which the
				// SystemException handler rolls back.
				strName = strName.Trim();

				// Validate editable fields
				ValidateFields(iProjectId, strName, isPublic);

				// Decision table: public project query needs enumManageTeamQueries on that
				// project; public global query needs the global enumTeamQueriesManagement
				// permission; a private query of either kind needs no permission at all.
				if (isCheckPermission)
				{
					// When public, need permission
					if (iProjectId != 0 && isPublic != false)
					{
						ProjectPermissions objProjectPermissions = new ProjectPermissions(iProjectId, m_objDbProvider);
						objProjectPermissions.CheckProjectPermission(m_iUserId, EnumProjectPermissionType.enumManageTeamQueries, true);
					}
					else if (iProjectId == 0)
					{
						if (isPublic)
						{
							GlobalPermissions objGlobalPermissions = new GlobalPermissions(m_objDbProvider);
							objGlobalPermissions.CheckGlobalPermission(m_iUserId, EnumGlobalPermissionType.enumTeamQueriesManagement);
						}
					}
				}

				// The query row must exist first because the three Init calls below are keyed by
				// the new iQueryId. If any Init call fails, the rollback also removes the inserted
				// row.
				QueryAccess objQueryAccess = new QueryAccess(m_objDbProvider);
				// Add Query Record
				iQueryId = objQueryAccess.Insert(iProjectId, strName, isPublic, m_iUserId, enumQueryType, 20);

				// Init Query Condition
				QueryConditions objQueryConditions = new QueryConditions(iQueryId, m_objDbProvider);
				objQueryConditions.InitQueryConditions();

				// Init Display Column
				QueryDisplayColumns objQueryDisplayColumns = new QueryDisplayColumns(iQueryId, m_objDbProvider);
				objQueryDisplayColumns.InitDisplayColumns();

				// Init Query Order
				QueryOrder objQueryOrder = new QueryOrder(iQueryId, m_objDbProvider);
				objQueryOrder.InitQueryOrder();
			
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				// Both handlers roll back, log the message under this method's name and rethrow.
				// Callers see the original exception after the transaction has been undone.
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return iQueryId;
		}

		/// <summary>
		/// Get a collection of Global Team Queries
		/// </summary>
		public QueryArray GetGlobalTeamQueries()
		{
			return GetTeamQueries(0);
		}

		/// <summary>
		/// Get a collection of Team Queries
		/// </summary>
		public QueryArray GetTeamQueries(int iProjectId)
		{
			QueryArray objQueryArray = null;

			try
			{
				objQueryArray = new QueryArray();
				if (iProjectId != 0)
				{
					Project objProject = new Project(iProjectId, m_objDbProvider);
					if (!objProject.GetIsActive())
					{
						throw new ITAException(EnumITAException.enumProjectIsInactive);
					}

					ProjectPermissions objProjectPermissions = new ProjectPermissions(iProjectId, m_objDbProvider);
					if(!objProjectPermissions.CheckHasProjectPermission(m_iUserId, true))
					{
						throw new ITAException(EnumITAException.enumHasNoneProjectPermissionWhenViewQuery);
					}
				}

				QueryAccess objQueryAccess = new QueryAccess(m_objDbProvider);
				DataResultTable objDataTable = objQueryAccess.SelectPublicQueriesByProjectId(iProjectId);
			
				Query objQuery = null;
				// Any stored type value other than enumMyWatch is mapped to enumCommon. For
				// example, a row with QueryType equal to (int)enumMyWatch gives a My Watch query,
				// and a row with any other number gives a common one.
				foreach (DataResultRow objRow in objDataTable.GetRows())
				{
					objQuery = new Query(
						objRow.GetInt32(QueryAccess.QueryId),
						objRow.GetString(QueryAccess.QueryName),
						objRow.GetInt32(QueryAccess.ProjectId),
						objRow.GetBoolean(QueryAccess.IsPublic),
						objRow.GetInt32(QueryAccess.OwnerId),
                        objRow.GetInt32(QueryAccess.QueryType) == (int)EnumQueryType.enumMyWatch ? EnumQueryType.enumMyWatch : EnumQueryType.enumCommon,
						objRow.GetString(QueryAccess.QueryText),
						objRow.GetInt32(QueryAccess.RecordsPerPage),
						m_objDbProvider);
					objQueryArray.Add(objQuery);
				}
			}
			catch (ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
	
			return objQueryArray;
		}

		/// <summary>
		/// Get a collection of Global My Queries
		/// </summary>
		public QueryArray GetGlobalMyQueries()
		{
			return GetMyQueries(0);
		}

		/// <summary>
		/// Get a collection of My Queries
		/// </summary>
		public QueryArray GetMyQueries(int iProjectId)
		{
			QueryArray objQueryArray = null;

			try
			{
				objQueryArray = new QueryArray();
				if (iProjectId != 0)
				{
					Project objProject = new Project(iProjectId, m_objDbProvider);
					if (!objProject.GetIsActive())
					{
						throw new ITAException(EnumITAException.enumProjectIsInactive);
					}

					ProjectPermissions objProjectPermissions = new ProjectPermissions(iProjectId, m_objDbProvider);
					if(!objProjectPermissions.CheckHasProjectPermission(m_iUserId, true))
					{
						throw new ITAException(EnumITAException.enumHasNoneProjectPermissionWhenViewQuery);
					}
				}

				QueryAccess objQueryAccess = new QueryAccess(m_objDbProvider);
				DataResultTable objDataTable = null;
                if (iProjectId == 0)
                {
                    objDataTable = objQueryAccess.SelectGlobalPrivateQueries(m_iUserId);
                }
                else
                {
                    objDataTable = objQueryAccess.SelectPrivateQueriesByProjectId(iProjectId, m_iUserId);
                }
			
				Query objQuery = null;
				foreach (DataResultRow objRow in objDataTable.GetRows())
				{
					objQuery = new Query(
						objRow.GetInt32(QueryAccess.QueryId),
						objRow.GetString(QueryAccess.QueryName),
						objRow.GetInt32(QueryAccess.ProjectId),
						objRow.GetBoolean(QueryAccess.IsPublic),
						objRow.GetInt32(QueryAccess.OwnerId),
                        objRow.GetInt32(QueryAccess.QueryType) == (int)EnumQueryType.enumMyWatch ? EnumQueryType.enumMyWatch : EnumQueryType.enumCommon,
						objRow.GetString(QueryAccess.QueryText),
						objRow.GetInt32(QueryAccess.RecordsPerPage),
						m_objDbProvider);
					objQueryArray.Add(objQuery);
				}
			}
			catch (ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
	
			return objQueryArray;
		}

		/// <summary>
		/// Deletes every query SelectAllMyQueriesByOwnerId returns for the acting user, across all
		/// projects, inside one transaction. A failure on any query rolls back the deletions
		/// already made.
		/// </summary>
		public void DeleteAllMyQueries()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				// GetAllMyQueries fully builds the array before the loop, so deleting inside the
				// loop does not change the rows being iterated.
				foreach(Query objQuery in GetAllMyQueries())
				{
					objQuery.Delete();
				}

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Seeds four public queries for a project: My Create, Assigned To Me, All Issues and My
		/// Watch. AddQuery is called with isCheckPermission false, so no permission is needed. The
		/// name check still applies, so running this twice for the same project fails on the first
		/// duplicate name and rolls everything back.
		/// </summary>
		public void InitQueries(int iProject)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				#region My Create
				int iQueryId = this.AddQuery(iProject , "My Create" , true , 
                    EnumQueryType.enumCommon , false);
				// The Query is reloaded by id so its condition, column and order collections can
				// be fetched. The defaults AddQuery just created are deleted and replaced with the
				// ones below.
				Query objQuery = new Query(iQueryId , m_objDbProvider);
				QueryConditions objQueryConditions = objQuery.GetQueryConditions();
				objQueryConditions.Delete();
				// "@project" and "@me" are stored as literal condition values, and the conditions
				// are joined with "And". This query matches issues in the current project that the
				// current user created.
				objQueryConditions.AddQueryCondition("And" , ""  , (int)EnumSystemAndCommonField.enumProject  , 
					"=" , "@project" , "");
				objQueryConditions.AddQueryCondition("And" , ""  , (int)EnumSystemAndCommonField.enumCreatedBy  , 
					"=" , "@me" , "");

				QueryDisplayColumns objQueryDisplayColumns = 
					objQuery.GetQueryDisplayColumns();
				objQueryDisplayColumns.Delete();
				// Arguments are field, position and width. Positions run 1 to 7 in the order the
				// columns should appear, and the Title column gets the widest width, 360.
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumIssueId , 
					1 , 30);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumIssueType , 
					2 , 60);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumTitle , 
					3 , 360);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumState , 
					4 , 60);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumAssignedTo , 
					5 , 80);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumCreatedDate , 
					6 , 80);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumChangedDate , 
					7 , 80);

				QueryOrder objQueryOrder = objQuery.GetQueryOrder();
				objQueryOrder.Delete();
				// Newest-created issues come first.
				objQueryOrder.InitQueryOrder((int)EnumSystemAndCommonField.enumCreatedDate , 
					EnumOrderType.enumDescending);
				#endregion

				#region Assigned To Me
				iQueryId = this.AddQuery(iProject , "Assigned To Me" , true , 
                    EnumQueryType.enumCommon, false);
				objQuery = new Query(iQueryId , m_objDbProvider);
				objQueryConditions = objQuery.GetQueryConditions();
				objQueryConditions.Delete();
				// Same layout as My Create, except the condition and one column swap: this query
				// matches on enumAssignedTo, shows Created By instead of Assigned To, and sorts by
				// change date.
				objQueryConditions.AddQueryCondition("And" , ""  , (int)EnumSystemAndCommonField.enumProject  , 
					"=" , "@project" , "");
				objQueryConditions.AddQueryCondition("And" , ""  , (int)EnumSystemAndCommonField.enumAssignedTo , 
					"=" , "@me" , "");
				objQueryDisplayColumns = objQuery.GetQueryDisplayColumns();
				objQueryDisplayColumns.Delete();
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumIssueId , 
					1 , 30);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumIssueType , 
					2 , 60);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumTitle , 
					3 , 360);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumState , 
					4 , 60);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumCreatedBy , 
					5 , 80);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumCreatedDate , 
					6 , 80);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumChangedDate , 
					7 , 80);
				objQueryOrder = objQuery.GetQueryOrder();
				objQueryOrder.Delete();
				objQueryOrder.InitQueryOrder((int)EnumSystemAndCommonField.enumChangedDate , 
					EnumOrderType.enumDescending);
				#endregion

				#region All Issues
				iQueryId = this.AddQuery(iProject , "All Issues" , true , 
                    EnumQueryType.enumCommon , false);
				objQuery = new Query(iQueryId , m_objDbProvider);
				objQueryConditions = objQuery.GetQueryConditions();
				objQueryConditions.Delete();
				// Only the project condition is used, so this query returns every issue in the
				// project. It has eight columns because it shows both Assigned To and Created By.
				objQueryConditions.AddQueryCondition("And" , ""  , (int)EnumSystemAndCommonField.enumProject  , 
					"=" , "@project" , "");
				objQueryDisplayColumns = objQuery.GetQueryDisplayColumns();
				objQueryDisplayColumns.Delete();
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumIssueId , 
					1 , 30);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumIssueType , 
					2 , 60);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumTitle , 
					3 , 360);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumState, 
					4 , 60);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumAssignedTo , 
					5 , 80);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumCreatedBy , 
					6 , 80);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumCreatedDate , 
					7 , 80);
				objQueryDisplayColumns.AddDisplayColumn((int)EnumSystemAndCommonField.enumChangedDate , 
					8 , 80);
				objQueryOrder = objQuery.GetQueryOrder();
				objQueryOrder.Delete();
				objQueryOrder.InitQueryOrder((int)EnumSystemAndCommonField.enumCreatedDate , EnumOrderType.enumDescending);
				#endregion

                #region My Watch
                // My Watch is created with type enumMyWatch and keeps the default conditions and
                // display columns from AddQuery. Only its sort order is replaced, with the most
                // recently changed issues first.
                iQueryId = this.AddQuery(iProject, "My Watch", true,
                    EnumQueryType.enumMyWatch, false);
                objQuery = new Query(iQueryId, m_objDbProvider);
                objQueryOrder = objQuery.GetQueryOrder();
                objQueryOrder.Delete();
                objQueryOrder.InitQueryOrder((int)EnumSystemAndCommonField.enumChangedDate,
                    EnumOrderType.enumDescending);
                #endregion

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// For each query in the project, the favorites entries are removed before the query is
		/// deleted with Delete(true). All of this runs in one transaction, so the project is left
		/// either with all its queries or with none.
		/// </summary>
		public void DeleteQueriesInTheProject(int iProjectId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				foreach (Query objQuery in this.GetAllQueriesByProjectId(iProjectId))
				{
					// MyFavorites is created with the acting user's id on each pass.
					// DeleteByQueryId is given the id of the query about to be deleted.
					MyFavorites objMyFavorites = new MyFavorites(m_iUserId, m_objDbProvider);
					objMyFavorites.DeleteByQueryId(objQuery.GetQueryId());

					objQuery.Delete(true);
				}
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Get a collection of all Queries with the project_id
		/// </summary>
		private QueryArray GetAllQueriesByProjectId(int iProjectId)
		{
			QueryArray objQueryArray = null;

			try
			{
				objQueryArray = new QueryArray();

				QueryAccess objQueryAccess = new QueryAccess(m_objDbProvider);
				DataResultTable objDataTable = objQueryAccess.SelectAllQueriesByProjectId(iProjectId);
			
				Query objQuery = null;
				foreach (DataResultRow objRow in objDataTable.GetRows())
				{
					objQuery = new Query(
						objRow.GetInt32(QueryAccess.QueryId),
						objRow.GetString(QueryAccess.QueryName),
						objRow.GetInt32(QueryAccess.ProjectId),
						objRow.GetBoolean(QueryAccess.IsPublic),
						objRow.GetInt32(QueryAccess.OwnerId),
                        objRow.GetInt32(QueryAccess.QueryType) == (int)EnumQueryType.enumMyWatch ? EnumQueryType.enumMyWatch : EnumQueryType.enumCommon,
						objRow.GetString(QueryAccess.QueryText),
						objRow.GetInt32(QueryAccess.RecordsPerPage),
						m_objDbProvider);
					objQueryArray.Add(objQuery);
				}
			}
			catch (ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
	
			return objQueryArray;
		}

		/// <summary>
		/// Get a collection of all my Queries
		/// </summary>
		private QueryArray GetAllMyQueries()
		{
			QueryArray objQueryArray = null;

			try
			{
				objQueryArray = new QueryArray();

				QueryAccess objQueryAccess = new QueryAccess(m_objDbProvider);
				// Rows are selected by owner id alone, so the result covers the user's queries in
				// all projects, global ones included.
				DataResultTable objDataTable = objQueryAccess.SelectAllMyQueriesByOwnerId(m_iUserId);
			
				Query objQuery = null;
				foreach (DataResultRow objRow in objDataTable.GetRows())
				{
					objQuery = new Query(
						objRow.GetInt32(QueryAccess.QueryId),
						objRow.GetString(QueryAccess.QueryName),
						objRow.GetInt32(QueryAccess.ProjectId),
						objRow.GetBoolean(QueryAccess.IsPublic),
						objRow.GetInt32(QueryAccess.OwnerId),
                        objRow.GetInt32(QueryAccess.QueryType) == (int)EnumQueryType.enumMyWatch ? EnumQueryType.enumMyWatch : EnumQueryType.enumCommon,
						objRow.GetString(QueryAccess.QueryText),
						objRow.GetInt32(QueryAccess.RecordsPerPage),
						m_objDbProvider);
					objQueryArray.Add(objQuery);
				}
			}
			catch (ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
	
			return objQueryArray;
		}

		/// <summary>
		/// Permission is checked for iUserId, but the copy is inserted through AddQuery, which
		/// records m_iUserId as owner. The two ids can therefore differ. Private copies need no
		/// permission. Public copies need either an active project with enumManageTeamQueries or,
		/// for project 0, the global team-queries permission.
		/// </summary>
		public int CopyFromQueryForUser(int iSourceQueryId, int iProjectId , bool isPublic , 
			string strTargetQueryName , int iUserId)
		{
			int iQueryID;
			try
			{
				User objUser = new User(iUserId , m_objDbProvider);
				if (isPublic)
				{
					if (iProjectId != 0)
					{
						Project objProject = new Project(iProjectId , m_objDbProvider);
						if (!objProject.GetIsActive())
						{
							throw new ITAException(EnumITAException.enumProjectIsInactive);
						}

						objProject.GetProjectPermissions().
							CheckProjectPermission(objUser.GetUserId() , 
							EnumProjectPermissionType.enumManageTeamQueries);
					}
					else
					{
						objUser.CheckGlobalPermission(EnumGlobalPermissionType.enumTeamQueriesManagement);
					}
				}
                // CopyFromQuery makes no permission check of its own, so the checks above are the
                // only gate on this path.
                iQueryID = CopyFromQuery(iSourceQueryId, iProjectId, isPublic, strTargetQueryName);
			}
			catch (ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			
			return iQueryID;
		}

		/// <summary>
		/// Makes a new query from an existing one, keeping its type and records-per-page value. It
		/// then copies conditions, display columns and order from the source onto the target, which
		/// AddQuery has already given defaults. No permission check runs here.
		/// </summary>
		public int CopyFromQuery(int iSourceQueryId, int iProjectId , bool isPublic ,
            string strTargetQueryName)
		{
			int iQueryID;
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				Query objSourceQuery = new Query(iSourceQueryId , m_objDbProvider);
                // The target name goes through the same trim, empty, length and duplicate checks
                // as any new query. A name that is taken makes the copy fail and roll back.
                iQueryID = AddQuery(iProjectId, strTargetQueryName, isPublic, objSourceQuery.GetQueryType(), false);
                Query objTargetQuery = new Query(iQueryID, m_objDbProvider);
				objTargetQuery.SetQueryInfo(objSourceQuery.GetRecordsPerPage());
                objTargetQuery.GetQueryConditions().CopyFromQueryConditions(
					objSourceQuery.GetQueryConditions());
    			objTargetQuery.GetQueryDisplayColumns().CopyFromQueryDisplayColumns(
					objSourceQuery.GetQueryDisplayColumns());
    			objTargetQuery.GetQueryOrder().CopyFromQueryOrder(
					objSourceQuery.GetQueryOrder());

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
	
			return iQueryID;
		}
		
		// private methods
		private void ValidateFields(int iProjectId, string strName, bool isPublic)
		{
			IsValidName(iProjectId, strName, isPublic);
		}

		/// <summary>
		/// The checks run in order: empty, then length, then duplicate. The cheap checks come
		/// before the database lookup. Each failure throws a distinct ITAException code.
		/// </summary>
		private void IsValidName(int iProjectId, string strName, bool isPublic)
		{	
			if (strName == null || strName == "")
			{
				throw new ITAException(EnumITAException.enumQueryNameEmpty);
			}

			// Names that Common.CheckLenIsNotLargerThan256 rejects throw enumQueryNameLengthError
			// before the database is queried.
			if (!Common.CheckLenIsNotLargerThan256(strName))
			{
                throw new ITAException(EnumITAException.enumQueryNameLengthError);
			}

			if (this.IsNameUsedByOther(iProjectId, strName, isPublic))
			{
                throw new ITAException(EnumITAException.enumQueryNameExist);
			}
		}

		/// <summary>
		/// Check whether the name has been used by other query
		/// </summary>
		private bool IsNameUsedByOther(int iProjectId, string strName, bool isPublic)
		{
			QueryAccess objQueryAccess = new QueryAccess(m_objDbProvider);
			DataResultTable objDataTable = objQueryAccess.SelectByQueryName (m_iUserId, iProjectId, strName, isPublic);
			if (objDataTable != null && objDataTable.GetRows().Count > 0)
			{
				return true;
			}
			return false;
		}
	}
}
