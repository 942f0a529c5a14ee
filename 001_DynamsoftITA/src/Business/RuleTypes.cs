/*
 * Loads every rule type from the database through RuleTypeAccess and returns them as a
 * RuleTypeArray of RuleType objects. The constructor requires a provider, and GetAllRuleType reads
 * its list outside any explicit transaction.
 */
using System;
using System.Reflection;

using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Rule type management
	/// </summary>
	public class RuleTypes
	{
		private DbProvider m_objDbProvider;

		/// <summary>
		/// Gets the DB provider instance.
		/// </summary>
		/// <returns></returns>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// Initializes a new instance of the RuleTypes class.
		/// </summary>
		/// <param name="objDbProvider"></param>
		public RuleTypes(DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
			
			m_objDbProvider = objDbProvider;
		}

		/// <summary>
		/// Gets all of the rule types.
		/// </summary>
		/// <returns></returns>
		public RuleTypeArray GetAllRuleType()
		{
			RuleTypeArray rtaRuleType = new RuleTypeArray();

			try
            {
                // Unlike the IssueAttachments methods, no transaction is begun here; the read runs
                // on whatever state the provider is in.
                RuleTypeAccess objAccess = new RuleTypeAccess(m_objDbProvider);
                DataResultTable drtRuleType = objAccess.GetList();
                AssertHelper.AssertNotNull(drtRuleType, "DataResultTable drtRuleType cannot be null.");

                foreach (DataResultRow drr in drtRuleType.GetRows())
                {
                    // The five-argument RuleType constructor is used so that each object is filled
                    // from the row already read. The one-argument constructor would run a further
                    // SelectById query for every rule type.
                    RuleType objRuleType = new RuleType(
                        drr.GetInt32(RuleTypeAccess.RuleType),
                        drr.GetString(RuleTypeAccess.RuleName),
                        drr.GetInt32(RuleTypeAccess.OperateOrder),
                        drr.GetString(RuleTypeAccess.Description),
                        m_objDbProvider);
                        
                    rtaRuleType.Add(objRuleType);
                }
            }
			catch(ITAException objException)
			{
				rtaRuleType = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw objException;
			}
			catch(SystemException objException)
			{
				rtaRuleType = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw objException;
			}

			return rtaRuleType;
		}
	}
}
