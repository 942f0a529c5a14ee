/*
 * Loads, edits and deletes one field rule, a single row read through RuleAccess, together with the
 * allowed-value rows that belong to an AllowValues rule. The rule type and the field's data type
 * decide which operations are permitted, and the cached fields are changed after each setter's
 * commit call. Activating a Required, Empty, ReadOnly or ServerDefault rule, or a When/WhenNot
 * tree, first runs CheckRuleToActive. That check walks the field's rules in the issue type, in
 * workflow transitions and inside active When/WhenNot conditions, and it throws when rule types
 * that exclude each other are set together. When and WhenNot rules form a tree through the parent
 * rule id: a top-level rule (parent 0) owns child rules, and each child owns further rules, all
 * reached through GetRules. Most writing methods open a transaction on the shared DbProvider and
 * roll it back when an ITAException or SystemException occurs, then log the error and rethrow it,
 * often wrapped with a description of the rule or value.
 */
using System;
using System.Reflection;
using System.Data;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business 
{
	/// <summary>
	/// Caches one rule row. Setters write to the database first and then copy the new values into
	/// these fields, so a setter that throws before its commit call leaves the object unchanged.
	/// </summary>
	public class Rule
	{
		/// <summary>
		/// Key of the rule row, passed to every RuleAccess and allowed-value access call made by
		/// this object.
		/// </summary>
		private int m_iRuleId;
		/// <summary>
		/// What this id refers to depends on m_enumFromType. For issue-type rules it is compared
		/// with FieldInIssueType configuration ids. Otherwise GetExceptionInTransition passes it to
		/// the FieldInTransition constructor.
		/// </summary>
		private int m_iFieldConfigurationId;
		/// <summary>
		/// Decides which Get/Set groups below are allowed. Each group throws its own
		/// enumRuleTypeNotIs... exception when this value differs.
		/// </summary>
		private EnumFieldRuleType m_enumRuleType;
		/// <summary>
		/// Raw int whose enum depends on the rule type: EnumServerDefaultType for ServerDefault,
		/// EnumDefaultType for Default and EnumCopyType for Copy. It is therefore kept as int and
		/// cast only after the rule type has been checked.
		/// </summary>
		private int m_enumValueType;
		/// <summary>
		/// Source field of a Copy rule with copy type enumFromField. SetCopyValue writes 0 here for
		/// every other copy type.
		/// </summary>
		private int m_iFromFieldId;
		/// <summary>
		/// Constant user or group id shared by Default and Copy rules. The value type tells which
		/// of the two it is, so the user and group getters return this same field.
		/// </summary>
		private int m_iConstantUserOrGroupId;
		/// <summary>
		/// Constant text for Default and Copy string values. SetRuleConstantValue also writes it,
		/// and GetExceptionInWhen shows it in conflict messages as the condition's compared value.
		/// </summary>
		private string m_strConstantValue;
		/// <summary>
		/// 0 marks a top-level rule. A non-zero value marks a rule under a When/WhenNot parent,
		/// which changes the flag GetRules passes and stops the cascades in SetWhenIsActive and
		/// CheckWhen.
		/// </summary>
		private int m_iParentRuleId;
		/// <summary>
		/// Field named in GetExceptionInWhen's conflict message for a child When/WhenNot rule.
		/// </summary>
		private int m_iConditionFieldId;
		/// <summary>
		/// Expand flag for allowed users and groups, written only by SetAllowedUserOrGroupsRuleInfo
		/// together with m_isShowGroup.
		/// </summary>
		private bool m_isExpand;
		private bool m_isShowGroup;
		/// <summary>
		/// Active flag, changed only through the Set...IsActive methods, which run the conflict
		/// checks when it is switched on.
		/// </summary>
		private bool m_isActive;
		private int m_iIssueTypeId;
		private int m_iFieldId;
		/// <summary>
		/// Chooses where conflict checks look: enumIssueType checks all transitions of the issue
		/// type, any other value checks only the transition of m_iFieldConfigurationId.
		/// </summary>
		private EnumFieldsConfigurationFromType m_enumFromType;
		/// <summary>
		/// Shared provider that every query, transaction and helper object built by this class
		/// uses. Nested methods begin and commit transactions on this same instance.
		/// </summary>
		private DbProvider m_objDbProvider;

		public int GetRuleId()
		{    
			return m_iRuleId;                            
		}     
                                                          
		public int GetFieldConfigurationId()
		{    
			return m_iFieldConfigurationId;                            
		}     
                                                          
		public EnumFieldRuleType GetRuleType()
		{    
			return m_enumRuleType;                            
		}     
                                                          
		/// <summary>
		/// Returns the raw int. GetServerDefaultType, GetDefaultType and GetCopyType cast it only
		/// after they have checked the rule type.
		/// </summary>
		public int GetValueType()
		{    
			return m_enumValueType;                            
		}     
                                                          
		public int GetFromFieldId()
		{    
			return m_iFromFieldId;                            
		}     
                                                          
		public int GetConstantUserOrGroupId()
		{    
			return m_iConstantUserOrGroupId;                            
		}     
                                                          
		public string GetConstantValue()
		{    
			return m_strConstantValue;                            
		}     
                                                          
		public int GetParentRuleId()
		{    
			return m_iParentRuleId;                            
		}     
                                                          
		public int GetConditionFieldId()
		{    
			return m_iConditionFieldId;                            
		}     
                                                          
		public bool GetIsExpand()
		{    
			return m_isExpand;                            
		}     
                                                          
		public bool GetIsShowGroup()
		{    
			return m_isShowGroup;                            
		}     
                                                          
		public bool GetIsActive()
		{    
			return m_isActive;                            
		}     
                                                          
		public int GetIssueTypeId()
		{    
			return m_iIssueTypeId;                            
		}     
                                                          
		public int GetFieldId()
		{    
			return m_iFieldId;                            
		}     
                                                          
		public EnumFieldsConfigurationFromType GetFromType()
		{    
			return m_enumFromType;                            
		}     
                                                          
		/// <summary>
		/// Builds a new Field from m_iFieldId on every call, so methods that test the data type
		/// several times construct several Field objects. Exceptions pass through without logging.
		/// </summary>
		public Field GetField()
		{
			try
			{
				Field objField = new Field(GetFieldId(), m_objDbProvider);

				return objField;
			}
			catch(ITAException ex)
			{
				throw ex;
			}
			catch(SystemException ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Looks up the rule type's display name through a RuleType built from the enum's int
		/// value. Delete and GetExceptionInWhen use it to build error messages.
		/// </summary>
		public string GetRuleDisplayName()
		{
			try
			{
				RuleType objRuleType =  new RuleType((int)m_enumRuleType, m_objDbProvider);

				return objRuleType.GetRuleName();
			}
			catch(ITAException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Works like GetRuleDisplayName but returns the RuleType description text.
		/// </summary>
		public string GetRuleDescription()
		{
			try
			{
				RuleType objRuleType =  new RuleType((int)m_enumRuleType, m_objDbProvider);

				return objRuleType.GetDescription();
			}
			catch(ITAException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Loads the rule row by id and copies every column into the cached fields. Errors are
		/// logged and rethrown unchanged.
		/// </summary>
		public Rule(int iRuleId, DbProvider objDbProvider)
		{
			try
			{
				// The provider is checked first because every later step, and every method of the
				// object, goes through it.
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null."); 	
				m_objDbProvider = objDbProvider;
			
				DataResultTable drtRule = null;

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtRule  cannot be null.");

				// More than one row for an id breaks an invariant and fails the assertion. An
				// empty result becomes enumRuleNotExist, so only exactly one row reaches the reads
				// below.
				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Rule in issue type should be unique.");

				if(drtRule.GetRows().Count == 0) 
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}
				DataResultRow drtRow = drtRule.GetRow(0);
			
				m_iRuleId = drtRow.GetInt32(RuleAccess.RuleId);
				m_iFieldConfigurationId = drtRow.GetInt32(RuleAccess.FieldConfigurationId);
				// Stored ints are cast straight into the enums without a range check. The value
				// type stays an int because its enum depends on the rule type read here.
				m_enumRuleType = (EnumFieldRuleType)drtRow.GetInt32(RuleAccess.RuleType);
				m_enumValueType = drtRow.GetInt32(RuleAccess.ValueType);
				m_iFromFieldId = drtRow.GetInt32(RuleAccess.FromFieldId);
				m_iConstantUserOrGroupId = drtRow.GetInt32(RuleAccess.ConstantUserorGroupId);
				m_strConstantValue = drtRow.GetString(RuleAccess.ConstantValue);
				m_iParentRuleId = drtRow.GetInt32(RuleAccess.ParentRuleId);
				m_iConditionFieldId = drtRow.GetInt32(RuleAccess.ConditionFieldId);
				m_isExpand = drtRow.GetBoolean(RuleAccess.IsExpand);
				m_isShowGroup = drtRow.GetBoolean(RuleAccess.IsShowGroup);
				m_isActive = drtRow.GetBoolean(RuleAccess.IsActive);
				m_iIssueTypeId = drtRow.GetInt32(RuleAccess.IssueTypeId);
				m_iFieldId = drtRow.GetInt32(RuleAccess.FieldId);
				m_enumFromType = (EnumFieldsConfigurationFromType)drtRow.GetInt32(RuleAccess.FromType);
			}
			catch(ITAException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Fills the cached fields from the arguments without reading the database. Only the
		/// provider is checked, so the caller must pass values that agree with the stored row.
		/// </summary>
		public Rule(int iRuleId, 
			int iIssueTypeId, 
			int iFieldId, 
			int iFieldConfigurationId,
			EnumFieldRuleType enumRuleTyp,
			int enumValueType,
			int iFromFieldId,
			int iConstantUserOrGroupId,
			string strConstantValue,
			int iParentRuleId,
			int iConditionFieldId,
			bool isExpand,
			bool isShowGroup, 
			bool isActive,
			EnumFieldsConfigurationFromType enumFromType,
			DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null."); 	
			m_objDbProvider = objDbProvider;

			m_iRuleId = iRuleId;
			m_iFieldConfigurationId = iFieldConfigurationId;
			m_enumRuleType = enumRuleTyp;
			m_enumValueType = enumValueType;
			m_iFromFieldId = iFromFieldId;
			m_iConstantUserOrGroupId = iConstantUserOrGroupId;
			m_strConstantValue = strConstantValue;
			m_iParentRuleId = iParentRuleId;
			m_iConditionFieldId = iConditionFieldId;
			m_isExpand = isExpand;
			m_isShowGroup = isShowGroup;
			m_isActive = isActive;
			m_iIssueTypeId = iIssueTypeId;
			m_iFieldId = iFieldId;
			m_enumFromType = enumFromType;
		}

		/// <summary>
		/// Deletes the rule and what hangs off it inside one Serializable transaction. On failure
		/// it rolls back and wraps ITAExceptions with the rule's display name.
		/// </summary>
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// A When/WhenNot rule's child rules are deleted before its own row, through the
				// Rules collection returned by GetRules.
				if((GetRuleType() == EnumFieldRuleType.enumWhen) || (GetRuleType() == EnumFieldRuleType.enumWhenNot))
				{
					GetRules().DeleteAllRules();                    
				}
				// An AllowValues rule's allowed-value rows are removed before the rule row.
				// DeleteAllAllowedValue begins and commits its own transaction on the same
				// provider.
				if(GetRuleType() == EnumFieldRuleType.enumAllowValues)
				{
					DeleteAllAllowedValue();
				}
				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);

				objRuleAccess.Delete(m_iRuleId);

				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				// The display name is looked up after the rollback, through a new RuleType query.
				throw new ITAException(" rule \"" + GetRuleDisplayName() + "\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Returns the child rules of a When/WhenNot rule, scoped by configuration, issue type,
		/// field and this rule id. The fifth argument is true only for a top-level rule (parent id
		/// 0). Any other rule type throws enumRuleTypeNotIsWhenOrWhennot.
		/// </summary>
		public Rules GetRules()
		{
			if((GetRuleType() != EnumFieldRuleType.enumWhen) && (GetRuleType() != EnumFieldRuleType.enumWhenNot))
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsWhenOrWhennot);
			}
			if(m_iParentRuleId != 0)
			{
				return new Rules(m_iFieldConfigurationId, m_iIssueTypeId, m_iFieldId, m_iRuleId, false, m_enumFromType, m_objDbProvider);
			}
			else
			{
				return new Rules(m_iFieldConfigurationId, m_iIssueTypeId, m_iFieldId, m_iRuleId, true, m_enumFromType, m_objDbProvider);
			}
		}                    
          
		/// <summary>
		/// Switches a Required rule on or off. When switching on, it first runs the conflict
		/// checks, which reject an Empty rule on the same field. It then re-reads the row, updates
		/// the flag and commits. The Empty, ReadOnly, ServerDefault, Default and Copy setters
		/// follow the same steps.
		/// </summary>
		public void SetRequiredIsActive(bool isActive)
		{     
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumRequired)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsRequired);
				}   
				// Only activation is checked. Switching a rule off can never create a conflict, so
				// it skips the check.
				if(isActive == true)
				{
					CheckRuleToActive(GetRuleType());        
				}   
				// The row is read again inside the transaction so that a rule deleted since this
				// object was loaded raises enumRuleNotExist instead of updating nothing.
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateIsActive(m_iRuleId, isActive);

				m_objDbProvider.CommitTransaction(); 

				// The cached flag is set only after the commit, so a failed update leaves
				// GetIsActive matching the database.
				m_isActive = isActive;                 
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"Required\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Switches an Empty rule on or off. Activation is refused when a Required, ReadOnly or
		/// ServerDefault rule is set for the same field in the issue type, in its transitions or
		/// under an active When/WhenNot condition.
		/// </summary>
		public void SetEmptyIsActive(bool isActive)
		{
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumEmpty)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsEmpty);
				}   
				if(isActive == true)
				{
					CheckRuleToActive(GetRuleType());        
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateIsActive(m_iRuleId, isActive);

				m_objDbProvider.CommitTransaction(); 

				m_isActive = isActive;                 
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"Empty\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
                                                                                                              
		/// <summary>
		/// Switches a ReadOnly rule on or off. Activation is refused when an Empty or ServerDefault
		/// rule is set for the same field, as checked by GetExceptionForReadOnly.
		/// </summary>
		public void SetReadOnlyIsActive(bool isActive)
		{     
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumReadOnly)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsReadOnly);
				}   
				if(isActive == true)
				{
					CheckRuleToActive(GetRuleType());        
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateIsActive(m_iRuleId, isActive);

				m_objDbProvider.CommitTransaction(); 

				m_isActive = isActive;                 
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"ReadOnly\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
                                                          
		/// <summary>
		/// Switches a ServerDefault rule on or off. Activation is refused when an Empty or ReadOnly
		/// rule is set for the same field, as checked by GetExceptionForServerDefault.
		/// </summary>
		public void SetServerDefaultIsActive(bool isActive)
		{     
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumServerDefault)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsServerDefault);
				}   
				if(isActive == true)
				{
					CheckRuleToActive(GetRuleType());        
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateIsActive(m_iRuleId, isActive);

				m_objDbProvider.CommitTransaction(); 

				m_isActive = isActive;                 
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"ServerDefault\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
                                                          
		/// <summary>
		/// Reads the shared value-type int as an EnumServerDefaultType. Any rule type other than
		/// ServerDefault throws instead of returning a value that means something else.
		/// </summary>
		public EnumServerDefaultType GetServerDefaultType()
		{
			if(GetRuleType() == EnumFieldRuleType.enumServerDefault)
			{
				return (EnumServerDefaultType)m_enumValueType;
			}
			throw new ITAException(EnumITAException.enumRuleTypeNotIsServerDefault);
		}
            
		/// <summary>
		/// Stores the server default type as an int in the value-type column after confirming the
		/// rule row still exists. The cached value changes only after the commit.
		/// </summary>
		public void SetServerDefaultType(EnumServerDefaultType enumServerDefaultType)
		{
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumServerDefault)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsServerDefault);
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtRule  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Rule in issue type should be unique!");
			
				if(drtRule.GetRows().Count == 0) 
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}
                
				objRuleAccess.UpdateValueType(m_iRuleId, (int)enumServerDefaultType);

				m_objDbProvider.CommitTransaction(); 

				m_enumValueType = (int)enumServerDefaultType;
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"server default\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
                                                          
		/// <summary>
		/// Switches an AllowValues rule on or off. Here the transaction starts before
		/// CheckRuleToActive, but that call does nothing for enumAllowValues because the switch
		/// sends it to the default branch.
		/// </summary>
		public void SetAllowedValuesIsActive(bool isActive)
		{     
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);
				if(isActive == true)
				{
					CheckRuleToActive(GetRuleType());        
				}   

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateIsActive(m_iRuleId, isActive);

				m_objDbProvider.CommitTransaction(); 

				m_isActive = isActive;                 
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"AllowedValues\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Removes every allowed value of the rule. User-type fields keep their entries in the
		/// user/group table and all other fields in the plain value table, so the table is chosen
		/// from the field's data type.
		/// </summary>
		public void DeleteAllAllowedValue()
		{
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}               
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					RuleAllowedValueAccess objRuleAllowedValueAccess = new RuleAllowedValueAccess(m_objDbProvider);

					objRuleAllowedValueAccess.DeleteAllowedValuesInRule(m_iRuleId);
				}
				else
				{
					RuleAllowedValueUserAccess objRuleAllowedValueUserAccess = new RuleAllowedValueUserAccess(m_objDbProvider);

					objRuleAllowedValueUserAccess.DeleteAllowedValuesInRule(m_iRuleId);
				}

				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"Allowed Value\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Copies every allowed value of another AllowValues rule into this one in one Serializable
		/// transaction. The branch follows the source field's data type, and this rule's Add
		/// methods then require its own field to have the matching type.
		/// </summary>
		public void CopyFromAllowedValue(Rule objSourceRule)
		{    
			try
			{       
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				if(objSourceRule.GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					// Each AddAllowedValue call runs its own format and duplicate checks. A value
					// that this rule already has raises enumRuleValueExist, which rolls back the
					// whole copy.
					foreach (string strAllowedValue in objSourceRule.GetAllowedValues())
					{
						AddAllowedValue(strAllowedValue);                              
					}
				}
				else
				{
					// User and group entries are re-added by kind. Each Add call rejects an id
					// that already has an entry of the same kind.
					foreach (AllowUserOrGroup objAllowedValueUserOrGroup in objSourceRule.GetAllowedUsersOrGroups())
					{
						if(objAllowedValueUserOrGroup.GetIsUser())
						{
							AddAllowedUser(objAllowedValueUserOrGroup.GetUserOrGroupId());
						}
						else
						{
							AddAllowedGroup(objAllowedValueUserOrGroup.GetUserOrGroupId());
						}
					}
				}
		
				m_objDbProvider.CommitTransaction();                   
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				// The wrapped message text is fixed and does not name the source rule.
				throw new ITAException(" fields in transition", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Returns the plain allowed values of a non-user field, in the order
		/// RuleAllowedValueAccess.GetList returns the rows. User-type fields must use
		/// GetAllowedUsersOrGroups instead.
		/// </summary>
		public StringArray GetAllowedValues()
		{  
			StringArray objStringArray = new StringArray();
			try
			{
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeIsUser);
				}
				RuleAllowedValueAccess objRuleAllowedValueAccess = new RuleAllowedValueAccess(m_objDbProvider);
				DataResultTable drtAllowedValue = objRuleAllowedValueAccess.GetList(m_iRuleId);
				AssertHelper.AssertNotNull(drtAllowedValue, "DataResultTable drtAllowedValue cannot be null.");
            
				foreach (DataResultRow drtRow in drtAllowedValue.GetRows())
				{
					objStringArray.Add(drtRow.GetString(RuleAllowedValueAccess.AllowedValue));
				}                 
			}				
			catch(ITAException ex)
			{
				// The result is cleared before the rethrow, so no partly filled list leaves the
				// method.
				objStringArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				objStringArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return objStringArray;
		} 

		/// <summary>
		/// Normalizes and validates one value, then inserts it for a non-user field. On an
		/// ITAException the rollback runs and the message quotes the normalized value.
		/// </summary>
		public void AddAllowedValue(string strAllowedValue)
		{
			try
			{   
				strAllowedValue = strAllowedValue.Trim();

				if((GetField().GetFieldDataType() == EnumFieldDataType.enumInteger) ||
					(GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal))
				{
					// For numeric fields, one leading plus sign is removed after trimming, so "
					// +42 " is stored as "42". The length test keeps an empty string from reaching
					// Substring.
					if(strAllowedValue.Length > 0 && strAllowedValue.Substring(0, 1) == "+")
					{
						strAllowedValue = strAllowedValue.Substring(1, strAllowedValue.Length - 1);
					}
				}

				// The type checks run after the normalization, so their error messages also quote
				// the trimmed value.
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeIsUser);
				}

				// Serializable isolation keeps the duplicate check in
				// ValidateFieldsForAddAllowedValue and the insert in one transaction.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				ValidateFieldsForAddAllowedValue(strAllowedValue);
            
				RuleAllowedValueAccess objRuleAllowedValueAccess = new RuleAllowedValueAccess(m_objDbProvider);
				objRuleAllowedValueAccess.Insert(m_iRuleId,strAllowedValue);
				
				m_objDbProvider.CommitTransaction();                                                                                                               
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" allowed value \"" + strAllowedValue + "\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}                                                          

		/// <summary>
		/// Finds the id of an allowed value within this rule by its trimmed text. A missing value
		/// throws enumRuleAllowedValueNotExist, and more than one match fails the uniqueness
		/// assertion.
		/// </summary>
		public int GetAllowedValueIdByValue(string strValue)
		{     
			try
			{  
				strValue = strValue.Trim();
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeIsUser);
				}			

				DataResultTable drtAllowedValue = null;
            
				RuleAllowedValueAccess objRuleAllowedValueAccess = new RuleAllowedValueAccess(m_objDbProvider);
				drtAllowedValue = objRuleAllowedValueAccess.SelectByValue(strValue, m_iRuleId);
				AssertHelper.AssertNotNull(drtAllowedValue, "DataResultTable drtAllowedValue cannot be null.");
				AssertHelper.Assert(drtAllowedValue.GetRows().Count < 2, "Allowed value should be unique.");
            
				if(drtAllowedValue.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleAllowedValueNotExist);
				}
				DataResultRow drtRow = drtAllowedValue.GetRow(0);

				return drtRow.GetInt32(RuleAllowedValueAccess.AllowedValueId);
			}				
			catch(ITAException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Returns the text of an allowed value by its id. The lookup passes only the value id, not
		/// the rule id. It is used to name the value in DeleteAllowedValue's error message.
		/// </summary>
		public string GetAllowedValueById(int iValueId)
		{     
			try
			{  
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeIsUser);
				}			

				DataResultTable drtAllowedValue = null;
            
				RuleAllowedValueAccess objRuleAllowedValueAccess = new RuleAllowedValueAccess(m_objDbProvider);
				drtAllowedValue = objRuleAllowedValueAccess.SelectById(iValueId);
				AssertHelper.AssertNotNull(drtAllowedValue, "DataResultTable drtAllowedValue cannot be null.");
				AssertHelper.Assert(drtAllowedValue.GetRows().Count < 2, "Allowed value should be unique.");
            
				if(drtAllowedValue.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleAllowedValueNotExist);
				}
				DataResultRow drtRow = drtAllowedValue.GetRow(0);

				return  drtRow.GetString(RuleAllowedValueAccess.AllowedValue);
			}				
			catch(ITAException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Deletes one plain allowed value by its value id inside a Serializable transaction, after
		/// the rule-type and field-type checks.
		/// </summary>
		public void DeleteAllowedValue(int iValueId)
		{     
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeIsUser);
				}			
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				RuleAllowedValueAccess objRuleAllowedValueAccess = new RuleAllowedValueAccess(m_objDbProvider);
				objRuleAllowedValueAccess.Delete(iValueId);

				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				// The value text for the message is read after the rollback. If that lookup
				// throws, its exception is the one that leaves the method.
				throw new ITAException(" allowed value \"" + GetAllowedValueById(iValueId) + "\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Returns the members that could still be added as allowed users. Candidates are the
		/// project members, or the template members when the issue type belongs to a project
		/// template, and users that already have a user entry are removed. Group entries never
		/// exclude a user.
		/// </summary>
		public UserArray GetUsersNotInAllowedValue()
		{
			UserArray objUserArray = new UserArray();
			UserArray objAllUserArray = null;                     
                                     
			try
			{       
				AllowUserOrGroupArray objAllowUserOrGroupArray = GetAllowedUsersOrGroups();
				IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);
				if(objIssueType.GetIsProjectTemplate() == false)
				{                                                                                    
					Project objProject = new Project(objIssueType.GetProjectOrTemplateId(), m_objDbProvider);           
					objAllUserArray = objProject.GetProjectMemberUsers();                      
				}
				else
				{                                                       
					ProjectTemplate objProjectTemplate = new ProjectTemplate(objIssueType.GetProjectOrTemplateId(), m_objDbProvider);           
					objAllUserArray = objProjectTemplate.GetProjectTemplateMemberUsers();                                 
				}                              
                                      
				// iCount reaches the entry count only when the inner loop never breaks. With 3
				// entries and a match at the second, iCount stops at 1 and the user is skipped;
				// with no match it ends at 3 and the user is added.
				foreach(User objUser in objAllUserArray)
				{
					int iCount = 0;                                
					foreach (AllowUserOrGroup objAllowValue in objAllowUserOrGroupArray)
					{
						if(objAllowValue.GetIsUser() == true && objAllowValue.GetUserOrGroupId() == objUser.GetUserId())
						{
							break;
						}
						iCount ++;                 
					}
					if(iCount >= objAllowUserOrGroupArray.Count)
					{
						objUserArray.Add(objUser);
					}
				}       
                              
				// Sorted by the value GetUserName returns, through the array's Sort helper.
				objUserArray.Sort(typeof(User), "GetUserName",true);                 
			}				
			catch(ITAException ex)
			{
				objUserArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				objUserArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return objUserArray;
		} 

		/// <summary>
		/// Group counterpart of GetUsersNotInAllowedValue: member groups of the project or template
		/// minus groups that already have a group entry. User entries never exclude a group.
		/// </summary>
		public GroupArray GetGroupsNotInAllowedValue()
		{     
			GroupArray objGroupArray = new GroupArray();
			GroupArray objAllGroupArray = null;                     
                                     
			try
			{       
				AllowUserOrGroupArray objAllowUserOrGroupArray = GetAllowedUsersOrGroups();
				IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);
				if(objIssueType.GetIsProjectTemplate() == false)
				{                                                                                    
					Project objProject = new Project(objIssueType.GetProjectOrTemplateId(), m_objDbProvider);           
					objAllGroupArray = objProject.GetProjectMemberGroups();                      
				}
				else
				{                                                       
					ProjectTemplate objProjectTemplate = new ProjectTemplate(objIssueType.GetProjectOrTemplateId(), m_objDbProvider);           
					objAllGroupArray = objProjectTemplate.GetProjectTemplateMemberGroups();                                 
				}                              
                                      
				// Same counting test as in the user version: a group is added only when the scan
				// passes every entry without a group match.
				foreach(Group objGroup in objAllGroupArray)
				{
					int iCount = 0;                                
					foreach (AllowUserOrGroup objAllowValue in objAllowUserOrGroupArray)
					{
						if(objAllowValue.GetIsUser() == false && objAllowValue.GetUserOrGroupId() == objGroup.GetGroupId())
						{
							break;
						}
						iCount ++;                 
					}
					if(iCount >= objAllowUserOrGroupArray.Count)
					{
						objGroupArray.Add(objGroup);
					}
				}       
                              
				objGroupArray.Sort(typeof(Group), "GetName",true);                 
			}				
			catch(ITAException ex)
			{
				objGroupArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				objGroupArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return objGroupArray;
		} 

		/// <summary>
		/// Loads the user and group entries of an AllowValues rule on a user-type field. Each row
		/// becomes an AllowUserOrGroup holding its value id, rule id, is-user flag and user or
		/// group id.
		/// </summary>
		public AllowUserOrGroupArray GetAllowedUsersOrGroups()
		{  
			AllowUserOrGroupArray objAllowUserOrGroupArray = new AllowUserOrGroupArray();
			try
			{
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}
				RuleAllowedValueUserAccess objRuleAllowedValueUserAccess = new RuleAllowedValueUserAccess(m_objDbProvider);
				DataResultTable drtAllowedValue = objRuleAllowedValueUserAccess.GetList(m_iRuleId);
				AssertHelper.AssertNotNull(drtAllowedValue, "DataResultTable drtAllowedValue cannot be null.");
             
				foreach (DataResultRow drtRow in drtAllowedValue.GetRows())
				{
					AllowUserOrGroup objAllowUserOrGroup = new AllowUserOrGroup(drtRow.GetInt32(RuleAllowedValueUserAccess.AllowedValueId),
						drtRow.GetInt32(RuleAllowedValueUserAccess.RuleId),
						drtRow.GetBoolean(RuleAllowedValueUserAccess.IsUser),
						drtRow.GetInt32(RuleAllowedValueUserAccess.UserOrGroupId),
						m_objDbProvider);
					objAllowUserOrGroupArray.Add(objAllowUserOrGroup);                                      
				}                 
			}				
			catch(ITAException ex)
			{
				objAllowUserOrGroupArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				objAllowUserOrGroupArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return objAllowUserOrGroupArray;
		} 

		/// <summary>
		/// Saves the expand and show-group flags for a user-type AllowValues rule. The row is
		/// re-read first so that a deleted rule raises enumRuleNotExist, and the cached flags
		/// change only after the commit.
		/// </summary>
		public void SetAllowedUserOrGroupsRuleInfo(bool isExpandGroup, bool isShowGroup)
		{     
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}   
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable objRuleAccess  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Rule should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateAllowedUserOrGroupsRuleInfo(m_iRuleId, isExpandGroup, isShowGroup);

				m_objDbProvider.CommitTransaction(); 

				m_isExpand = isExpandGroup;
				m_isShowGroup = isShowGroup;
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"Allowed Value\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Adds a user entry to a user-type AllowValues rule inside a Serializable transaction,
		/// rejecting a user that already has an entry.
		/// </summary>
		public void AddAllowedUser(int iUserId)
		{
			string strUserName = "";             
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                // The user is loaded first so the error message can quote the name. If loading
                // fails, strUserName is still empty in that message.
                User objUser = new User(iUserId, m_objDbProvider);
			    strUserName = objUser.GetUserName();

				// Only user entries are compared, so a group entry with the same numeric id does
				// not block the insert.
				ValidateFieldsForAddAllowedUser(iUserId);
            
				RuleAllowedValueUserAccess objRuleAllowedValueAccess = new RuleAllowedValueUserAccess(m_objDbProvider);
				// true marks the new row as a user entry. AddAllowedGroup passes false.
				objRuleAllowedValueAccess.Insert(m_iRuleId, true, iUserId);
				
				m_objDbProvider.CommitTransaction();                                                                                                               
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" allowed value \"" + strUserName + "(User)\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}                                                          

		/// <summary>
		/// Resolves a user entry's value id to the user's name through AllowUserOrGroup and User.
		/// DeleteAllowedUser uses it for its error message.
		/// </summary>
		public string GetAllowedValueUserById(int iValueId)
		{     
			try
			{  
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}			

				AllowUserOrGroup objAllowUserOrGroup = new AllowUserOrGroup(iValueId, m_objDbProvider);             
				
				User objUser = new User(objAllowUserOrGroup.GetUserOrGroupId(), m_objDbProvider);

				return objUser.GetUserName();
			}				
			catch(ITAException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Deletes one user entry by value id after the rule-type and field-type checks. The name
		/// for the error message is looked up after the rollback.
		/// </summary>
		public void DeleteAllowedUser(int iValueId)
		{     
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}			
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				RuleAllowedValueUserAccess objRuleAllowedValueUserAccess = new RuleAllowedValueUserAccess(m_objDbProvider);
				objRuleAllowedValueUserAccess.Delete(iValueId);

				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" allowed value \"" + GetAllowedValueUserById(iValueId) + "(User)\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
                                                          
		/// <summary>
		/// Deletes every user entry for the given user id, however many there are, in one
		/// Serializable transaction. The entry list is loaded once before the loop, and each delete
		/// runs through DeleteAllowedUser with its own checks and transaction.
		/// </summary>
		public void DeleteAllowedValueWithUser(int iUserId)
		{     
			try
			{   
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				foreach (AllowUserOrGroup objAllowUserOrGroup in GetAllowedUsersOrGroups())
				{
					if(objAllowUserOrGroup.GetIsUser() ==true && objAllowUserOrGroup.GetUserOrGroupId() == iUserId)
					{
						DeleteAllowedUser(objAllowUserOrGroup.GetAllowedValueId());
					}
				}
				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"AllowedValues\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Group counterpart of AddAllowedUser: it loads the group name for messages, rejects a
		/// group that already has an entry and inserts a group row.
		/// </summary>
		public void AddAllowedGroup(int iGroupId)
		{
			string strGroupName = "";
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                Group objGroup = new Group(iGroupId, m_objDbProvider);
			    strGroupName = objGroup.GetName();

                // Only group entries are compared, so a user entry with the same id does not block
                // this one.
                ValidateFieldsForAddAllowedGroup(iGroupId);
            
				RuleAllowedValueUserAccess objRuleAllowedValueUserAccess = new RuleAllowedValueUserAccess(m_objDbProvider);
				// false marks the new row as a group entry.
				objRuleAllowedValueUserAccess.Insert(m_iRuleId, false, iGroupId);
				
				m_objDbProvider.CommitTransaction();                                                                                                               
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" allowed value \"" + strGroupName + "(Group)\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Resolves a group entry's value id to the group name. DeleteAllowedGroup uses it for its
		/// error message.
		/// </summary>
		public string GetAllowedValueGroupById(int iValueId)
		{
			try
			{  
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}			

				AllowUserOrGroup objAllowUserOrGroup = new AllowUserOrGroup(iValueId, m_objDbProvider);             
				
				Group objGroup = new Group(objAllowUserOrGroup.GetUserOrGroupId(), m_objDbProvider);
				return objGroup.GetName();
			}				
			catch(ITAException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Deletes one group entry by value id. Apart from the message text it behaves like
		/// DeleteAllowedUser.
		/// </summary>
		public void DeleteAllowedGroup(int iValueId)
		{     
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumAllowValues)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsAllowedValues);
				}
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}			
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				RuleAllowedValueUserAccess objRuleAllowedValueUserAccess = new RuleAllowedValueUserAccess(m_objDbProvider);
				objRuleAllowedValueUserAccess.Delete(iValueId);

				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" allowed value \"" + GetAllowedValueGroupById(iValueId) + "(Group)\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
                                                          
		/// <summary>
		/// Deletes every group entry whose group id matches, using the same loop as
		/// DeleteAllowedValueWithUser but with the is-user flag false.
		/// </summary>
		public void DeleteAllowedValueWithGroup(int iGroupId)
		{     
			try
			{   
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				foreach (AllowUserOrGroup objAllowUserOrGroup in GetAllowedUsersOrGroups())
				{
					if(objAllowUserOrGroup.GetIsUser() ==false && objAllowUserOrGroup.GetUserOrGroupId() == iGroupId)
					{
						DeleteAllowedGroup(objAllowUserOrGroup.GetAllowedValueId());
					}
				}
				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"AllowedValues\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
                                                          
		/// <summary>
		/// Switches a Default rule on or off. CheckRuleToActive has no case for enumDefault, so
		/// activation runs no conflict checks.
		/// </summary>
		public void SetDefaultIsActive(bool isActive)
		{     
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumDefault)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsDefault);
				}
				if(isActive == true)
				{
					CheckRuleToActive(GetRuleType());        
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateIsActive(m_iRuleId, isActive);

				m_objDbProvider.CommitTransaction(); 

				m_isActive = isActive;                 
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"Default\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
	
		/// <summary>
		/// Reads the shared value-type int as an EnumDefaultType. It tells which of the constant
		/// value and the constant user or group id applies.
		/// </summary>
		public EnumDefaultType GetDefaultType()
		{
			if(GetRuleType() != EnumFieldRuleType.enumDefault)
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsDefault);
			}
			return (EnumDefaultType)GetValueType();
		}
                                                 
		public string GetDefaultValue()
		{
			if(GetRuleType() != EnumFieldRuleType.enumDefault)
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsDefault);
			}
			return GetConstantValue();
		}

		/// <summary>
		/// GetDefaultUserId and GetDefaultGroupId return the same stored id. GetDefaultType tells
		/// whether that id is a user or a group.
		/// </summary>
		public int GetDefaultUserId()
		{
			if(GetRuleType() != EnumFieldRuleType.enumDefault)
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsDefault);
			}
			return GetConstantUserOrGroupId();
		}

		public int GetDefaultGroupId()
		{
			if(GetRuleType() != EnumFieldRuleType.enumDefault)
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsDefault);
			}
			return GetConstantUserOrGroupId();
		}

		/// <summary>
		/// Writes the default kind, constant text and constant user or group id together, so the
		/// unused parts get "" or 0. For example, SetDefaultUserId(5) stores enumUserId, "" and 5.
		/// </summary>
		private void SetDefaultValue(EnumDefaultType enumDefaultType, string strConstantValue, int iConstantUserorGroupId)
		{
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumDefault)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsDefault);
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				// All three columns are written in one update, so a switch from a user default to
				// a string default also resets the stored id.
				objRuleAccess.UpdateDefault(m_iRuleId, (int)enumDefaultType, strConstantValue, iConstantUserorGroupId);

				m_objDbProvider.CommitTransaction(); 

				// The cache is updated after the commit to match the three columns just written.
				m_enumValueType = (int)enumDefaultType;
				m_iConstantUserOrGroupId = iConstantUserorGroupId;
				m_strConstantValue = strConstantValue;                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"Default\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Sets a user as the default of a user-type field. This outer transaction contains the
		/// private SetDefaultValue's own transaction.
		/// </summary>
		public void SetDefaultUserId(int iUserId)
		{     
			try
			{   
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}

				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				// A non-zero id is checked by constructing a User, which is then discarded. Zero
				// skips the lookup and is stored unchanged.
				if(iUserId != 0)
				{
					User objUser = new User(iUserId, m_objDbProvider);
				}
				
				SetDefaultValue(EnumDefaultType.enumUserId, "", iUserId);
				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Sets a group as the default of a user-type field. A non-zero id is loaded as a Group
		/// before it is stored, and 0 is stored without a lookup.
		/// </summary>
		public void SetDefaultGroupId(int iGroupId)
		{     
			try
			{   
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}

				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				if(iGroupId != 0)
				{
					Group objGroup = new Group(iGroupId, m_objDbProvider);				
				}
				SetDefaultValue(EnumDefaultType.enumGroupId, "", iGroupId);
				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Sets a string default for a non-user field. The value is trimmed and loses one leading
		/// plus for numeric fields, is validated, and is then stored with kind enumStringValue and
		/// id 0.
		/// </summary>
		public void SetDefaultValue(string strDefaultValue)
		{     
			try
			{   
				// A null argument fails here with a NullReferenceException, which the
				// SystemException branch logs and rethrows.
				strDefaultValue = strDefaultValue.Trim();
				if(GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeIsUser);
				}

				if((GetField().GetFieldDataType() == EnumFieldDataType.enumInteger) ||
					(GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal))
				{
					if(strDefaultValue.Length > 0 && strDefaultValue.Substring(0, 1) == "+")
					{
						strDefaultValue = strDefaultValue.Substring(1, strDefaultValue.Length - 1);
					}
				}
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				// Numeric fields refuse an empty default. Every field type then gets the format,
				// digit or length checks of IsValidValue.
				ValidateFieldsForSetDefaultValue(strDefaultValue);

				
				SetDefaultValue(EnumDefaultType.enumStringValue, strDefaultValue, 0);

				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
		
		/// <summary>
		/// Sets the clock as the default, allowed only for Date and DateTime fields. No outer
		/// transaction is opened here; the private setter opens its own.
		/// </summary>
		public void SetDefaultClock()
		{     
			try
			{   
				if((GetField().GetFieldDataType() != EnumFieldDataType.enumDate) &&
					(GetField().GetFieldDataType() != EnumFieldDataType.enumDateTime))
				{
					throw new ITAException(EnumITAException.enumFieldDateTypeNotIsDateOrDateTime);
				}

				SetDefaultValue(EnumDefaultType.enumClock, "", 0);
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Sets the current user as the default. Only the private setter's rule-type check applies,
		/// because the field's data type is not checked.
		/// </summary>
		public void SetDefaultCurrentUser()
		{     
			try
			{              
				SetDefaultValue(EnumDefaultType.enumCurrentUser, "", 0);
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
	
		/// <summary>
		/// Writes only the constant-value column of any rule type, with no type check and no value
		/// validation. The other columns are left unchanged.
		/// </summary>
		public void SetRuleConstantValue(string strConstantValue)
		{     
			DataResultTable drtRule = null;
			try
			{   
				
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateConstantValue(m_iRuleId, strConstantValue);

				m_objDbProvider.CommitTransaction(); 

				m_strConstantValue = strConstantValue;                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule field value", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
                                                                                                              
		/// <summary>
		/// Switches a Copy rule on or off. Like Default, enumCopy has no case in CheckRuleToActive,
		/// so activation runs no conflict checks.
		/// </summary>
		public void SetCopyIsActive(bool isActive)
		{     
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumCopy)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsCopy);
				}   
				if(isActive == true)
				{
					CheckRuleToActive(GetRuleType());        
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateIsActive(m_iRuleId, isActive);

				m_objDbProvider.CommitTransaction(); 

				m_isActive = isActive;                 
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"Copy\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
	
		/// <summary>
		/// Reads the shared value-type int as an EnumCopyType. It tells which of the constant text,
		/// the constant id or the from-field id applies.
		/// </summary>
		public EnumCopyType GetCopyType()
		{
			if(GetRuleType() != EnumFieldRuleType.enumCopy)
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsCopy);
			}
			return (EnumCopyType)GetValueType();
		}
                                                 
		public string GetCopyValue()
		{
			if(GetRuleType() != EnumFieldRuleType.enumCopy)
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsCopy);
			}
			return GetConstantValue();
		}

		public int GetCopyUserId()
		{
			if(GetRuleType() != EnumFieldRuleType.enumCopy)
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsCopy);
			}
			return GetConstantUserOrGroupId();
		}

		public int GetCopyGroupId()
		{
			if(GetRuleType() != EnumFieldRuleType.enumCopy)
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsCopy);
			}
			return GetConstantUserOrGroupId();
		}

		/// <summary>
		/// Returns the source field id that the copy type enumFromField uses. For the other copy
		/// types SetCopyValue stores 0 here.
		/// </summary>
		public int GetCopyFieldId()
		{
			if(GetRuleType() != EnumFieldRuleType.enumCopy)
			{
				throw new ITAException(EnumITAException.enumRuleTypeNotIsCopy);
			}
			return GetFromFieldId();
		}

		/// <summary>
		/// Writes the copy kind, constant text, constant user or group id and source field id
		/// together. Unused parts get "" or 0; for example, SetCopyFromFieldId(7) stores
		/// enumFromField, "", 0 and 7.
		/// </summary>
		private void SetCopyValue(EnumCopyType enumCopyType, string strConstantValue, int iConstantUserorGroupId, int iFromFieldId)
		{
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumCopy)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsCopy);
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}

				objRuleAccess.UpdateCopy(m_iRuleId, (int)enumCopyType, strConstantValue, iConstantUserorGroupId, iFromFieldId);

				m_objDbProvider.CommitTransaction(); 

				m_enumValueType = (int)enumCopyType;
				m_iConstantUserOrGroupId = iConstantUserorGroupId;
				m_strConstantValue = strConstantValue;
				m_iFromFieldId = iFromFieldId;
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"Copy\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Sets a user as the copy value of a user-type field. A non-zero id is loaded as a User
		/// first, and 0 is stored without a lookup.
		/// </summary>
		public void SetCopyUserId(int iUserId)
		{     
			try
			{   
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}

				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				if(iUserId != 0)
				{
					User objUser = new User(iUserId, m_objDbProvider);
				}
				
				SetCopyValue(EnumCopyType.enumUserId, "", iUserId, 0);
				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Sets a group as the copy value of a user-type field. A non-zero id is loaded as a Group
		/// first, and 0 is stored without a lookup.
		/// </summary>
		public void SetCopyGroupId(int iGroupId)
		{     
			try
			{   
				if(GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
				}

				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				if(iGroupId != 0)
				{
					Group objGroup = new Group(iGroupId, m_objDbProvider);				
				}
				SetCopyValue(EnumCopyType.enumGroupId, "", iGroupId, 0);
				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Sets a string copy value for a non-user field. It uses the same trimming, plus-sign
		/// removal and validation as the string SetDefaultValue, then stores kind enumStringValue.
		/// </summary>
		public void SetCopyValue(string strCopyValue)
		{     
			try
			{   
				strCopyValue = strCopyValue.Trim();
				if(GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
				{
					throw new ITAException(EnumITAException.enumFieldDataTypeIsUser);
				}

				if((GetField().GetFieldDataType() == EnumFieldDataType.enumInteger) ||
					(GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal))
				{
					if(strCopyValue.Length > 0 && strCopyValue.Substring(0, 1) == "+")
					{
						strCopyValue = strCopyValue.Substring(1, strCopyValue.Length - 1);
					}
				}
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				ValidateFieldsForSetCopyValue(strCopyValue);

				
				SetCopyValue(EnumCopyType.enumStringValue, strCopyValue, 0, 0);

				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
		
		/// <summary>
		/// Sets the clock as the copy value, allowed only for Date and DateTime fields. The
		/// transaction comes from the private SetCopyValue.
		/// </summary>
		public void SetCopyClock()
		{     
			try
			{   
				if((GetField().GetFieldDataType() != EnumFieldDataType.enumDate) &&
					(GetField().GetFieldDataType() != EnumFieldDataType.enumDateTime))
				{
					throw new ITAException(EnumITAException.enumFieldDateTypeNotIsDateOrDateTime);
				}

				SetCopyValue(EnumCopyType.enumClock, "", 0, 0);
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Sets the current user as the copy value. Only the private setter's rule-type check
		/// applies.
		/// </summary>
		public void SetCopyCurrentUser()
		{     
			try
			{              
				SetCopyValue(EnumCopyType.enumCurrentUser, "", 0, 0);
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Makes the rule copy from another field in the same issue type.
		/// </summary>
		public void SetCopyFromFieldId(int iFieldId)
		{     
			try
			{   
				// Copying a field onto itself is refused before any database work starts.
				if(m_iFieldId == iFieldId)
				{
					throw new ITAException(EnumITAException.enumRuleCopyCannotCopySelf);
				}
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				// A non-zero id must load as a Field and must belong to this issue type, according
				// to IsValidField. Zero skips both checks and is stored as the source id.
				if(iFieldId != 0)
				{
					Field objField = new Field(iFieldId, m_objDbProvider);
					IsValidField(iFieldId);
				}
				SetCopyValue(EnumCopyType.enumFromField, "", 0, iFieldId);
				m_objDbProvider.CommitTransaction();                  
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Lists the fields this rule could copy from: fields in the issue type with the same data
		/// type as this rule's field, sorted by name.
		/// </summary>
		public FieldArray GetFieldsForCopy()
		{
			Field objField = null;
			FieldArray objFieldArray = new FieldArray();
			try
			{
				FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);

				FieldInIssueTypeArray objFieldInIssueTypeArray = objFieldsInIssueType.GetFieldsInIssueType(GetField().GetFieldDataType());

				foreach(FieldInIssueType objFieldInIssueType in objFieldInIssueTypeArray)
				{
					objField = objFieldInIssueType.GetField();
					// This rule's own field and the field with id 14 are left out of the list.
					if(GetFieldId() != objField.GetFieldId() && objField.GetFieldId() != 14)
					{
						objFieldArray.Add(objField);
					}
				}
				objFieldArray.Sort(typeof(Field), "GetFieldName", true);
			}
			catch(ITAException ex)
			{
				objFieldArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				objFieldArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return objFieldArray;
		}

		/// <summary>
		/// Switches a When rule on or off, first cascading the change to its children when the rule
		/// is top-level.
		/// </summary>
		public void SetWhenIsActive(bool isActive)
		{     
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumWhen)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsWhen);
				}
				if(isActive == true)
				{
					CheckRuleToActive(GetRuleType());        
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}
				// Only a top-level rule cascades. The children have a non-zero parent id, so their
				// own calls stop after one level.
				if(m_iParentRuleId == 0)
				{
					// Each child must itself be a When rule, because the child's call checks its
					// own type and throws otherwise. A failure in any child rolls back the whole
					// change.
					foreach (Rule objStrRule in GetRules().GetAllRules())
					{
						objStrRule.SetWhenIsActive(isActive);
					}
				}

				// The rule's own row is updated after the children, within the same transaction.
				objRuleAccess.UpdateIsActive(m_iRuleId, isActive);

				m_objDbProvider.CommitTransaction(); 

				m_isActive = isActive;                 
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"When\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
	
		/// <summary>
		/// Lists the fields that a When/WhenNot condition may test: every field in the issue type
		/// except HTML fields and this rule's own field, sorted by name.
		/// </summary>
		public FieldArray GetFieldsForWhenOrWhennot()
		{
			FieldArray objFieldArray = new FieldArray();
			Field objField = null;
			try
			{
				FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);

				FieldInIssueTypeArray objFieldInIssueTypeArray = objFieldsInIssueType.GetAllFieldsInIssueType();

				foreach(FieldInIssueType objFieldInIssueType in objFieldInIssueTypeArray)
				{
					objField = objFieldInIssueType.GetField();
					if(objField.GetFieldDataType() != EnumFieldDataType.enumHTML && objField.GetFieldId() != GetFieldId())
					{
						objFieldArray.Add(objField);
					}
				}
				objFieldArray.Sort(typeof(Field), "GetFieldName", true);
			}
			catch(ITAException ex)
			{
				objFieldArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				objFieldArray = null;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return objFieldArray;
		}

		/// <summary>
		/// WhenNot version of SetWhenIsActive. A top-level rule first switches every child, and
		/// each child must be a WhenNot rule.
		/// </summary>
		public void SetWhenNotIsActive(bool isActive)
		{     
			DataResultTable drtRule = null;
			try
			{   
				if(GetRuleType() != EnumFieldRuleType.enumWhenNot)
				{
					throw new ITAException(EnumITAException.enumRuleTypeNotIsWhenNot);
				}   
				if(isActive == true)
				{
					CheckRuleToActive(GetRuleType());        
				}   
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
				drtRule = objRuleAccess.SelectById(m_iRuleId);
				AssertHelper.AssertNotNull(drtRule, "DataResultTable drtDefault  cannot be null.");

				AssertHelper.Assert(drtRule.GetRows().Count < 2, "Default value should be unique!");
			
				if(drtRule.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumRuleNotExist);
				}
				if(m_iParentRuleId == 0)
				{
					foreach (Rule objStrRule in GetRules().GetAllRules())
					{
						objStrRule.SetWhenNotIsActive(isActive);
					}
				}

				objRuleAccess.UpdateIsActive(m_iRuleId, isActive);

				m_objDbProvider.CommitTransaction(); 

				m_isActive = isActive;                 
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" rule \"Whennot\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
	
		/// <summary>
		/// Throws enumFieldsFieldNotExistInIssueType unless the field belongs to this rule's issue
		/// type.
		/// </summary>
		private void IsValidField(int iFieldId)
		{
			FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);

			if(objFieldsInIssueType.GetIsExistInIssueType(iFieldId) == false)
			{
				throw new ITAException(EnumITAException.enumFieldsFieldNotExistInIssueType);
			}
		}
		
		/// <summary>
		/// Format is checked before the duplicate test, so an invalid value is reported as invalid
		/// even if an equal string exists.
		/// </summary>
		private void ValidateFieldsForAddAllowedValue(string strAllowedValue)
		{
			IsValidValue(strAllowedValue);
			IsAllowedValueExist(strAllowedValue);
		}

		/// <summary>
		/// Checks a value against the field's data type. Integer fields need an Int32, Decimal
		/// fields need a number that fits the field's digit rules, and all other types go through a
		/// length check.
		/// </summary>
		private void IsValidValue(string strValue)
		{  
			if(GetField().GetFieldDataType() == EnumFieldDataType.enumInteger)                   
			{                       
				try
				{  
					// An empty string skips the integer conversion and passes.
					if(strValue != "")                                      
					{
						// Convert.ToInt32 throws for text that is not a number or does not fit,
						// such as "3000000000", and the bare catch turns either case into
						// enumRuleValueIsNotInteger.
						Convert.ToInt32(strValue);  
					}
				}       
				catch  
				{   
					throw new ITAException(EnumITAException.enumRuleValueIsNotInteger);  
				}   
			} 
			else if(GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal) 
			{       
				double dTem = 0;  
				try  
				{   
					if(strValue != "")                                      
					{  
						// The text must parse both as decimal and as double, and the double is
						// kept for the size test below. An empty string leaves dTem at 0.
						Convert.ToDecimal(strValue);  
						dTem = Convert.ToDouble(strValue);  
					}
				}       
				catch  
				{   
					throw new ITAException(EnumITAException.enumRuleValueIsNotDouble);  
				}       
                   
				// Common.IsValidDigit also runs for an empty string, using the field's digit
				// count.
				if(Common.IsValidDigit(strValue, GetField().GetDigitNum()) == false)
				{
					throw new ITAException(EnumITAException.enumRuleValueIsNotDouble);
				}

				// Rejects values above 10 to the power (18 minus the digit count). With 2 digits
				// the limit is 1e16: 2e16 gives 2 and is rejected, while 1e16 gives exactly 1 and
				// passes.
				if(dTem/Math.Pow(10, 18 - GetField().GetDigitNum()) > 1)
				{
					throw new ITAException(EnumITAException.enumRuleValueIsNotDouble);
				}
			} 

			else
			{ 
				// Non-numeric types only have their length checked, through
				// Common.CheckLenIsNotLargerThan256.
				if(Common.CheckLenIsNotLargerThan256(strValue) == false)
				{
					throw new ITAException(EnumITAException.enumRuleValueLengthError);
				}
			}    
		}  

		/// <summary>
		/// Throws enumRuleValueExist when the rule already holds the value. The C# string ==
		/// comparison is case-sensitive, so "Abc" and "abc" both pass.
		/// </summary>
		private void IsAllowedValueExist(string strAllowedValue)
		{  
			foreach (string strValue in GetAllowedValues())
			{
				if(strValue == strAllowedValue)
				{
					throw new ITAException(EnumITAException.enumRuleValueExist);
				}
			}                 
		}                                                                

		private void ValidateFieldsForAddAllowedUser(int iUserId)
		{
			IsAllowedValueUserExist(iUserId);
		}

		/// <summary>
		/// Throws enumRuleValueExist when a user entry with this id already exists. Group entries
		/// are ignored.
		/// </summary>
		private void IsAllowedValueUserExist(int iUserId)
		{  
			foreach (AllowUserOrGroup objAllowValue in GetAllowedUsersOrGroups())
			{
				if(objAllowValue.GetIsUser() == true && objAllowValue.GetUserOrGroupId() == iUserId)
				{
					throw new ITAException(EnumITAException.enumRuleValueExist);
				}
			}                 
		}                                                                

		private void ValidateFieldsForAddAllowedGroup(int iGroupId)
		{
			IsAllowedValueGroupExist(iGroupId);
		}

		/// <summary>
		/// Throws enumRuleValueExist when a group entry with this id already exists. User entries
		/// are ignored.
		/// </summary>
		private void IsAllowedValueGroupExist(int iGroupId)
		{  
			foreach (AllowUserOrGroup objAllowValue in GetAllowedUsersOrGroups())
			{
				if(objAllowValue.GetIsUser() == false && objAllowValue.GetUserOrGroupId() == iGroupId)
				{
					throw new ITAException(EnumITAException.enumRuleValueExist);
				}
			}                 
		}                                                                

		/// <summary>
		/// Integer and Decimal defaults may not be empty. Any other type may be empty, as long as
		/// IsValidValue accepts the value.
		/// </summary>
		private void ValidateFieldsForSetDefaultValue(string strDefaultValue)
		{
			if((GetField().GetFieldDataType() == EnumFieldDataType.enumInteger) ||
                (GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal))
			{
				if (strDefaultValue == "")
				{
					throw new ITAException(EnumITAException.enumRuleCopyAndDefaultNeedValue);
				}
			}

			IsValidValue(strDefaultValue);
		}

		/// <summary>
		/// Same rules as ValidateFieldsForSetDefaultValue, applied to string copy values.
		/// </summary>
		private void ValidateFieldsForSetCopyValue(string strCopyValue)
		{               
			if((GetField().GetFieldDataType() == EnumFieldDataType.enumInteger) ||
				(GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal))
			{
				if (strCopyValue == "")
				{
					throw new ITAException(EnumITAException.enumRuleCopyAndDefaultNeedValue);
				}
			}

			IsValidValue(strCopyValue);
		}

		/// <summary>
		/// Runs the conflict checks for the given rule type. The checks always use this instance's
		/// issue type, field and configuration ids, even when the type comes from a child rule.
		/// Default, Copy and AllowValues reach the default branch and are not checked.
		/// </summary>
		private void CheckRuleToActive(EnumFieldRuleType enumRuleType)
		{
			switch(enumRuleType)
			{
				case EnumFieldRuleType.enumWhen:
				case EnumFieldRuleType.enumWhenNot:
					// For When/WhenNot, CheckWhen walks the tree and checks each active descendant
					// by its own type.
					CheckWhen(this);
					break;
				case EnumFieldRuleType.enumEmpty:
					// First the field's rules in the issue type and inside active conditions are
					// checked, then the same field's rules in workflow transitions.
					CheckEmptyInFieldsInIssutype();
					GetExceptionInTransition(EnumFieldRuleType.enumEmpty);
					break;
				case EnumFieldRuleType.enumRequired:
					CheckRequiredInFieldsInIssutype();
					GetExceptionInTransition(EnumFieldRuleType.enumRequired);
					break;
				case EnumFieldRuleType.enumReadOnly:
					CheckReadOnlyInFieldsInIssutype();
					GetExceptionInTransition(EnumFieldRuleType.enumReadOnly);
					break;
				case EnumFieldRuleType.enumServerDefault:
					CheckServerDefaultInFieldsInIssutype();
					GetExceptionInTransition(EnumFieldRuleType.enumServerDefault);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// A top-level rule recurses into each active child. A child checks each active rule under
		/// it with CheckRuleToActive, so the walk goes at most two levels below the top.
		/// </summary>
		private void CheckWhen(Rule objStrRule)
		{
			Rules objRules = objStrRule.GetRules();

			if(objStrRule.GetParentRuleId() != 0)
			{
				foreach (Rule objSubStrRule in objRules.GetAllActiveRules())
				{
					CheckRuleToActive(objSubStrRule.GetRuleType());
				}			
			}
			else
			{
				foreach (Rule objSubStrRule in objRules.GetAllActiveRules())
				{
					CheckWhen(objSubStrRule);
				}	
			}
		}

		/// <summary>
		/// Runs the conflict test for one rule set and wraps any failure under "fields", turning a
		/// SystemException into an ITAException as well.
		/// </summary>
		private void GetExceptionInFields(EnumFieldRuleType enumRuleType, Rules objRules)
		{
			try
			{
				GetExceptionInRules(enumRuleType, objRules);
			}
			catch(ITAException ex)
			{
				throw new ITAException("fields", ex);
			}
			catch(SystemException ex)
			{
				throw new ITAException("fields", ex);
			}
		}

		/// <summary>
		/// Checks the rules under When/WhenNot conditions. A top-level rule recurses into its
		/// active children. A child tests its own rules and wraps failures as "&lt;display name&gt;
		/// &lt;condition field name&gt; = &lt;constant value&gt;".
		/// </summary>
		private void GetExceptionInWhen(EnumFieldRuleType enumRuleType, Rule objRule)
		{
			Rules objRules = objRule.GetRules();
			string strRuleDisplayName = "";
			string strConditionFieldName = "";
			string strConstantValue = "";
			if(objRule.GetParentRuleId() != 0)
			{
				try
				{  					
					strRuleDisplayName = objRule.GetRuleDisplayName();

					Field objConditionField = new Field(objRule.GetConditionFieldId(), m_objDbProvider);
					strConditionFieldName = objConditionField.GetFieldName();

					strConstantValue = objRule.GetConstantValue();

					GetExceptionInRules(enumRuleType, objRules);
				}
				catch(ITAException ex)
				{
					// The parts are filled in one by one, so a failure while loading the name,
					// field or value leaves the later parts empty in this message.
					throw new ITAException("\"" + strRuleDisplayName + " " + strConditionFieldName + " = " + strConstantValue + "\"", ex);
				}
				catch(SystemException ex)
				{
					throw new ITAException("\"" + strRuleDisplayName + " " + strConditionFieldName + " = " + strConstantValue + "\"", ex);
				}
			}
			else
			{
				foreach (Rule objSubStrRule in objRules.GetAllActiveRules())
				{
					GetExceptionInWhen(enumRuleType, objSubStrRule);
				}
			}
		}

		/// <summary>
		/// For issue-type rules every transition of the issue type is checked. For other rules
		/// m_iFieldConfigurationId is read as a FieldInTransition id and only its transition is
		/// checked.
		/// </summary>
		private void GetExceptionInTransition(EnumFieldRuleType enumRuleType)
		{
			if(m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
			{
				WorkflowTransitions objWorkflowTransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
                
				foreach (WorkflowTransition objWorkflowTransition in objWorkflowTransitions.GetAllTransitionsInIssueType())
				{  
					GetExceptionInTransition(enumRuleType, objWorkflowTransition);                    
				}

			}
			else
			{
				FieldInTransition objFieldInTransition = new FieldInTransition(m_iFieldConfigurationId, m_objDbProvider);

				WorkflowTransition objWorkflowTransition = new WorkflowTransition(objFieldInTransition.GetWorkflowTransitionId(), m_objDbProvider);

				GetExceptionInTransition(enumRuleType, objWorkflowTransition);                    
			}
		}

		/// <summary>
		/// Checks the rules of this field in one transition and wraps failures with the
		/// transition's name.
		/// </summary>
		private void GetExceptionInTransition(EnumFieldRuleType enumRuleType, WorkflowTransition objWorkflowTransition)
		{
			Rules objRules = null;
			string strTransitionDisplayName = objWorkflowTransition.GetTransitionName();
			foreach (FieldInTransition objFieldInTransition in objWorkflowTransition.GetFieldsInTransition().GetAllFieldsInTransition())
			{
				// Only entries for this rule's issue type and field are tested. Entries for other
				// fields in the transition are skipped.
				if(objFieldInTransition.GetIssueTypeId() == m_iIssueTypeId && objFieldInTransition.GetFieldId() == m_iFieldId)
				{
					objRules = objFieldInTransition.GetFieldRules();
 
					try
					{
						GetExceptionInRules(enumRuleType, objRules);
					}
					catch(ITAException ex)
					{
						throw new ITAException("transition \"" + strTransitionDisplayName + "\"", ex);
					}
					catch(SystemException ex)
					{
						throw new ITAException("transition \"" + strTransitionDisplayName + "\"", ex);
					}
				}
			}
		}

		/// <summary>
		/// Sends a rule type to its mutual-exclusion test. Every other type passes unchecked.
		/// </summary>
		private void GetExceptionInRules(EnumFieldRuleType enumRuleType, Rules objRules)
		{
			switch(enumRuleType)
			{
				case EnumFieldRuleType.enumEmpty:
					GetExceptionForEmpty(objRules);
					break;
				case EnumFieldRuleType.enumRequired:
					GetExceptionForRequired(objRules);
					break;
				case EnumFieldRuleType.enumReadOnly:
					GetExceptionForReadOnly(objRules);
					break;
				case EnumFieldRuleType.enumServerDefault:
					GetExceptionForServerDefault(objRules);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Finds the field's rule sets in the issue type and tests them for an Empty activation,
		/// including the rules under active When/WhenNot conditions.
		/// </summary>
		private void CheckEmptyInFieldsInIssutype()
		{
			Rules objRules = null;
			FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);

			foreach (FieldInIssueType objFieldInIssuType in objFieldsInIssueType.GetAllFieldsInIssueType())
			{          
				// && binds tighter than ||, so an entry matches by configuration id for issue-type
				// rules or by field id for transition rules.
				if(objFieldInIssuType.GetFieldConfigurationId() == m_iFieldConfigurationId && m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType ||
					  objFieldInIssuType.GetFieldId() == m_iFieldId && m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition)
				{
					objRules = objFieldInIssuType.GetFieldRules();	
     
					// The field's own rule set is tested first, then each active When/WhenNot rule
					// in it, through GetExceptionInWhen.
					GetExceptionInFields(EnumFieldRuleType.enumEmpty, objRules);

					foreach (Rule objStrRule in objRules.GetAllRules())
					{
						if(objStrRule.GetRuleType() == EnumFieldRuleType.enumWhen || objStrRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
						{
							if(objStrRule.GetIsActive())
							{
								GetExceptionInWhen(EnumFieldRuleType.enumEmpty, objStrRule);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Empty excludes Required, ReadOnly and ServerDefault. The tests run in that order, so
		/// when several are set, Required is the one reported.
		/// </summary>
		private void GetExceptionForEmpty(Rules objRules)
		{
			if(objRules.GetIsRequiredSet())
			{
				throw new ITAException(EnumITAException.enumRuleEmptyAndRequiredMutexInFieldInIssueType);
			}
			if(objRules.GetIsReadOnlySet())
			{
				throw new ITAException(EnumITAException.enumRuleEmptyAndReadOnlyMutexInFieldInIssueType);
			}
			if(objRules.GetIsServerDefaultSet())
			{
				throw new ITAException(EnumITAException.enumRuleEmptyAndServerDefaultMutexInFieldInIssueType);
			}
		
		}

		/// <summary>
		/// Required counterpart of CheckEmptyInFieldsInIssutype. It uses the same matching and walk
		/// but tests for Required conflicts.
		/// </summary>
		private void CheckRequiredInFieldsInIssutype()
		{
			Rules objRules = null;
			FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);

			foreach (FieldInIssueType objFieldInIssuType in objFieldsInIssueType.GetAllFieldsInIssueType())
			{          
				if(objFieldInIssuType.GetFieldConfigurationId() == m_iFieldConfigurationId && m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType ||
					objFieldInIssuType.GetFieldId() == m_iFieldId && m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition)
				{
					objRules = objFieldInIssuType.GetFieldRules();	
     
					GetExceptionInFields(EnumFieldRuleType.enumRequired, objRules);

					foreach (Rule objStrRule in objRules.GetAllRules())
					{
						if(objStrRule.GetRuleType() == EnumFieldRuleType.enumWhen || objStrRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
						{
							if(objStrRule.GetIsActive())
							{
								GetExceptionInWhen(EnumFieldRuleType.enumRequired, objStrRule);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Required conflicts only with Empty. Other rule types set next to it do not block
		/// activation.
		/// </summary>
		private void GetExceptionForRequired(Rules objRules)
		{
			if(objRules.GetIsEmptySet())
			{
				throw new ITAException(EnumITAException.enumRuleRequiredAndEmptyMutexInFieldInIssueType);
			}
		}

		/// <summary>
		/// ReadOnly counterpart of CheckEmptyInFieldsInIssutype. It uses the same matching and walk
		/// but tests for ReadOnly conflicts.
		/// </summary>
		private void CheckReadOnlyInFieldsInIssutype()
		{
			Rules objRules = null;
			FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);

			foreach (FieldInIssueType objFieldInIssuType in objFieldsInIssueType.GetAllFieldsInIssueType())
			{          
				if(objFieldInIssuType.GetFieldConfigurationId() == m_iFieldConfigurationId && m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType ||
					objFieldInIssuType.GetFieldId() == m_iFieldId && m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition)
				{
					objRules = objFieldInIssuType.GetFieldRules();	
     
					GetExceptionInFields(EnumFieldRuleType.enumReadOnly, objRules);

					foreach (Rule objStrRule in objRules.GetAllRules())
					{
						if(objStrRule.GetRuleType() == EnumFieldRuleType.enumWhen || objStrRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
						{
							if(objStrRule.GetIsActive())
							{
								GetExceptionInWhen(EnumFieldRuleType.enumReadOnly, objStrRule);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// ReadOnly excludes Empty, then ServerDefault. When both are set, Empty is reported.
		/// </summary>
		private void GetExceptionForReadOnly(Rules objRules)
		{
			if(objRules.GetIsEmptySet())
			{
				throw new ITAException(EnumITAException.enumRuleReadOnlyAndEmptyMutexInFieldInIssueType);
			}
			if(objRules.GetIsServerDefaultSet())
			{
				throw new ITAException(EnumITAException.enumRuleReadOnlyAndServerDefaultMutexInFieldInIssueType);
			}
		}

		/// <summary>
		/// ServerDefault counterpart of CheckEmptyInFieldsInIssutype. It uses the same matching and
		/// walk but tests for ServerDefault conflicts.
		/// </summary>
		private void CheckServerDefaultInFieldsInIssutype()
		{
			Rules objRules = null;
			FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);

			foreach (FieldInIssueType objFieldInIssuType in objFieldsInIssueType.GetAllFieldsInIssueType())
			{          
				if(objFieldInIssuType.GetFieldConfigurationId() == m_iFieldConfigurationId && m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType ||
					objFieldInIssuType.GetFieldId() == m_iFieldId && m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition)
				{
					objRules = objFieldInIssuType.GetFieldRules();	
     
					GetExceptionInFields(EnumFieldRuleType.enumServerDefault, objRules);

					foreach (Rule objStrRule in objRules.GetAllRules())
					{
						if(objStrRule.GetRuleType() == EnumFieldRuleType.enumWhen || objStrRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
						{
							if(objStrRule.GetIsActive())
							{
								GetExceptionInWhen(EnumFieldRuleType.enumServerDefault, objStrRule);
							}
						}
					}
				}
			}			
		}

		/// <summary>
		/// ServerDefault excludes Empty, then ReadOnly. When both are set, Empty is reported.
		/// </summary>
		private void GetExceptionForServerDefault(Rules objRules)
		{
			if(objRules.GetIsEmptySet())
			{
				throw new ITAException(EnumITAException.enumRuleServerDefaultAndEmptyMutexInFieldInIssueType);
			}
			if(objRules.GetIsReadOnlySet())
			{
				throw new ITAException(EnumITAException.enumRuleServerDefaultAndReadOnlyMutexInFieldInIssueType);
			}
		}
	}
}
