/*
 * Reads and writes the ITA_Rule table through the DbProvider given to the constructor, in the same
 * pattern as FieldAccess: static column names, a shared SELECT builder, an Insert that draws its
 * id from SequenceAccess, and updates keyed by RuleId that each rewrite a fixed set of columns.
 * Rules form a tree through ParentRuleId. GetList returns the children of one parent within a
 * field configuration, and SelectAllowedValueField looks up two levels of parents to skip rules
 * under inactive top-level rules. None of the methods opens a transaction, and none removes child
 * rules.
 */
using System;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class RuleAccess
	{
		/// <summary>
		/// Each name is used as column name, DbParameter name and select alias.
		/// </summary>
		static public string RuleId = "RuleId";
		static public string FieldConfigurationId = "FieldConfigurationId";
		static public string RuleType = "RuleType";
		static public string ValueType = "ValueType";
		static public string FromFieldId = "FromFieldId";
		static public string ConstantValue = "ConstantValue";
		static public string ConstantUserorGroupId = "ConstantUserorGroupId";
		static public string ParentRuleId = "ParentRuleId";
		static public string ConditionFieldId = "ConditionFieldId";
		static public string IsExpand = "IsExpand";
		static public string IsShowGroup = "IsShowGroup";
		static public string IsActive = "IsActive";
		static public string IssueTypeId = "IssueTypeId";
		static public string FieldId = "FieldId";
		static public string FromType = "FromType";

		private DbProvider m_objDbProvider;

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public RuleAccess(DbProvider objDbProvider)
		{			
			m_objDbProvider = objDbProvider;
		}

        /// <summary>
        /// Returns each distinct FieldId that has an active RuleType 4 rule in the issue type,
        /// leaving out rules whose parent is a child of an inactive top-level rule, one with
        /// ParentRuleId 0. Example: top rule 10 is inactive, rule 20 has parent 10, and rule 30 has
        /// parent 20, so rule 30's field is left out. A rule directly under rule 10 is not caught
        /// by this test. The issue type id is concatenated into the text.
        /// </summary>
        public DataResultTable SelectAllowedValueField(int iIssueTypeId)
        {
            // retun all the rules that is present the allowed value that is not inherited 
            string strSQl = "select distinct FieldId from ITA_Rule Where IssueTypeId = " + iIssueTypeId +
                            " and IsActive ='1' and RuleType = 4 and ParentRuleId not in (select RuleId from ITA_Rule Where ParentRuleId " +
                            " in(select RuleId from ITA_Rule Where ParentRuleId = '0' and IsActive = '0')) "; 
            SqlStatement objSqlStatement = new SqlStatement(strSQl);
			return m_objDbProvider.SelectTable(objSqlStatement);
        }

		public DataResultTable SelectById(int iRuleId)
		{
			// The id is concatenated into the WHERE text.
			SqlStatement objSqlStatement = GetSelectStatement(" Where RuleId = " + iRuleId);
			return m_objDbProvider.SelectTable(objSqlStatement);
		}

		public DataResultTable GetList(int iFieldConfigurationId, int iParentRuleId)
		{        
			// Returns the direct children of iParentRuleId within one field configuration; 0
			// selects the top-level rules, matching how SelectAllowedValueField treats
			// ParentRuleId 0.
			SqlStatement objSqlStatement = GetSelectStatement(
                " Where FieldConfigurationId = " + iFieldConfigurationId + " and ParentRuleId = " + iParentRuleId);
						
			return m_objDbProvider.SelectTable(objSqlStatement);				
		}

		public int Insert(int iFieldConfigurationId, EnumFieldRuleType enumFieldRuleType, int iValueType,
			int iFromFieldId, string strConstantValue, int iConstantUserorGroupId, int iParentRuleId,
			int iConditionFieldId, bool isExpand, bool isShowGroup, bool isActive, 
			int iIssueTypeId, int iFieldId, EnumFieldsConfigurationFromType enumFieldsConfigurationFromType)
		{
			// The new id comes from the sequence before the row is written and is returned; it is
			// the value SelectById takes, and the value GetList takes to find this rule's
			// children.
			int iRuleId = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

			AddStatement objAddStatement = new AddStatement();
			objAddStatement.SetTableName(GetTableName());			
			objAddStatement.AddDbParameter(new DbParameter(RuleId, iRuleId));
			objAddStatement.AddDbParameter(new DbParameter(FieldConfigurationId, iFieldConfigurationId));
			// Both enum arguments are stored as their int values.
			objAddStatement.AddDbParameter(new DbParameter(RuleType, (int)enumFieldRuleType));
			objAddStatement.AddDbParameter(new DbParameter(ValueType, iValueType));								   
			objAddStatement.AddDbParameter(new DbParameter(FromFieldId, iFromFieldId));
			objAddStatement.AddDbParameter(new DbParameter(ConstantValue, strConstantValue));
			objAddStatement.AddDbParameter(new DbParameter(ConstantUserorGroupId, iConstantUserorGroupId));								   
			objAddStatement.AddDbParameter(new DbParameter(ParentRuleId, iParentRuleId));
			objAddStatement.AddDbParameter(new DbParameter(ConditionFieldId, iConditionFieldId));
			objAddStatement.AddDbParameter(new DbParameter(IsExpand, isExpand));
			objAddStatement.AddDbParameter(new DbParameter(IsShowGroup, isShowGroup));
			objAddStatement.AddDbParameter(new DbParameter(IsActive, isActive));								   
			objAddStatement.AddDbParameter(new DbParameter(IssueTypeId, iIssueTypeId));
			objAddStatement.AddDbParameter(new DbParameter(FieldId, iFieldId));
			objAddStatement.AddDbParameter(new DbParameter(FromType, (int)enumFieldsConfigurationFromType));
			m_objDbProvider.Add(objAddStatement);

			return iRuleId;
		}

		public void Delete(int iRuleId)
		{
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());
			// Only this row is deleted; rules whose ParentRuleId points at it stay in place.
			objDeleteStatement.SetCondition(RuleId + " = " + iRuleId);
			m_objDbProvider.Delete(objDeleteStatement);
		}

		/// <summary>
		/// IsActive is the flag SelectAllowedValueField reads, both on the rule itself and on
		/// top-level parents.
		/// </summary>
		public void UpdateIsActive(int iRuleId, bool isActive)
		{
			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName(GetTableName());
			objUpdateStatement.SetCondition(RuleId + " = " + iRuleId);			
			objUpdateStatement.AddDbParameter(new DbParameter(IsActive, isActive));								  
			m_objDbProvider.Update(objUpdateStatement);
		}			

		public void UpdateValueType(int iRuleId, int iValueType)
		{
			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName(GetTableName());
			objUpdateStatement.SetCondition(RuleId + " = " + iRuleId);			
			objUpdateStatement.AddDbParameter(new DbParameter(ValueType, iValueType));								  
			m_objDbProvider.Update(objUpdateStatement);
		}

		/// <summary>
		/// Only IsExpand and IsShowGroup are rewritten; the isExpandGroup argument goes into
		/// IsExpand.
		/// </summary>
		public void UpdateAllowedUserOrGroupsRuleInfo(int iRuleId, bool isExpandGroup, bool isShowGroup)
		{
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(RuleId + " = " + iRuleId);
            objUpdateStatement.AddDbParameter(new DbParameter(IsExpand, isExpandGroup));
            objUpdateStatement.AddDbParameter(new DbParameter(IsShowGroup, isShowGroup));
            m_objDbProvider.Update(objUpdateStatement);
		}

		/*
		 * update configuration information of default
		 */ 
		public void UpdateDefault(int iRuleId, int iRuleType, string strConstantValue, int iConstantUserorGroupId)
		{
			// The iRuleType argument is written to the ValueType column, not to RuleType, together
			// with the constant and the user or group id.
			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName(GetTableName());
			objUpdateStatement.SetCondition(RuleId + " = " + iRuleId);			
			objUpdateStatement.AddDbParameter(new DbParameter(ValueType, iRuleType)); 
			objUpdateStatement.AddDbParameter(new DbParameter(ConstantValue, DBTYPE.NVarChar, 256, strConstantValue));								   
 			objUpdateStatement.AddDbParameter(new DbParameter(ConstantUserorGroupId, iConstantUserorGroupId));								   
			m_objDbProvider.Update(objUpdateStatement);
		}

		/*
		 * update configuration information of copy
		 */ 
		public void UpdateCopy(int iRuleId, int iRuleType, string strConstantValue, int iConstantUserorGroupId,
			int iFromFieldId)
		{
			// Same columns as UpdateDefault plus FromFieldId, all set in one statement.
			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName(GetTableName());
			objUpdateStatement.SetCondition(RuleId + " = " + iRuleId);			
			objUpdateStatement.AddDbParameter(new DbParameter(ValueType, iRuleType)); 
            objUpdateStatement.AddDbParameter(new DbParameter(ConstantValue, DBTYPE.NVarChar, 256, strConstantValue));
			objUpdateStatement.AddDbParameter(new DbParameter(ConstantUserorGroupId, iConstantUserorGroupId));								   
			objUpdateStatement.AddDbParameter(new DbParameter(FromFieldId, iFromFieldId));								   
			m_objDbProvider.Update(objUpdateStatement);
		}

		public void UpdateConstantValue(int iRuleId, string strConstantValue)
		{
			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName(GetTableName());
			objUpdateStatement.SetCondition(RuleId + " = " + iRuleId);			
			// Only ConstantValue changes, sent as NVarChar(256).
			objUpdateStatement.AddDbParameter(new DbParameter(ConstantValue, DBTYPE.NVarChar, 256, strConstantValue));								  
			m_objDbProvider.Update(objUpdateStatement);
		}		

		/// <summary>
		/// Public and static, so code outside the class gets the table name without an instance.
		/// </summary>
		public static string GetTableName()
		{
			return "ITA_Rule";
		}

		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			// Lists all fifteen columns under their own names, the last without a comma, then
			// appends the filter after "FROM ITA_Rule ", e.g. " Where RuleId = 3".
			StringBuilder sqlStringBuilder = new StringBuilder("SELECT ");
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), RuleId);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), FieldConfigurationId);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), RuleType);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), ValueType);			
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), FromFieldId);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), ConstantValue);	
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), ConstantUserorGroupId);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), ParentRuleId);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), ConditionFieldId);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsExpand);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsShowGroup);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsActive);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueTypeId);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), FieldId);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1}", GetTableName(), FromType);
			
			sqlStringBuilder.AppendFormat(" FROM {0} {1}",
				GetTableName(),
				sqlJoinFilter);

			SqlStatement objSqlStatement = new SqlStatement(sqlStringBuilder);
			return objSqlStatement;
		}
	}
}
