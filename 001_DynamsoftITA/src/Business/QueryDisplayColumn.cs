/*
 * Holds one display column of a query, its field, position and width, either loaded by id through
 * QueryDisplayColumnAccess or built from given values. Delete and SetQueryDisplayColumn change the
 * stored row inside a transaction on the shared DbProvider, commit, and then ask the owning Query
 * to rebuild its text, ignoring any error from that last step. On an ITAException or
 * SystemException they roll back, log through LogHelper and rethrow.
 */
using System;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	public class QueryDisplayColumn
	{
		/********************Field members: *********************************/
		private int m_iQueryDisplayColumnId;
		private int m_iQueryId;
		private int m_iFieldId;
		private int m_iPostion;
		private int m_iColumnWidth;
		
		private DbProvider m_objDbProvider;
		/********************* End Field members **********************/

		/********************Property members: *********************************/
		public int GetQueryDisplayColumnId()
		{
			return m_iQueryDisplayColumnId;
		}

		public int GetQueryId()
		{
			return m_iQueryId;
		}

		public int GetFieldId()
		{
			return m_iFieldId;
		}

		public int GetPostion()
		{
			return m_iPostion;
		}
		
		public int GetColumnWidth()
		{
			return m_iColumnWidth;
		}
		/********************* End Property members **********************/

		
		#region QueryDisplayColumn class constructor
		public QueryDisplayColumn(int iQueryDisplayColumnId,
			DbProvider objDbProvider)
		{
			try
			{
				// Asserts that the provider is set and that the id matches at most one row; a
				// missing row raises enumQueryDisplayColumnNotExist rather than leaving fields at
				// zero.
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

				m_objDbProvider = objDbProvider;
				QueryDisplayColumnAccess objQueryDisplayColumnAccess = new QueryDisplayColumnAccess(m_objDbProvider);
				DataResultTable drtQueryDisplayColumn = objQueryDisplayColumnAccess.SelectByQueryDisplayColumnId(iQueryDisplayColumnId);
				AssertHelper.AssertNotNull(drtQueryDisplayColumn, "DataResultTable drtQueryDisplayColumn");
				AssertHelper.Assert(drtQueryDisplayColumn.GetRows().Count<2, "Query Display Column id should be unique.");
				
				if(drtQueryDisplayColumn.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumQueryDisplayColumnNotExist);
				}
				
				DataResultRow drrQueryDisplayColumn = drtQueryDisplayColumn.GetRow(0);
				m_iColumnWidth = drrQueryDisplayColumn.GetInt32(QueryDisplayColumnAccess.ColumnWidth);
				m_iFieldId = drrQueryDisplayColumn.GetInt32(QueryDisplayColumnAccess.FieldId);
				m_iPostion = drrQueryDisplayColumn.GetInt32(QueryDisplayColumnAccess.Position);
				m_iQueryDisplayColumnId = drrQueryDisplayColumn.GetInt32(QueryDisplayColumnAccess.QueryDisplayColumnId);
				m_iQueryId = drrQueryDisplayColumn.GetInt32(QueryDisplayColumnAccess.QueryId);
			}
			catch(ITAException exc)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), exc.Message);
				throw exc;
			}
			catch(SystemException exc)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), exc.Message);
				throw exc;
			}
		}
		
		
		/// <summary>
		/// Only copies the given values; nothing is read from the database or validated here.
		/// </summary>
		public QueryDisplayColumn(int iQueryDisplayColumnId, 
			int iQueryId,
			int iFieldId,
			int iPostion,
			int iColumnWidth,
			DbProvider objDbProvider)
		{
			m_iQueryDisplayColumnId = iQueryDisplayColumnId;
			m_iQueryId = iQueryId;
			m_iFieldId = iFieldId;
			m_iPostion = iPostion;
			m_iColumnWidth = iColumnWidth;
			m_objDbProvider = objDbProvider;
		}
		#endregion

		/*********************** Public Operator ***************************************/
		#region Delete
		public void Delete()
		{
			Delete(false);
		}

		public void Delete(bool isNeedDeleteIssueId)
		{
			try
			{
				// A column whose field id is 1 can be removed only when the caller passes true;
				// the check runs before any transaction is opened.
				if(!isNeedDeleteIssueId && m_iFieldId == 1)
				{
					throw new ITAException(EnumITAException.enumQueryDisplayColumnDeleteIssueIDColumnFail);
				}
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				// The Query is loaded inside the transaction and kept so its text can be rebuilt
				// once the delete is committed.
				Query objQuery = new Query(m_iQueryId, m_objDbProvider);

				QueryDisplayColumnAccess objQueryDisplayColumnAccess = new QueryDisplayColumnAccess(m_objDbProvider);
				objQueryDisplayColumnAccess.Delete(m_iQueryDisplayColumnId);

				m_objDbProvider.CommitTransaction();

				try
				{
					objQuery.SetQueryText();
				}
				catch
				{}
			}
			catch(ITAException exc)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), exc.Message);
				throw exc;
			}
			catch(SystemException exc)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), exc.Message);
				throw exc;
			}
		}
		#endregion

		#region Set Query Display Column
		public void SetQueryDisplayColumn(int iColumnWidth, int iPostion)
		{
			try
			{
				// Uses RepeatableRead rather than Serializable, and validates inside the
				// transaction so bad values go through the rollback path.
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				ValidateFields(iPostion, iColumnWidth);
				Query objQuery = new Query(m_iQueryId, m_objDbProvider);

				QueryDisplayColumnAccess objQueryDisplayColumnAccess = new QueryDisplayColumnAccess(m_objDbProvider);
				objQueryDisplayColumnAccess.Update(m_iQueryDisplayColumnId, iColumnWidth, iPostion);

				m_objDbProvider.CommitTransaction();

				// The cached values change only after a successful commit, so a failed update
				// leaves this object as it was.
				m_iPostion = iPostion;
				m_iColumnWidth = iColumnWidth;

				try
				{
					objQuery.SetQueryText();
				}
				catch
				{}
			}
			catch(ITAException exc)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), exc.Message);
				throw exc;
			}
			catch(SystemException exc)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), exc.Message);
				throw exc;
			}
		}
		#endregion
		/*********************** End Public Operator ***********************************/

		/*********************** Private Operator **************************************/
		#region ValidateFields
		private void ValidateFields(int iPostion, int iColumnWidth)
		{
			// Position must be at least 1 and width must be from 1 to 1000 inclusive; for example
			// a width of 1000 passes and 1001 throws enumQueryDisplayColumnWidthError.
			if(iPostion <= 0)
			{
				throw new ITAException(EnumITAException.enumQueryDisplayColumnPostionError);
			}

			if((iColumnWidth <= 0)
				|| (iColumnWidth > 1000))
			{
				throw new ITAException(EnumITAException.enumQueryDisplayColumnWidthError);
			}
		}
		#endregion
		/*******************End Private Opertor ***********************************/
	}
}
