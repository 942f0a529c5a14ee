/*
 * Loads, adds, seeds, deletes and copies the condition rows that belong to one query id, always
 * going through a QueryConditionAccess built on the shared DbProvider. Each writing method opens a
 * serializable transaction on that provider, commits on success, and on an ITAException or
 * SystemException rolls back, logs through LogHelper and rethrows. Reading turns each result row
 * into a QueryCondition that carries the same provider. Delete and CopyFromQueryConditions call
 * methods that open their own transactions, so those inner calls run while the outer transaction
 * is still open.
 */
using System;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	public class QueryConditions
	{
		/********************Field members: *********************************/
		private int m_iQueryId;

		/// <summary>
		/// Shared with every Query and QueryCondition this class creates, so all their reads and
		/// writes use the same connection and transaction.
		/// </summary>
		private DbProvider m_objDbProvider;
		/********************* End Field members **********************/

		/********************Property members: *********************************/
		
		public int GetQueryId()
		{
			return m_iQueryId;
		}
		/********************* End Property members **********************/

		#region QueryConditions class constructor
		
		public QueryConditions(int iQueryId, DbProvider objDbProvider)
		{
			m_iQueryId = iQueryId;
			m_objDbProvider = objDbProvider;
		}
		#endregion

		/*********************** Public Operator ***************************************/
		#region GetQueryConditions
		public QueryConditionArray GetQueryConditions()
		{
			QueryConditionArray objQueryConditions = null;
			try
			{
				
				// Created before the read, so a query with no condition rows yields an empty
				// array, not null.
				objQueryConditions = new QueryConditionArray();
				QueryConditionAccess objQueryConditionAccess = new QueryConditionAccess(m_objDbProvider);
				DataResultTable dtQueryConditions = objQueryConditionAccess.SelectByQueryId(m_iQueryId);
				QueryCondition objQueryCondition;
				foreach(DataResultRow drrQueryCondition in dtQueryConditions.GetRows())
				{
					// The Value column is checked with GetValue first so a database null stays
					// null instead of going through GetString; the other columns are read
					// directly.
					objQueryCondition = new QueryCondition(
						drrQueryCondition.GetInt32(QueryConditionAccess.QueryConditionId),
						drrQueryCondition.GetInt32(QueryConditionAccess.RowNo),
						drrQueryCondition.GetString(QueryConditionAccess.AndOr),
						drrQueryCondition.GetString(QueryConditionAccess.Open_Parenthesis),
						drrQueryCondition.GetInt32(QueryConditionAccess.FieldId),
						drrQueryCondition.GetString(QueryConditionAccess.Operator),
						(drrQueryCondition.GetValue(QueryConditionAccess.Value)==null)?null:drrQueryCondition.GetString(QueryConditionAccess.Value),
						drrQueryCondition.GetString(QueryConditionAccess.Close_Parenthesis),
						drrQueryCondition.GetInt32(QueryConditionAccess.QueryId),
						m_objDbProvider);

					objQueryConditions.Add(objQueryCondition);
				}
				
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

			return objQueryConditions;
		}
		#endregion
		
		#region Add query condition
		
		public int AddQueryCondition(string strAndOr,
			string strOpenParenthesis,
			int iFieldId,
			string strOperator,
			string strValue,
			string strCloseParenthesis)
		{
			int rowId = 0;
			try
			{
				// strValue is left untrimmed; a null in any of the four trimmed strings throws
				// NullReferenceException, a SystemException, which is logged and rethrown by the
				// handler below.
				strAndOr			= strAndOr.Trim();
				strOpenParenthesis	= strOpenParenthesis.Trim();
				strOperator			= strOperator.Trim();
				strCloseParenthesis	= strCloseParenthesis.Trim();

				// The transaction starts before the query checks, so a rejected MyWatch query or a
				// failed configuration check goes through the rollback path.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				Query objQuery = new Query(m_iQueryId, m_objDbProvider);

				if(objQuery.GetQueryType() == EnumQueryType.enumMyWatch)
				{
					throw new ITAException(EnumITAException.enumQueryConfigureMyWatchFail);
				}

				bool isFilterOnProject = false;
				// A project id of zero is the only case that sets isFilterOnProject, which then
				// passes to CheckConditionConfigure.
				if(objQuery.GetProjectId() == 0)
				{
					isFilterOnProject = true;
				}
				
				QueryCondition.CheckConditionConfigure(strAndOr,
					strOpenParenthesis, iFieldId, strOperator, strValue, strCloseParenthesis, isFilterOnProject, m_objDbProvider);

				// The new row takes the highest existing row number plus one, or 1 when no single
				// max row comes back; for example a stored max of 3 gives row 4.
				int iRowNo = 1;
				QueryConditionAccess objQueryConditionAccess = new QueryConditionAccess(m_objDbProvider);
				DataResultTable dtMaxRowNo = objQueryConditionAccess.SelectMaxRowNoByQueryId(m_iQueryId);
				if(dtMaxRowNo != null && dtMaxRowNo.GetRows().Count == 1)
				{
					iRowNo = dtMaxRowNo.GetRow(0).GetInt32(QueryConditionAccess.MaxRowNo);
					iRowNo++;
				}

				rowId = objQueryConditionAccess.Insert(m_iQueryId,
					iRowNo,
					strAndOr,
					strOpenParenthesis,
					iFieldId,
					strOperator,
					strValue,
					strCloseParenthesis);

				// The condition is committed before the query text is rebuilt.
				m_objDbProvider.CommitTransaction();

				// Errors while rebuilding the query text are swallowed, so the committed insert
				// stands and rowId is still returned.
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

			return rowId;
		}
		#endregion
		
		#region Init From Query
		public void InitQueryConditions()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				Query objQuery = new Query(m_iQueryId, m_objDbProvider);

				if(objQuery.GetProjectId() != 0)
				{
					QueryConditionAccess objQueryConditionAccess = new QueryConditionAccess(m_objDbProvider);
					objQueryConditionAccess.Insert(
						m_iQueryId,
						1,
						"And",
						"",
						2,
						"=",
						"@Project",
						"");
				}
				m_objDbProvider.CommitTransaction();
				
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
		
		#region Delete
		public void Delete()
		{
			// Passes false, so MyWatch handling in QueryCondition.Delete is not requested.
			Delete(false);
		}

		public void Delete(bool isDeleteMyWatch)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// Conditions are read and deleted one by one inside this transaction, so a failure
				// on any row rolls back the deletions of the earlier ones.
				foreach(QueryCondition objQueryCondition in GetQueryConditions())
				{
					objQueryCondition.Delete(isDeleteMyWatch);
				}
				m_objDbProvider.CommitTransaction();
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
		
		#region copy query conditions
		
		public void CopyFromQueryConditions(QueryConditions objSourceQueryConditions)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// Clears this query's own conditions first, so the result holds only the copied
				// rows.
				Delete();
				
				foreach(QueryCondition objQueryCondition in objSourceQueryConditions.GetQueryConditions())
				{
					// Each copy goes through AddQueryCondition, so it is checked again, gets a
					// fresh row number from the current max, and fails for a MyWatch target query.
					AddQueryCondition(objQueryCondition.GetAndOr(),
						objQueryCondition.GetOpenParenthesis(),
						objQueryCondition.GetFieldId(),
						objQueryCondition.GetOperator(),
						objQueryCondition.GetValue(),
						objQueryCondition.GetCloseParenthesis());
				}
								
				m_objDbProvider.CommitTransaction();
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
	}
}
