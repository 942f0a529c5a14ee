using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;


namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// AllowUserOrGroup: a user or user group which allows/denies editing an allowed value/button.
	/// </summary>
	public class AllowUserOrGroup
	{
		// allowed value id
		private int m_iAllowedValueId; 
		
		// rule id value is in
		// corresponding to RuleId int 
		private int m_iRuleId;      
		
		// corresponding to IsUser bit
		// true if is user otherwise is user group                  
		private bool m_isUser;     
		
		// user or user group id
		private int m_iUserOrGroupId;                   
		
		// db operator
		private DbProvider m_objDbProvider;  
		
		/// <summary>
		/// Gets the allowed value id
		/// </summary>
		/// <returns>	Allowed value id</returns>
		public int GetAllowedValueId()
		{
			// The getters only return the fields set by a constructor, so the object never
			// re-reads the database after it is built.
			return this.m_iAllowedValueId;
		}

		/// <summary>
		/// Gets the rule id value is in
		/// </summary>
		/// <returns>	Rule id</returns>
		public int GetRuleId()
		{
			return this.m_iRuleId;
		}

		/// <summary>
		/// Whether is user or user group 
		/// </summary>
		/// <returns>True if is user otherwise is user group</returns>
		public bool GetIsUser() 
		{
			return this.m_isUser;
		}

		/// <summary>
		/// Gets the allowed user or user group id 
		/// </summary>
		/// <returns>User or user group id</returns>
		public int GetUserOrGroupId()
		{
			return this.m_iUserOrGroupId;
		}

		
		/// <summary>
		/// Gets the DB provider object
		/// </summary>
		/// <returns>DB provider object</returns>
		public Dynamsoft.ITA.Framework.DbProvider GetDbProvider()
		{
			return this.m_objDbProvider;
		}

		/// <summary>
		/// Constructor to read the allowed value data from db. 
		///    this class container user/user group defines who are allowed edit specified rule
		/// </summary>
		/// <param name="iAllowedValueId">Allowed value id</param>
		/// <param name="objDbProvider">Db conneciton pool and transaction</param>
		/// <exception cref="ITAException">EnumITAException.enumRuleAllowedValueNotExist</exception>
		public AllowUserOrGroup(int iAllowedValueId, Dynamsoft.ITA.Framework.DbProvider objDbProvider)
		{
			try
			{
				// The provider is stored and later used by the data access object, so a null
				// provider is rejected before any query is made.
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				this.m_objDbProvider = objDbProvider;

				// read the value with given allowed value id
				DataResultTable drtAllowedValue = null;
				RuleAllowedValueUserAccess objRuleAllowedValue = new RuleAllowedValueUserAccess(this.m_objDbProvider);
				drtAllowedValue = objRuleAllowedValue.SelectById(iAllowedValueId);
				
				AssertHelper.AssertNotNull(drtAllowedValue, "DataResultTable drtAllowedValue cannot be null.");
				// The id should select at most one row, so two or more rows fail here before any
				// field is read.
				AssertHelper.Assert(drtAllowedValue.GetRows().Count < 2, "Allowed value in rule should be unique.");
				
				// check if allowed value is null
				if (drtAllowedValue.GetRows().Count == 0)
				{
					// Zero rows means no allowed value has this id, and the object is never
					// half-built.
					throw new ITAException(EnumITAException.enumRuleAllowedValueNotExist);
				}

				// Row 0 is the only row, since the count has been checked to be exactly one here.
				DataResultRow drValue = drtAllowedValue.GetRow(0);
				// All four fields come from the row, so the stored id is the database value, not
				// the argument.
				this.m_iAllowedValueId = drValue.GetInt32(RuleAllowedValueUserAccess.AllowedValueId);
				this.m_iRuleId = drValue.GetInt32(RuleAllowedValueUserAccess.RuleId);
                this.m_isUser = drValue.GetBoolean(RuleAllowedValueUserAccess.IsUser);
				this.m_iUserOrGroupId = drValue.GetInt32(RuleAllowedValueUserAccess.UserOrGroupId);
				
			}
			catch(ITAException ex)
			{
				// Both handlers log under the constructor's method and then rethrow, so callers
				// still get the exception. Exceptions that are neither ITAException nor
				// SystemException pass through without being logged.
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(System.SystemException ex)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;						
			}			
			
		}
		
		/// <summary>
		/// Constructor to create an allowed value
		/// </summary>
		/// <param name="iAllowedValueId">Allowed value id</param>
		/// <param name="iRuleId">Rule id</param>
        /// <param name="isUser">True if is user otherwise is user group</param>
        /// <param name="iUserOrGroupId">User or user group id</param>
		/// <param name="objDbProvider">odb provider</param>
		public AllowUserOrGroup(int iAllowedValueId, int iRuleId, bool isUser, int iUserOrGroupId, Dynamsoft.ITA.Framework.DbProvider objDbProvider)
		{
			// This constructor makes no database call, so nothing checks that the ids exist or
			// belong together.
			AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
			this.m_objDbProvider = objDbProvider;

			this.m_iAllowedValueId = iAllowedValueId;
			this.m_iRuleId = iRuleId;
			this.m_isUser = isUser;
			this.m_iUserOrGroupId = iUserOrGroupId;
		}
	}
}
