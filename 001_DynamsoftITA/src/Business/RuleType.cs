using System;
using System.Reflection;

using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Rule type
	/// </summary>
	public class RuleType
	{
		private int m_iRuleType;
		private string m_strRuleName;
		private int m_iOrder;
		private string m_strDescription;
		private DbProvider m_objDbProvider;

		/// <summary>
		/// Gets rule type.
		/// </summary>
		/// <returns></returns>
		public int GetRuleType()
		{
			return m_iRuleType ;
		}

		/// <summary>
		/// Gets enum rule type
		/// </summary>
		/// <returns></returns>
		public EnumFieldRuleType GetEnumRuleType()
		{
			// Plain cast: a stored value with no matching enum member is returned as-is without an
			// error.
			return (EnumFieldRuleType)m_iRuleType;
		}

		/// <summary>
		/// Gets name of rule type.
		/// </summary>
		/// <returns></returns>
		public string GetRuleName()
		{
			return m_strRuleName ;
		}

		/// <summary>
		/// Gets rule order.
		/// </summary>
		/// <returns></returns>
		public int GetOrder()
		{
			return m_iOrder;
		}

		/// <summary>
		/// Gets description of rule.
		/// </summary>
		/// <returns></returns>
		public string GetDescription()
		{
			return m_strDescription;
		}

		/// <summary>
		/// Gets the DB provider instance.
		/// </summary>
		/// <returns></returns>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// Initializes a new instance of the RuleType class.
		/// </summary>
		/// <param name="iRuleType">rule type</param>
		/// <param name="objDbProvider"></param>
		public RuleType(int iRuleType, DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

				m_objDbProvider = objDbProvider;
				DataResultTable drtRule = null;

				RuleTypeAccess objAccess = new RuleTypeAccess(m_objDbProvider);
				drtRule = objAccess.SelectById(iRuleType);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtRule cannot be null.");
				// Zero rows is allowed past this assert and handled just below; two or more rows
				// mean the id is not unique.
				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Rule type name should be unique.");

				// not found
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotExist);
				}

				DataResultRow drrRule	= drtRule.GetRow(0);
				// Fields are filled from the stored row, so GetRuleType returns the stored value,
				// not the iRuleType argument.
				m_iRuleType				= drrRule.GetInt32(RuleTypeAccess.RuleType);
                m_strRuleName			= drrRule.GetString(RuleTypeAccess.RuleName);
				m_iOrder				= drrRule.GetInt32(RuleTypeAccess.OperateOrder);
				m_strDescription		= drrRule.GetString(RuleTypeAccess.Description);
			}
			catch (ITAException objException)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw objException;
			}
			catch (SystemException objException)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw objException;
			}		
		}

        /// <summary>
        /// Initializes a new instance of the RuleType class.
        /// </summary>
        /// <param name="iRuleType">rule type</param>
        /// <param name="strRuleName">name of rule type</param>
        /// <param name="iOrder">rule order</param>
        /// <param name="strDescription">description</param>
        /// <param name="objDbProvider"></param>
        public RuleType(int iRuleType, string strRuleName, int iOrder, string strDescription, DbProvider objDbProvider)
        {
            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
            
            m_objDbProvider = objDbProvider;
            m_iRuleType = iRuleType;
            m_strRuleName = strRuleName;
            m_iOrder = iOrder;
            m_strDescription = strDescription;
        }
	}
}
