/*
 * Maintains users' stored password history through one shared provider. Adding a password first
 * trims the user's existing rows so that, with the new entry, they number no more than the
 * policy's history count. The new entry is then inserted only if that count is positive, and all
 * of this runs in one Serializable transaction. The read methods wrap each row as a
 * UserPasswordHistory, and a separate method removes all of a user's history in one call.
 */
using System;
using System.Reflection;
using System.Data;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for UserPasswordHistorys.
	/// </summary>
	
	public class UserPasswordHistorys
	{
		#region Global variables
		
		private DbProvider m_objDbProvider;

		/// <summary>
		/// Get the value of m_objDbProvider.
		/// </summary>
		/// <returns>public classs DbProvider m_objDbProvider </returns>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}
		#endregion

		#region Public Functions

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="objDbProvider">The db provider object has connected to specified database.</param>
		public UserPasswordHistorys(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		
		
		/// <summary>
		/// Add a password history for the specified user. 
		/// If it exceeds the limitation, the oldest records will be deleted.
		/// </summary>
		/// <param name="iUserId">The ID of the specified user which the password history belongs to.</param>
		/// <param name="strEncryptPassword">The encrypted password.</param>
		public int AddUserPasswordHistory(int iUserId, string strEncryptPassword)
		{
			// After an insert this holds the new history id. When the policy count is 0, nothing
			// is inserted and it holds the id of the last deleted row, or 0 if no row was deleted.
			int iReturn = 0;
			try
			{            
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
	
				// 1) Get the user password policy which the password history belongs to.
				strEncryptPassword = strEncryptPassword.Trim();
				
				// The policy is built from the provider alone, with no user id. The password was
				// trimmed just above, so a null password has already thrown a
				// NullReferenceException, which the SystemException branch rolls back.
				UserPasswordPolicy objUserPasswordPolicy = new UserPasswordPolicy(m_objDbProvider);
						
				// 2) Get the password history list.
                UserPasswordHistoryAccess objUserPasswordHistoryAccess = new UserPasswordHistoryAccess(m_objDbProvider);
                DataResultTable drtPasswordHistory = objUserPasswordHistoryAccess.SelectUserPasswordHistoryListByUserId(iUserId);

				int iLength = drtPasswordHistory.GetRows().Count;
				
				UserPasswordHistory objHistory = null;
				// Trimming happens only when the user already has at least as many rows as the
				// policy count allows.
				if(iLength >= objUserPasswordPolicy.GetPasswordHistoryCount())
				{
					// ((3)) Delete the old PasswordHistory.
		    		
					int iDeleteCount = objUserPasswordPolicy.GetPasswordHistoryCount() - 1;
		    		// A policy count of 0 gives -1 here, and it is raised to 0 so that every
		    		// existing row is deleted.
		    		if(iDeleteCount < 0)
		    		{
		    			iDeleteCount = 0;
		    		}
		    		
		    		// Deletes rows from index count-1 to the end and keeps the first count-1 in
		    		// the order the select returned them. For example, count 5 with 6 rows deletes
		    		// indexes 4 and 5, keeps four, and the insert brings the total back to five.
		    		for (int i = iDeleteCount; i<iLength; i ++)
		    		{
		    			DataResultRow drrHistory = drtPasswordHistory.GetRow(i);
		    			iReturn = drrHistory.GetInt32(UserPasswordHistoryAccess.UserPasswordHistoryId);
		    			
		    			// Delete the Matched Item
		    			objHistory = new UserPasswordHistory(iReturn, m_objDbProvider);
		    			// Each row is deleted through its own UserPasswordHistory object on the
		    			// same provider, so all deletions share this method's transaction
		    			// handling.
		    			objHistory.DeletePasswordHistory(m_objDbProvider);
		    		}
				}

				// 4) Add the password record.
				if(objUserPasswordPolicy.GetPasswordHistoryCount()>0)
				{					
                    // With a count of 0 the history stays empty after the trim: 3 existing rows
                    // become 0 and nothing is added.
                    iReturn = objUserPasswordHistoryAccess.Insert(iUserId, strEncryptPassword);
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				
				throw objITAException;
			}
			catch(SystemException objException)
			{
				m_objDbProvider.RollbackTransaction();
				
				LogHelper.Write(MethodBase.GetCurrentMethod(),objException.Message);
				
				throw objException;
			}
			
			return iReturn;
		}
		
		/// <summary>
		/// Get UserPasswordHistory Array List by UserId.
		/// </summary>
		/// <param name="iUserId">UserId</param>
		/// <returns>UserPasswordHistoryArray</returns>
		public UserPasswordHistoryArray GetUserPasswordHistoryListByUserId(int iUserId)
		{
			UserPasswordHistoryArray objUserPasswordHistoryArray = null;

			try
			{
				// This read begins no transaction. The assert below turns a null table into an
				// exception before the loop, and an empty table yields an empty array.
				objUserPasswordHistoryArray = new UserPasswordHistoryArray();

                UserPasswordHistoryAccess objUserPasswordHistoryAccess = new UserPasswordHistoryAccess(m_objDbProvider);
                DataResultTable drtUsers = objUserPasswordHistoryAccess.SelectUserPasswordHistoryListByUserId(iUserId);

				AssertHelper.AssertNotNull(drtUsers, "DataResultTable drtUsers");

				foreach(DataResultRow drrRow in drtUsers.GetRows())
				{
					UserPasswordHistory objUserPasswordHistory = new UserPasswordHistory(drrRow.GetInt32(UserPasswordHistoryAccess.UserPasswordHistoryId), 
						drrRow.GetInt32(UserPasswordHistoryAccess.UserId),
						drrRow.GetString(UserPasswordHistoryAccess.Password));

					objUserPasswordHistoryArray.Add(objUserPasswordHistory);
				}
			}
			catch(ITAException objITAException)
			{
				// Clearing the result has no visible effect, because the exception is rethrown, so
				// callers get either a filled array or an exception.
				objUserPasswordHistoryArray = null;
				
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				
				throw objITAException;
			}
			catch(SystemException objException)
			{
				objUserPasswordHistoryArray = null;
				
				LogHelper.Write(MethodBase.GetCurrentMethod(),objException.Message);
				
				throw objException;
			}

			return objUserPasswordHistoryArray;
		}

		/// <summary>
		/// Delete all of User Password History by UserId.
		/// </summary>
		/// <param name="iUserId">UserId</param>
		public void DeleteUserPasswordHistorys(int iUserId)
		{
			try
			{            
				// All of the user's rows are removed by one DeleteByUserId call inside this
				// transaction.
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

                UserPasswordHistoryAccess objUserPasswordHistoryAccess = new UserPasswordHistoryAccess(m_objDbProvider);
                objUserPasswordHistoryAccess.DeleteByUserId(iUserId);

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				
				throw objITAException;
			}
			catch(SystemException objException)
			{
				m_objDbProvider.RollbackTransaction();
				
				LogHelper.Write(MethodBase.GetCurrentMethod(),objException.Message);
				
				throw objException;
			}
		}
		#endregion


		/// <summary>
		/// Get UserPasswordHistory Array List by UserId.
		/// </summary>
		/// <param name="iUserId">UserId</param>
		/// <param name="iTopNum">iTopNum</param>
		/// <returns>UserPasswordHistoryArray</returns>
		public UserPasswordHistoryArray GetUserPasswordHistoryListByUserId(int iUserId, int iTopNum)
		{
			UserPasswordHistoryArray objUserPasswordHistoryArray = null;

			try
			{
				objUserPasswordHistoryArray = new UserPasswordHistoryArray();

                UserPasswordHistoryAccess objUserPasswordHistoryAccess = new UserPasswordHistoryAccess(m_objDbProvider);
                // Works like the overload above, except that rows come from
                // SelectUserPasswordHistoryListByTopNum with iTopNum passed through unchanged.
                DataResultTable drtUsers = objUserPasswordHistoryAccess.SelectUserPasswordHistoryListByTopNum(iUserId, iTopNum);

				AssertHelper.AssertNotNull(drtUsers, "DataResultTable drtUsers");

				foreach(DataResultRow drrRow in drtUsers.GetRows())
				{
					UserPasswordHistory objUserPasswordHistory = new UserPasswordHistory(drrRow.GetInt32(UserPasswordHistoryAccess.UserPasswordHistoryId), 
						drrRow.GetInt32(UserPasswordHistoryAccess.UserId),
						drrRow.GetString(UserPasswordHistoryAccess.Password));

					objUserPasswordHistoryArray.Add(objUserPasswordHistory);
				}
			}
			catch(ITAException objITAException)
			{
				objUserPasswordHistoryArray = null;
				
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				
				throw objITAException;
			}
			catch(SystemException objException)
			{
				objUserPasswordHistoryArray = null;
				
				LogHelper.Write(MethodBase.GetCurrentMethod(),objException.Message);
				
				throw objException;
			}

			return objUserPasswordHistoryArray;
		}
	}
}
