/*
 * Stores and manages users' saved favorites, each pointing at a source item by type and id.
 * MyFavorites works for one owner: it adds a validated favorite, loads all of the owner's
 * favorites into a MyFavoritesArray, and deletes them by owner or by query id. MyFavorite is a
 * single stored favorite, built from a database lookup or from an already-read row, and can rename
 * or delete itself. Writes open a transaction on the shared DbProvider, validate and change data
 * inside it, and then commit, or roll back, log and rethrow. Names are trimmed and must be
 * non-empty, pass the 256 length check and be unique per owner.
 */
using System;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;
using System.Data;


namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for MyFavorites.
	/// </summary>
	public class MyFavorites
	{
		private DbProvider m_objDbProvider; 

		private int m_iUserId;
		public int GetUserId()
		{
			return m_iUserId;
		}

		/// <summary>
		/// No database access happens here. The user id scopes the later inserts, lookups and
		/// owner-level delete.
		/// </summary>
		public MyFavorites( int iUserId, DbProvider objDbProvider )
		{
			m_iUserId = iUserId;
			m_objDbProvider = objDbProvider;
		}


		/// <returns>new FavoriteId</returns>
		public int AddFavorite( string strName, int iType, int iSourceId )
		{
			int iNewFavoriteId = 0;
			try
			{
				// Validation runs inside the Serializable transaction, so the name-uniqueness
				// lookup and the insert use the same transaction. A failed check throws into the
				// catch and rolls back.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// Trimming happens before validation, so "  Weekly  " is checked and stored as
				// "Weekly" and an all-space name fails as empty. A null name throws here, which
				// still reaches the rollback.
				strName = strName.Trim();
				ValidateFields(strName, iType, iSourceId);

				MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(m_objDbProvider);
				// The icon is inserted as null, and the new favorite id is whatever Insert
				// returns.
				iNewFavoriteId = objMyFavoriteAccess.Insert(strName, null, iType, iSourceId, m_iUserId);

                m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
			}
			catch (SystemException e)
			{
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
			}
			return iNewFavoriteId;
		}	

		public MyFavoritesArray GetMyFavorites()
		{
            MyFavoritesArray objMyFavorites = null;
			try
			{
				// This read opens no transaction. Each row goes through the row-based MyFavorite
				// constructor, so every item also resolves its destination path. If the table has
				// no rows, the loop adds nothing and the array comes back empty.
				objMyFavorites = new MyFavoritesArray();
			
				MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(m_objDbProvider);
				DataResultTable drtMyFavorites = objMyFavoriteAccess.SelectAllMyFavoritesByOwnerId(m_iUserId);
				foreach (DataResultRow drrMyFavorite in drtMyFavorites.GetRows())
				{
					MyFavorite objMyFavorite = new MyFavorite(drrMyFavorite.GetInt32(MyFavoriteAccess.FavoriteId), 
						drrMyFavorite.GetString(MyFavoriteAccess.FavoriteName),
						drrMyFavorite.GetString(MyFavoriteAccess.FavoriteIcon),
						drrMyFavorite.GetInt32(MyFavoriteAccess.Type),
						drrMyFavorite.GetInt32(MyFavoriteAccess.SourceId),
						drrMyFavorite.GetInt32(MyFavoriteAccess.OwnerId),
						m_objDbProvider);
					objMyFavorites.Add(objMyFavorite);
				}
			}
			catch (ITAException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (SystemException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
			return objMyFavorites;
		}

		public void Delete()
		{
			try
			{
				// Removes every favorite owned by this user, not a single favorite.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable); 				
				MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(m_objDbProvider);
				objMyFavoriteAccess.DeleteByUserId(m_iUserId);
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
			}
			catch (SystemException e)
			{
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
			}
		}

        public void DeleteByQueryId(int iQueryId)
        {
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(m_objDbProvider);
                // Only the query id is passed to the access layer; this instance's user id plays
                // no part in what gets deleted.
                objMyFavoriteAccess.DeleteByQueryId(iQueryId);
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }

        public static void DeleteByQueryId(int iQueryId, DbProvider objDbProvider)
        {
            try
            {
                // Runs the same transaction as the instance method, for callers that have a
                // provider but no MyFavorites object.
                objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(objDbProvider);
                objMyFavoriteAccess.DeleteByQueryId(iQueryId);
                objDbProvider.CommitTransaction();
            }
            catch (ITAException e)
            {
                objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
            catch (SystemException e)
            {
                objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }

		private void ValidateFields(string strName, int iType, int iSourceId)
		{
			// The source is checked before the name, so a missing query is reported even when the
			// name is also invalid.
			ValidateSource(iType, iSourceId);
			ValidateName(strName);
		}

		private void ValidateName(string strName)
		{
			// The checks run in order: empty, then length, then uniqueness among this user's
			// favorites. The first failure throws its own ITAException code.
			if(strName == null || strName == "")
			{
				throw new ITAException(EnumITAException.enumFavoritesNameEmpty);
			}
			
			if(!Common.CheckLenIsNotLargerThan256(strName))
			{
				throw new ITAException(EnumITAException.enumFavoritesNameLengthError);
			}

			if(IsNameUsedByOther(strName))
			{
				throw new ITAException(EnumITAException.enumFavoritesNameExist);
			}
		}

		private void ValidateSource(int iType, int iSourceId)
		{
			// Only query favorites are checked: building a Query for the id serves as the
			// existence test, and any exception it raises becomes enumQueryNotExist. Other types
			// pass without a check.
			if(iType == (int)Constants.FavoriteType.enumQuery)
			{
				try
				{
					Query objQuery = new Query(iSourceId, m_objDbProvider);
				}
				catch
				{
					throw new ITAException(EnumITAException.enumQueryNotExist);
				}					
			}
		}

		private bool IsNameUsedByOther(string strName)
		{
			MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(m_objDbProvider);
			DataResultTable drtMyFavorite = objMyFavoriteAccess.SelectByOwnerIdAndName(m_iUserId, strName);

			// Any row with this owner and name counts as taken, because a new favorite has no id
			// to exclude.
			if(drtMyFavorite == null || drtMyFavorite.GetRows().Count <= 0)
			{
				return false;
			}

			return true;
		}


	}
}

namespace Dynamsoft.ITA.Business
{

	/// <summary>
	/// One stored favorite. The destination path is computed once at construction and is not
	/// recomputed after a rename.
	/// </summary>
	public class MyFavorite
	{
		private int m_iFavoriteId;
		private string m_strName;
		private string m_strFavoriteIcon;
		private int m_iType;
		private int m_iSourceId;
		private int m_iOwnerId;
		private string m_strDestination;
		
		private DbProvider m_objDbProvider;

		public int GetId() { return m_iFavoriteId; }
		public string GetName() { return m_strName; }
		public string GetIcon() { return m_strFavoriteIcon; }
		public int GetFavoriteType() { return m_iType; }
		public int GetSourceId() { return m_iSourceId; }
		public int GetOwnerId() { return m_iOwnerId; }
		public string GetDestination() { return m_strDestination; }

		public MyFavorite( int iFavoriteId, DbProvider objDbProvider )
		{
            try
            {
                // The lookup by id must return at most one row; zero rows throws
                // enumFavoritesNotExist. Otherwise row 0 fills the fields.
                AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

                m_objDbProvider = objDbProvider;
                DataResultTable drtMyFavorite = null;

                MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(m_objDbProvider);
                drtMyFavorite = objMyFavoriteAccess.SelectByFavoriteId(iFavoriteId);
                AssertHelper.AssertNotNull(drtMyFavorite, "DataResultTable drtMyFavorite");
                AssertHelper.Assert((drtMyFavorite.GetRows().Count < 2), "MyFavorite id should be unique.");

                if (drtMyFavorite.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumFavoritesNotExist);
                }

                DataResultRow drrMyFavorite = drtMyFavorite.GetRow(0);
                m_iFavoriteId = drrMyFavorite.GetInt32(MyFavoriteAccess.FavoriteId);
                m_strName = drrMyFavorite.GetString(MyFavoriteAccess.FavoriteName);
                m_strFavoriteIcon = drrMyFavorite.GetString(MyFavoriteAccess.FavoriteIcon);
                m_iType = drrMyFavorite.GetInt32(MyFavoriteAccess.Type);
                m_iSourceId = drrMyFavorite.GetInt32(MyFavoriteAccess.SourceId);
                m_iOwnerId = drrMyFavorite.GetInt32(MyFavoriteAccess.OwnerId);
                // This runs last because the destination lookup needs m_iSourceId and the provider
                // to be set already.
                m_strDestination = GetFavoriteDestination();
            }
            catch (ITAException e)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
            catch (SystemException e)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
		}    

		/// <summary>
		/// ONLY for internal use
		/// </summary>
		public MyFavorite( int iFavoriteId, string strName, string strIcon, int iType, int iSouceId, int iOwnerId, DbProvider objDbProvider )
		{
			// Takes the caller's values without reading the favorite row. Only
			// GetFavoriteDestination touches the database, to load the query and its project.
			m_iFavoriteId = iFavoriteId;
			m_strName = strName;
			m_strFavoriteIcon	= strIcon;
			m_iType = iType;
			m_iSourceId = iSouceId;
			m_iOwnerId = iOwnerId;
			m_objDbProvider = objDbProvider;
			m_strDestination = GetFavoriteDestination();
		}

		public void Delete()
		{
		    try
			{
				// Deletes just this favorite by id. An ITAException is wrapped with the favorite's
				// name.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable); 				
                MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(m_objDbProvider);
				objMyFavoriteAccess.Delete(m_iFavoriteId);
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("my favorite \"" + m_strName + "\"", e);
			}
			catch (SystemException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		public void SetFavoriteInfo( string strName )
		{
			try
			{
				// The rename runs in a RepeatableRead transaction. m_strName changes only after
				// the commit, so on failure it still holds the old name, and that is the name the
				// wrapping exception reports.
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);
				strName = strName.Trim();

				ValidateFields(strName);

				MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(m_objDbProvider);
				objMyFavoriteAccess.UpdateFavoriteName(m_iFavoriteId, strName);

				m_objDbProvider.CommitTransaction();
				m_strName = strName;
			}
			catch (ITAException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw new ITAException("my favorite \"" + m_strName + "\"", e);
			}
			catch (SystemException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}			
		}

		private string GetFavoriteDestination()
		{
			string strDestination = "";
			try
			{
				// The source is always loaded as a query. For a public query "Weekly" in project
				// "Alpha" the result is "Alpha/Queries/Public Queries/Weekly". With project id 0
				// the project prefix is left out, giving "Queries/Public Queries/Weekly". Any
				// exception while loading the query or the project replaces the whole path with a
				// fixed placeholder.
				Query objQuery = new Query(m_iSourceId, m_objDbProvider);

				int iProjectId = objQuery.GetProjectId();
				if(iProjectId == 0)
				{
					strDestination = "Queries/";
				}
				else
				{
					Project objProject = new Project(iProjectId, m_objDbProvider);
					strDestination = objProject.GetName()+"/Queries/";
				}

				if(!objQuery.GetIsPublic())
				{
					strDestination = strDestination + "Private Queries/";
				}
				else
				{
					strDestination = strDestination + "Public Queries/";
				}

				strDestination = strDestination + objQuery.GetName();
			}
			catch
			{
				strDestination = "?????";
			}
			return strDestination;
		}

		/// <summary>
		/// A rename validates only the name; the type and source cannot change here.
		/// </summary>
		private void ValidateFields(string strName)
		{
			ValidateName(strName);
		}

		private void ValidateName(string strName)
		{
			if(strName == null || strName == "")
			{
				throw new ITAException(EnumITAException.enumFavoritesNameEmpty);
			}

			if(!Common.CheckLenIsNotLargerThan256(strName))
			{
				throw new ITAException(EnumITAException.enumFavoritesNameLengthError);
			}

			if(IsNameUsedByOther(strName))
			{
				throw new ITAException(EnumITAException.enumFavoritesNameExist);
			}
		}

		private bool IsNameUsedByOther(string strName)
		{
			MyFavoriteAccess objMyFavoriteAccess = new MyFavoriteAccess(m_objDbProvider);
			// Uses the stored owner id rather than a user id passed in.
			DataResultTable drtMyFavorite = objMyFavoriteAccess.SelectByOwnerIdAndName(m_iOwnerId, strName);

			if(drtMyFavorite == null || drtMyFavorite.GetRows().Count <= 0)
			{
				return false;
			}

			// Unlike the owner-level check, a row with this favorite's own id is skipped. Renaming
			// a favorite to its current name is therefore allowed, while a name held by another of
			// the owner's favorites is rejected.
			foreach(DataResultRow drrMyFavorite in drtMyFavorite.GetRows())
			{
				if(drrMyFavorite.GetInt32(MyFavoriteAccess.FavoriteId) != m_iFavoriteId)
				{
					return true;
				}
			}

			return false;
		}
	}
}
