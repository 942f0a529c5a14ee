using System;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// March 16, 2006
	/// 
	/// QueryOrder¿¿¿¿¿¿¿¿¿Query¿¿¿¿¿¿¿¿¿¿¿
	/// </summary>
	public class QueryOrder
	{
		#region Members

		/// <summary>
		/// Holds the sort field and direction kept for one query; at most one stored row per query
		/// id.
		/// </summary>
		private int m_iQueryId;
		public int GetQueryId(){return m_iQueryId;}

		private int m_iFieldId;
		public int GetFieldId(){return m_iFieldId;}

		private EnumOrderType m_enumOrderType;
		public EnumOrderType GetOrderType(){return m_enumOrderType;}

		private DbProvider m_objDbProvider;
		#endregion

		/// <summary>
		/// March 16, 2006
		/// 
		/// ¿¿¿¿¿¿¿¿¿¿¿¿¿QueryOrder¿
		/// </summary>
		/// <param name="iQueryId"></param>
		public QueryOrder(int iQueryId,DbProvider objDbProvider)
		{
			try 
			{
				AssertHelper.Assert(objDbProvider!=null,"DbProvider cannot be null.");
				m_objDbProvider=objDbProvider;

				DataResultTable drt=null;
				QueryOrderAccess objAccess=new QueryOrderAccess(m_objDbProvider);
				drt=objAccess.SelectByQueryId(iQueryId);
				// More than one row for the query id is treated as an error, while zero rows is
				// allowed.
				AssertHelper.Assert(drt.GetRows().Count<2,"Query order id should be unique.");//According policy, there is only one row
				if(drt.GetRows().Count==1)
				{
					DataResultRow row=drt.GetRow(0);
					
					m_iQueryId=row.GetInt32(QueryOrderAccess.QueryId);
					m_iFieldId=row.GetInt32(QueryOrderAccess.FieldId);
					// A stored order type of 0 means ascending; every other value maps to
					// descending.
					m_enumOrderType=row.GetInt32(QueryOrderAccess.OrderType)==0?EnumOrderType.enumAscending:EnumOrderType.enumDescending;
				}
				else
				{
					// With no stored row only the query id is set; the field id stays 0 and the
					// order type keeps its default value.
					m_iQueryId=iQueryId;
				}
			} 
			catch(ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 
			catch(SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 
		}

		/// <summary>
		/// May 21, 2006
		/// 
		/// ¿¿¿¿¿¿¿¿¿¿¿¿¿QueryOrder¿
		/// </summary>
		/// <param name="iQueryId"></param>
		/// <param name="iFieldId"></param>
		/// <param name="enumOrderType"></param>
		/// <param name="objDbProvider"></param>
		public QueryOrder(int iQueryId,int iFieldId,EnumOrderType enumOrderType,DbProvider objDbProvider)
		{
			// Builds the object from the given values with no database read.
			m_iQueryId=iQueryId;
			m_iFieldId=iFieldId;
			m_enumOrderType=enumOrderType;
			m_objDbProvider=objDbProvider;
		}

		/// <summary>
		/// March 17, 2006
		/// 
		/// Set order field and type. If no record exists, insert a new record.
		/// </summary>
		/// <param name="iFieldId"></param>
		/// <param name="enumOrderType"></param>
		public void SetQueryOrderInfo(int iFieldId,EnumOrderType enumOrderType)
		{
			try 
			{
				// RepeatableRead keeps the field type read below stable until the update commits.
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				//Check filed value type
				Field objOrderField=new Field(iFieldId,m_objDbProvider);
				EnumFieldDataType enumOrderDataType;
				enumOrderDataType=objOrderField.GetFieldDataType();
				// HTML and plain-text fields cannot be sort fields. Choosing one throws
				// enumQueryOrderSetError and rolls back.
				if(enumOrderDataType==EnumFieldDataType.enumHTML ||
					enumOrderDataType==EnumFieldDataType.enumPlainText)
				{
					throw new ITAException(EnumITAException.enumQueryOrderSetError);
				}

				QueryOrderAccess objAccess=new QueryOrderAccess(m_objDbProvider);
				//affects will not be 0, because QueryOrderAccess's policy is guaranteeing one query id will have only one record.
				objAccess.Update(m_iQueryId,iFieldId,enumOrderType);
				m_objDbProvider.CommitTransaction();

				// The members change only after the commit, so a failed update leaves this object
				// as it was.
				m_iFieldId=iFieldId;
				m_enumOrderType=enumOrderType;
			} 
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 
		}


		/// <summary>
		/// from source query order copy order field and order type ¿¿¿¿¿
		/// 
		/// March 21, 2006
		/// </summary>
		/// <param name="objSourceQueryOrder"></param>
		public void CopyFromQueryOrder(QueryOrder objSourceQueryOrder)
		{
			try 
			{
				//Original transaction level: Serializable
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
        
				SetQueryOrderInfo(objSourceQueryOrder.GetFieldId(),objSourceQueryOrder.GetOrderType());

				m_objDbProvider.CommitTransaction();
			} 
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 
		}

		/// <summary>
		/// March 17, 2006
		/// 
		/// Initializeation, call this method to insert a new record if no record exist.
		/// </summary>
		public void InitQueryOrder()
		{
			// The default order is field 1, descending.
			InitQueryOrder(1,EnumOrderType.enumDescending);
		}

		/// <summary>
		/// March 21, 2006
		/// 
		/// Initializeation, call this method to insert a new record if no record exist.
		/// </summary>
		/// <param name="iFieldId"></param>
		/// <param name="enumOrderType"></param>
		public void InitQueryOrder(int iFieldId,EnumOrderType enumOrderType)
		{
			try 
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				
				QueryOrderAccess objAccess=new QueryOrderAccess(m_objDbProvider);
				// Inserts without checking for an existing row. Callers run this only when none
				// exists, since the constructor rejects two rows for one query id.
				objAccess.Insert(m_iQueryId,iFieldId,enumOrderType);

				m_objDbProvider.CommitTransaction();
			} 
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 
		}

		/// <summary>
		/// March 24, 2006
		/// 
		/// Delete own record in database.
		/// </summary>
		public void Delete()
		{
			try 
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				QueryOrderAccess objAccess=new QueryOrderAccess(m_objDbProvider);
				// Removes every row for the query id; the field and order values held in memory
				// are left unchanged.
				objAccess.DeleteByQueryId(m_iQueryId);

				m_objDbProvider.CommitTransaction();
			} 
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;  
			} 

		}
	}
}
