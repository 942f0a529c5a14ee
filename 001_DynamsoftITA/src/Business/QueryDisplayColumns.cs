/*
 * Manages the display columns of one query, where each row pairs a field id with a position and a
 * width. Every insert goes through the three-argument AddDisplayColumn, which validates the values
 * and rejects a field the query already has. The other writers call it in a loop, and when they
 * replace a layout, Delete clears the existing rows first. Each public writer begins its own
 * transaction on the shared provider and calls methods that begin further ones, rolling back,
 * logging and rethrowing on failure. After an insert commits, SetQueryText is called on the owning
 * query.
 */
using System;
using System.Reflection;
using System.Data;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for QueryDisplayColumns.
	/// </summary>
	public class QueryDisplayColumns
	{
		#region Member variables

		// Query id
		private int m_iQueryId;

		/// <summary>
		/// Database provider
		/// </summary>
		private DbProvider m_objDbProvider;

		#endregion

		#region Property define

		/// <summary>
		/// Get encapsulated query id.
		/// </summary>
		public int GetQueryId()
		{
			return m_iQueryId;
		}

		#endregion

		#region Constructor, destructor function

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iQueryId">Query id matching display column set object.</param>
		/// <param name="objDbProvider">Database provider.</param>
		public QueryDisplayColumns(int iQueryId, DbProvider objDbProvider)
		{
			// Both values are stored as given: m_iQueryId selects the rows every method reads and
			// writes, and the provider carries every transaction they begin.
			m_iQueryId = iQueryId;
			m_objDbProvider = objDbProvider;
		}
		#endregion

		#region Public Functions

		/// <summary>
		/// Add display column.
		/// </summary>
		/// <param name="iFieldId">Filed id.</param>
		/// <param name="iPostion">Postion value.</param>
		/// <param name="iColumnWidth">Display column width.</param>
		/// <returns>New added query display column id.</returns>
		public int AddDisplayColumn(int iFieldId, int iPostion, int iColumnWidth)
		{
			int iReturn = 0;
			try
			{
				// Field id 14 is refused outright, before the transaction is begun or any
				// validation query runs.
				if(iFieldId == 14)
				{
					throw new ITAException(EnumITAException.enumQueryDisplayColumnAddCommentColumnFail);
				}

				// The duplicate-field check inside ValidateFields and the insert below run in one
				// Serializable transaction, so both work against the same view of this query's
				// rows.
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
				// Throws ITAException on a bad position, a bad width or a repeated field, and the
				// first catch turns that into a rollback.
				ValidateFields(iFieldId, iPostion, iColumnWidth);            

				// The Field object is discarded, so this line matters only for what its
				// constructor does with the id, including any exception it raises, which aborts
				// the insert.
				new Field(iFieldId, m_objDbProvider);

				// The query is loaded before the insert so that it is at hand for the refresh
				// after the commit.
				Query objCurrentQuery = new Query(m_iQueryId, m_objDbProvider);


				QueryDisplayColumnAccess objQueryDisplayColumnAccess = new QueryDisplayColumnAccess(m_objDbProvider);
				iReturn = objQueryDisplayColumnAccess.Insert(m_iQueryId, iFieldId, iPostion, iColumnWidth);
				m_objDbProvider.CommitTransaction();

				try
				{
					// This runs after the commit and inside its own empty catch, so a failure here
					// neither undoes the new row nor reaches the caller.
					objCurrentQuery.SetQueryText();		
				}
				catch
				{					
				}
			}
			catch(ITAException objITAException)
			{
				// An ITAException from validation or the data layer is rolled back, logged with
				// this method's name and rethrown, and the SystemException branch below does the
				// same for runtime errors.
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
        /// Add display column by withou width.
        /// </summary>
        /// <param name="iFieldId">Field id.</param>
        /// <returns>New added query display column id.</returns>
		public int AddDisplayColumn(int iFieldId)
        {
            int iReturn = 0;
            try
            {
                // This transaction wraps the max-position read and the nested AddDisplayColumn
                // call, which begins and commits its own transaction on the same provider.
                m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
                int iPostion = 1;

                QueryDisplayColumnAccess objQueryDisplayColumnAccess = new QueryDisplayColumnAccess(m_objDbProvider);
                DataResultTable drt = objQueryDisplayColumnAccess.SelectMaxPostionByQueryId(m_iQueryId);
                // The position stays 1 unless the select returns exactly one row, in which case
                // the next slot is the maximum plus one: a stored maximum of 7 gives position 8.
                if (drt != null && drt.GetRows().Count == 1)
                {
                    iPostion = drt.GetRow(0).GetInt32(QueryDisplayColumnAccess.MaxPosition);
                    iPostion++;
                }
                // The width is fixed at 80, and full validation still applies, so a field the
                // query already has, or field id 14, throws here.
                iReturn = AddDisplayColumn(iFieldId, iPostion, 80);
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objITAException)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodBase.GetCurrentMethod(), objITAException.Message);

                throw objITAException;
            }
            catch (SystemException objException)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                throw objException;
            }
            return iReturn;
        }

		/// <summary>
		/// Get query display column array.
		/// </summary>
		/// <returns>Query display column array.</returns>
		public QueryDisplayColumnArray GetQueryDisplayColumns()
		{
			QueryDisplayColumnArray objQueryDisplayColumnArray = null;
			// This read begins no transaction, so its catches only log and rethrow. An empty
			// result gives an empty array, not null, and the rows keep whatever order
			// SelectByQueryId returns.
			try 
			{
				objQueryDisplayColumnArray = new QueryDisplayColumnArray();

				QueryDisplayColumnAccess objQueryDisplayColumnAccess = new QueryDisplayColumnAccess(m_objDbProvider);
				DataResultTable objDataResultTable = objQueryDisplayColumnAccess.SelectByQueryId(m_iQueryId);

				foreach(DataResultRow objDataResultRow in objDataResultTable.GetRows())
				{
					// Each row becomes a QueryDisplayColumn bound to this object's provider, which
					// lets Delete remove it through that same provider.
					QueryDisplayColumn objQueryDisplayColumn = new 
						QueryDisplayColumn(objDataResultRow.GetInt32(QueryDisplayColumnAccess.QueryDisplayColumnId),
						objDataResultRow.GetInt32(QueryDisplayColumnAccess.QueryId),
						objDataResultRow.GetInt32(QueryDisplayColumnAccess.FieldId),
						objDataResultRow.GetInt32(QueryDisplayColumnAccess.Position),
						objDataResultRow.GetInt32(QueryDisplayColumnAccess.ColumnWidth), m_objDbProvider);
					objQueryDisplayColumnArray.Add(objQueryDisplayColumn);
				}

			} 
			catch(ITAException objITAException)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				
				throw objITAException;
			}
			catch(SystemException objException)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),objException.Message);
				
				throw objException;
			}
			return objQueryDisplayColumnArray;
		}
  
		/// <summary>
		/// Delete relative display column.
		/// </summary>
		public void Delete()
        {
			try
			{               
				// Every column of this query is loaded first and then deleted one at a time, and a
				// failure on any of them sends control to the rollback below.
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

				QueryDisplayColumnArray objDisplayColumnArray = GetQueryDisplayColumns();
                        
				foreach(QueryDisplayColumn objQueryDisplayColumn in objDisplayColumnArray)
				{
					objQueryDisplayColumn.Delete(true);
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
		}

		/// <summary>
		/// Set display column.
		/// </summary>
		/// <param name="aryQueryDisplayColumn">Query display column array.</param>
		public void SetDisplayColumn(QueryDisplayColumnArray aryQueryDisplayColumn)
		{
			try 
			{
				// Replaces the layout: existing columns are removed, then each array entry is
				// inserted with its own field, position and width. The outer transaction uses
				// RepeatableRead, while the nested Delete and AddDisplayColumn calls begin
				// Serializable ones.
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

				// The Query object is discarded, so only its construction from m_iQueryId matters,
				// and any exception it raises stops the replace before anything is deleted.
				new Query(m_iQueryId, m_objDbProvider);
				Delete();
				// Each entry passes through ValidateFields, so two entries with the same field id,
				// a position of 0 or less, or a width outside 1..1000 throw, and this method's
				// catch rolls back.
				foreach(QueryDisplayColumn objQueryDisplayColumn in aryQueryDisplayColumn)
				{
					AddDisplayColumn(objQueryDisplayColumn.GetFieldId(), objQueryDisplayColumn.GetPostion(), objQueryDisplayColumn.GetColumnWidth());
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
		}

		/// <summary>
		/// Initialize query display column.
		/// </summary>
        public void InitDisplayColumns()
        {
            try
            {
                m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

                Query objQuery = new Query(m_iQueryId, m_objDbProvider);
                // Builds a default layout chosen by query type: one list for the MyWatch type, and
                // for the common type one list when the query has a project id and another when it
                // is 0. Any other type adds nothing and just commits.
                if (objQuery.GetQueryType() == EnumQueryType.enumMyWatch)
                {
                    // Positions run from 1 upward with no gaps. Nothing is deleted first, so if
                    // any of these fields is already on the query, validation throws and the
                    // method rolls back.
                    AddDisplayColumn(1, 1, 30);
                    AddDisplayColumn(3, 2, 60);
                    AddDisplayColumn(7, 3, 360);
                    AddDisplayColumn(4, 4, 60);
                    AddDisplayColumn(5, 5, 80);
                    AddDisplayColumn(10, 6, 80);
                    AddDisplayColumn(13, 7, 80);
                }
                else if (objQuery.GetQueryType() == EnumQueryType.enumCommon)
                {
                    // A nonzero project id gets eight columns, and a project id of 0 gets a
                    // different set of eight in another order.
                    if (objQuery.GetProjectId() != 0)
                    {
                        AddDisplayColumn(1, 1, 30);
                        AddDisplayColumn(3, 2, 60);
                        AddDisplayColumn(7, 3, 360);
                        AddDisplayColumn(4, 4, 60);
                        AddDisplayColumn(5, 5, 80);
                        AddDisplayColumn(9, 6, 80);
                        AddDisplayColumn(10, 7, 80);
                        AddDisplayColumn(13, 8, 80);
                    }
                    else
                    {
                        AddDisplayColumn(1, 1, 30);
                        AddDisplayColumn(7, 2, 360);
                        AddDisplayColumn(4, 3, 60);
                        AddDisplayColumn(5, 4, 80);
                        AddDisplayColumn(9, 5, 80);
                        AddDisplayColumn(10, 6, 80);
                        AddDisplayColumn(13, 7, 80);
                        AddDisplayColumn(2, 8, 80);
                    }
                }
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objITAException)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodBase.GetCurrentMethod(), objITAException.Message);

                throw objITAException;
            }
            catch (SystemException objException)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                throw objException;
            }
        }

		/// <summary>
		/// Copy list of query display column from source query.
		/// </summary>
		/// <param name="objSourceQueryDisplayColumns">The source query.</param>
		public void CopyFromQueryDisplayColumns(QueryDisplayColumns objSourceQueryDisplayColumns)
		{
			try
			{
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
	
				// The target's columns are cleared before the source is read, then each source
				// column is added again with its field id, position and width, so this query ends
				// up with the source's layout.
				Delete();

				QueryDisplayColumnArray objDisplayColumnArray = objSourceQueryDisplayColumns.GetQueryDisplayColumns();

				foreach(QueryDisplayColumn objQueryDisplayColumn in objDisplayColumnArray)
				{
					AddDisplayColumn(objQueryDisplayColumn.GetFieldId(), objQueryDisplayColumn.GetPostion(), objQueryDisplayColumn.GetColumnWidth());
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
		}
		#endregion

		#region Private Function

		/// <summary>
		/// Validate display column insert value.
		/// </summary>
		/// <param name="iFieldId">Field id.</param>
		/// <param name="iPostion">Position number.</param>
		/// <param name="iColumnWidth">Column width.</param>
		private void ValidateFields(int iFieldId,int iPostion, int iColumnWidth)
		{
			// Checks run in this order and stop at the first failure: the position must be at
			// least 1, the width must lie in 1..1000 (1000 passes, 0 or 1001 fails), and the field
			// must not already be on this query.
			if(iPostion <= 0)
			{
				throw new ITAException(EnumITAException.enumQueryDisplayColumnPostionError);
			}
			if(iColumnWidth <= 0 || iColumnWidth > 1000)
			{
				throw new ITAException(EnumITAException.enumQueryDisplayColumnWidthError);
			}
			if(IsFieldHasAdded(iFieldId))
			{
				throw new ITAException(EnumITAException.enumQueryDisplayColumnFieldHasAddedBefore);
			}
		}

		/// <summary>
		/// Check whether the field has added into query display columns.
		/// </summary>
		/// <param name="iFieldId">Field id.</param>
		/// <returns>Whether or not the query display columns contains specified field.</returns>
		private bool IsFieldHasAdded(int iFieldId)
		{
			QueryDisplayColumnAccess objQueryDisplayColumnAccess = new QueryDisplayColumnAccess(m_objDbProvider);
			DataResultTable drrRow = objQueryDisplayColumnAccess.SelectByFieldIdAndQueryId(m_iQueryId, iFieldId);
			// A null result and an empty table both count as not added, while any row at all for
			// this query and field counts as added.
			if(drrRow == null || drrRow.GetRows().Count <= 0)
			{
				return false;
			}
			return true;
		}

		#endregion
	}
}
