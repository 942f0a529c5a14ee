using System;
using System.Web;
using DataAccess = Dynamsoft.ITA.DataAccess;
using Framework = Dynamsoft.ITA.Framework;
using System.Data;
using System.Data.SqlClient;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Class File: UserPasswordHistory.cs
	/// </summary>
	/// <remarks>
	/// A user may change his/her password many times. 
	/// Each time a new password is generated, 
	/// the password will be stored to this history table
	/// so the user cannot reuse his/her lately used passwords
	/// </remarks>	
	public class UserPasswordHistory
	{
		#region Class Data
		private int m_iUserPasswordHistoryId;
		private int m_iUserId;
		private string m_strPassword;
		private Framework.DbProvider m_objDbProvider;
		#endregion Class Data
		#region Property Methods
		//Property method to get the UserPasswordHistoryId value
		public int GetUserPasswordHistoryId()
		{
			return m_iUserPasswordHistoryId;
		}

		//Property method to get the UserId value
		public int GetUserId()
		{
			return m_iUserId;
		}

		//Property method to get the Password value
		public string GetPassword()
		{
			return m_strPassword;
		}

		#endregion Property Methods

		#region Constructors/Destructors
		
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iUserPasswordHistoryId"></param>
        /// <param name="objDbProvider"></param>
        /// <remarks>
        /// Loads the password history entry with the given id from the database.
        /// </remarks>
		public UserPasswordHistory(int iUserPasswordHistoryId, Framework.DbProvider objDbProvider)
		{
			// Both catch blocks log the failure and rethrow it, so callers still see the
			// exception.
			try
			{
				Framework.AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				m_objDbProvider = objDbProvider;
				Framework.DataResultTable drtUserPasswordHistory = null;
				DataAccess.UserPasswordHistoryAccess objUserPasswordHistoryAccess = new DataAccess.UserPasswordHistoryAccess(objDbProvider);
				drtUserPasswordHistory = objUserPasswordHistoryAccess.SelectById(iUserPasswordHistoryId);
				Framework.AssertHelper.AssertNotNull(drtUserPasswordHistory, "DataResultTable drtUserPasswordHistory");
				// More than one row for an id breaks the assumption that row 0 is the only match.
				Framework.AssertHelper.Assert(drtUserPasswordHistory.GetRows().Count < 2, "UserPasswordHistory Id should be unique");
				// No row means the id does not exist, reported as a dedicated ITA exception rather
				// than an index error.
				if(drtUserPasswordHistory ==null || drtUserPasswordHistory.GetRows().Count == 0)
				{
					throw new Framework.ITAException(Framework.EnumITAException.enumUserPasswordHistoryNotExist);
				}				
				Framework.DataResultRow drUserPasswordHistory = drtUserPasswordHistory.GetRow(0);
				m_iUserPasswordHistoryId = iUserPasswordHistoryId;
				m_iUserId = drUserPasswordHistory.GetInt32( DataAccess.UserPasswordHistoryAccess.UserId);
				m_strPassword = drUserPasswordHistory.GetString( DataAccess.UserPasswordHistoryAccess.Password);
			}
			catch (Framework.ITAException objException)
			{
				Framework.LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), objException.Message);
				throw objException;
			}	
			catch (System.SystemException objException)
			{
				Framework.LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), objException.Message);
				throw objException;
			}			
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iUserPasswordHistoryId"></param>
        /// <param name="iUserId"></param>
        /// <param name="strPassword"></param>
        /// <remarks>
        /// Builds a UserPasswordHistory from values that are already known.
        /// </remarks>
		public UserPasswordHistory(int iUserPasswordHistoryId, int iUserId, string strPassword)
		{
			// Plain field assignment cannot raise these exceptions; the handlers follow the class
			// pattern only.
			try
			{
				m_iUserPasswordHistoryId = iUserPasswordHistoryId;
				m_iUserId = iUserId;
				m_strPassword = strPassword;
			}
			
		
			catch (Framework.ITAException objException)
			{
				Framework.LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), objException.Message);
				throw objException;
			}	
			catch (System.SystemException objException)
			{
				Framework.LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), objException.Message);
				throw objException;
			}			
		}
		#endregion Constructors/Destructors
				
		#region Methods

        /// <summary>
        /// DeletePasswordHistory
        /// </summary>
        /// <param name="objDbProvider"></param>
        /// <remarks>
        /// Deletes this password history entry within a serializable transaction.</remarks>
		public void DeletePasswordHistory(Framework.DbProvider objDbProvider)
		{
			try
			{	
				// The passed provider replaces any provider kept from loading, and the transaction
				// runs on it.
				Framework.AssertHelper.Assert(objDbProvider != null,"DbProvider cannot be null.");
				m_objDbProvider = objDbProvider;
				// Serializable isolation keeps the delete isolated from concurrent reads of the
				// history until commit.
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
				DataAccess.UserPasswordHistoryAccess objUserPasswordHistoryAccess = new DataAccess.UserPasswordHistoryAccess(objDbProvider); 
				objUserPasswordHistoryAccess.Delete(m_iUserPasswordHistoryId);
				m_objDbProvider.CommitTransaction();
			}
			catch (Framework.ITAException objException)
			{
				// The transaction is rolled back before rethrowing so the provider is not left
				// with an open transaction.
				m_objDbProvider.RollbackTransaction();	
				Framework.LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), objException.Message);
				throw objException;
			}
			catch (System.SystemException objException)
			{
				m_objDbProvider.RollbackTransaction();	
				Framework.LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), objException.Message);
				throw objException;
			}
		}

		#endregion Methods
	}
}
