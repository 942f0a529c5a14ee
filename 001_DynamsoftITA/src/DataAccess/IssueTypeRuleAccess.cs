/*
 * Reads every rule row of one issue type from the ITA_V_IssueTypeFieldRule view. The issue type id
 * and provider are fixed at construction. GetIssueTypeRuleTable builds the SELECT through
 * GetSelectFromView and hands it to DbProvider.SelectTable.
 */
using System;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class IssueTypeRuleAccess
	{
		private int m_iIssueTypeId;
		private DbProvider m_objDbProvider = null;

		/// <summary>
		/// Get the issue type rule view name.
		/// </summary>
		/// <returns></returns>
		public static string GetViewName()
		{
			return "ITA_V_IssueTypeFieldRule";
		}

		public IssueTypeRuleAccess(int iIssueTypeId, DbProvider objDbProvider)
		{
			AssertHelper.AssertNotNull(objDbProvider, "DbProvider");

			this.m_iIssueTypeId = iIssueTypeId;
			this.m_objDbProvider = objDbProvider;
		}

		/// <summary>
		/// Returns the provider's table unchanged, with rows in the order set in GetSelectFromView.
		/// </summary>
		public DataResultTable GetIssueTypeRuleTable()
		{
			AssertHelper.AssertNotNull(this.m_objDbProvider, "DbProvider");
			return this.m_objDbProvider.SelectTable(GetSelectFromView());
		}

		private SqlStatement GetSelectFromView()
		{
			StringBuilder strbld = new StringBuilder("SELECT ");
			strbld.AppendFormat("{0},", RuleAccess.RuleId);
			strbld.AppendFormat("{0},", RuleAccess.RuleType);
			strbld.AppendFormat("{0},", RuleAccess.ValueType);
			strbld.AppendFormat("{0},", RuleAccess.FieldConfigurationId);
			strbld.AppendFormat("{0},", RuleAccess.FromFieldId);
			strbld.AppendFormat("{0},", RuleAccess.ConstantUserorGroupId);
			strbld.AppendFormat("{0},", RuleAccess.ConstantValue);
			strbld.AppendFormat("{0},", RuleAccess.ParentRuleId);
			strbld.AppendFormat("{0},", RuleAccess.ConditionFieldId);
			strbld.AppendFormat("{0},", RuleAccess.IsExpand);
			strbld.AppendFormat("{0},", RuleAccess.IsShowGroup);
			strbld.AppendFormat("{0},", RuleAccess.FieldId);
			strbld.AppendFormat("{0},", RuleAccess.FromType);
			// The last column has no trailing comma, so the column list ends cleanly before FROM.
			strbld.AppendFormat("{0}", RuleAccess.IssueTypeId);

			strbld.AppendFormat(" FROM {0}", GetViewName());
			strbld.AppendFormat(" WHERE {0}={1}", RuleAccess.IssueTypeId, m_iIssueTypeId);
			// Rules come out grouped per field, then ordered by their rule type's OperateOrder,
			// then by rule id as a tie-break; OperateOrder is sorted on without being among the
			// selected columns.
			strbld.AppendFormat(" ORDER BY {0},{1},{2},{3}", RuleAccess.IssueTypeId, RuleAccess.FieldId, 
				RuleTypeAccess.OperateOrder, RuleAccess.RuleId);

			SqlStatement spltmt = new SqlStatement(strbld.ToString());

			return spltmt;
		}

	}
}
