/*
 * Manages the rule set of one field configuration, either its top-level rules or the sub-rules
 * under a When or WhenNot rule, and stores it through RuleAccess on a shared DbProvider.
 * GetAllRules rebuilds Rule objects from the rows for the configuration and parent id, and the
 * IsSet queries, deletes, copies and duplicate checks all start from it. The Add methods check
 * that the field accepts rules, validate, insert one active row and commit, rolling back and
 * logging on failure. Validation also refuses conflicting Empty, Required, ReadOnly and
 * ServerDefault rules across the issue type's fields and transitions. Copying and the user, group
 * and field clean-ups recurse into When and WhenNot sub-rule sets.
 */
using System;
using System.Text;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// A class that represents rules.
    /// </summary>
    public class Rules
    {
        #region Instance variables

        /// <summary>
        /// Zero for the top-level rule set of a configuration; otherwise the id of the When or
        /// WhenNot rule that owns this set. GetAllRules passes it to RuleAccess.GetList, every
        /// insert stores it as the new rule's parent, and CopyFromWhen and CopyFromWhenNot use the
        /// condition-less Add overloads only when it is zero.
        /// </summary>
        int m_iParentId;                                    // The parent FieldConfiguration Id
        /// <summary>
        /// Together with m_iParentId it is all that GetAllRules passes to GetList, and every insert
        /// writes the new rule under it. In the workflow-transition path it also builds the
        /// FieldInTransition that locates the single transition to search for conflicting rules.
        /// </summary>
        int m_iFieldConfigurationId;                        // The FieldConfiguration Id
        /// <summary>
        /// GetField loads this id for the can-add-rules and data-type checks, IsValidField refuses
        /// it as a When condition, and the transition and issue-type conflict checks match entries
        /// against it. GetAllRules hands it to every Rule it builds.
        /// </summary>
        int m_iFieldId;                                     // The Field Id. It is the FromFieldId
        /// <summary>
        /// Passed to every Rule built in GetAllRules and to every insert; the conflict checks use
        /// it to load the issue type's field entries and, for issue-type configurations, all of the
        /// issue type's workflow transitions.
        /// </summary>
        int m_iIssueTypeId;
        /// <summary>
        /// Read through GetIsCanAddWhen by CheckRuleToAdd: when false, any attempt to add a When or
        /// WhenNot rule to this set throws enumRuleCannotAddWhenOrWhennot. The two constructors are
        /// its only writers, so the setting is fixed for the life of the instance.
        /// </summary>
        bool m_isCanAddWhen;
        /// <summary>
        /// Selects how conflicts are searched: in GetExceptionInTransition enumIssueType scans
        /// every transition of the issue type and any other value checks the one transition found
        /// through this configuration, while the issue-type checks match entries by configuration
        /// id for enumIssueType and by field id for enumWorkflowTransition. It is also stored with
        /// each inserted rule.
        /// </summary>
        EnumFieldsConfigurationFromType m_enumFromType;
        /// <summary>
        /// Shared by every Field, Rule, User, Group and RuleAccess object created here, so their
        /// reads and writes all go through the transactions that the Add, Delete and Copy methods
        /// begin on it. The constructors assert it is not null.
        /// </summary>
        DbProvider m_objDbProvider;                          // The DataBase object

        #endregion


        #region Public Methods是

        /// <summary>
        /// Gets the parent Id.
        /// </summary>
        /// <returns>The parent Id.</returns>
        public int GetParentId()
        {
            return m_iParentId;
        }

        /// <summary>
        /// Gets the fieldConfiguration Id.
        /// </summary>
        /// <returns>The fieldConfiguration Id.</returns>
        public int GetFieldConfigurationId()
        {
            return m_iFieldConfigurationId;
        }

        /// <summary>
        /// Gets the field Id.
        /// </summary>
        /// <returns>The field Id.</returns>
        public int GetFieldId()
        {
            return m_iFieldId;
        }

        /// <summary>
        /// Gets the issueType Id.
        /// </summary>
        /// <returns>The issueType Id.</returns>
        public int GetIssueTypeId()
        {
            return m_iIssueTypeId;
        }

        /// <summary>
        /// Gets the m_isCanAddWhen.
        /// </summary>
        /// <returns>bool</returns>
        public bool GetIsCanAddWhen()
        {
            return m_isCanAddWhen;
        }

        /// <summary>
        /// Gets the field
        /// </summary>
        /// <returns>The field.</returns>
        public Field GetField()
        {
            try
            {
                // A new Field is built from the stored id on every call, so methods that test the
                // data type several times construct several Field objects; ITA and system
                // exceptions are rethrown to the caller.
                Field objField = new Field(GetFieldId(), m_objDbProvider);
                return objField;
            }
            catch (ITAException ex)
            {
                throw ex;
            }
            catch (SystemException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the DbProvider.
        /// </summary>
        /// <returns>The DbProvider.</returns>
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rules">Rules</see> for add rules in FieldConfiguration.
        /// </summary>
        /// <param name="iFieldConfigurationId">The FieldConfiguration Id.</param>
        /// <param name="iIssueTypeId">The IssueType Id.</param>
        /// <param name="iFieldId">The Field Id.</param>
        /// <param name="isCanAddWhen">Can Add When.</param>
        /// <param name="enumFromType">The EnumFieldsConfigurationFromType.</param>
        /// <param name="objDbProvider">The DbProvider.</param>
        public Rules(int iFieldConfigurationId, int iIssueTypeId, int iFieldId, bool isCanAddWhen, EnumFieldsConfigurationFromType enumFromType, DbProvider objDbProvider)
        {
            // Both constructors assert a non-null provider before any field is set, since every
            // data-access path in the class goes through it.
            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
            m_objDbProvider = objDbProvider;

            m_iFieldConfigurationId = iFieldConfigurationId;
            m_iIssueTypeId = iIssueTypeId;

            m_iFieldId = iFieldId;

            // Zero marks a top-level set: GetAllRules asks for the configuration's rows with
            // parent 0, and When or WhenNot rules copied into this set are added without a
            // condition.
            m_iParentId = 0;

            m_isCanAddWhen = isCanAddWhen;

            m_enumFromType = enumFromType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rules">Rules</see> for add rules for When or WhenNot in Rule Object.
        /// </summary>
        /// <param name="iFieldConfigurationId">The FieldConfiguration Id.</param>
        /// <param name="iIssueTypeId">The IssueType Id.</param>
        /// <param name="iFieldId">The Field Id.</param>
        /// <param name="iParentRuleIdForWhen">The parent Rule Id.</param>
        /// <param name="isCanAddWhen">Can Add When.</param>
        /// <param name="enumFromType">The EnumFieldsConfigurationFromType.</param>
        /// <param name="objDbProvider">The DbProvider.</param>
        public Rules(int iFieldConfigurationId, int iIssueTypeId, int iFieldId, int iParentRuleIdForWhen, bool isCanAddWhen, EnumFieldsConfigurationFromType enumFromType, DbProvider objDbProvider)
        {
            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
            m_objDbProvider = objDbProvider;

            m_iFieldConfigurationId = iFieldConfigurationId;
            m_iIssueTypeId = iIssueTypeId;
            m_iFieldId = iFieldId;
            // A non-zero parent makes this the sub-rule set of that When or WhenNot rule; rules
            // added here are stored with it as their parent, and GetAllRules passes it to GetList.
            m_iParentId = iParentRuleIdForWhen;
            
            m_isCanAddWhen = isCanAddWhen;

            m_enumFromType = enumFromType;
        }

        #region GetAllRules

        /// <summary>
        /// Gets all rules.
        /// </summary>
        /// <returns></returns>
        public RuleArray GetAllRules()
        {
            // Starts empty, so a configuration with no rows yields an empty array rather than
            // null; on failure the array is dropped and the exception rethrown, so a caller gets
            // either the complete list or an exception.
            RuleArray arrRule = new RuleArray();
            try
            {
                RuleAccess DA = new RuleAccess(m_objDbProvider);
                // Only the configuration id and parent id are passed, so the rows depend on those
                // two values alone; nested sets are reached through a Rule's own GetRules, as the
                // recursive methods below do.
                DataResultTable drtRule = DA.GetList(m_iFieldConfigurationId, m_iParentId);
                AssertHelper.AssertNotNull(drtRule, "DataResultTable drtRule cannot be null.");

                Rule objRule;
                foreach (DataResultRow dr in drtRule.GetRows())
                {
                    // The issue type and field id come from this instance rather than the row,
                    // while rule type, value type, from-field, constants, parent, condition field,
                    // flags and from-type are read from the row; the rule-type and from-type
                    // integers are cast straight to their enums.
                    objRule = new Rule(dr.GetInt32(RuleAccess.RuleId),
                                        m_iIssueTypeId,
                                        m_iFieldId,
                                        dr.GetInt32(RuleAccess.FieldConfigurationId),
                                        (EnumFieldRuleType)dr.GetInt32(RuleAccess.RuleType),
                                        dr.GetInt32(RuleAccess.ValueType),
                                        dr.GetInt32(RuleAccess.FromFieldId),
                                        dr.GetInt32(RuleAccess.ConstantUserorGroupId),
                                        dr.GetString(RuleAccess.ConstantValue),
                                        dr.GetInt32(RuleAccess.ParentRuleId),
                                        dr.GetInt32(RuleAccess.ConditionFieldId),
                                        dr.GetBoolean(RuleAccess.IsExpand),
                                        dr.GetBoolean(RuleAccess.IsShowGroup),
                                        dr.GetBoolean(RuleAccess.IsActive),
                                        (EnumFieldsConfigurationFromType)dr.GetInt32(RuleAccess.FromType),
                                        m_objDbProvider);

                    arrRule.Add(objRule);
                }
            }
            catch (ITAException ex)
            {
                // Both catch paths discard the partly filled array, log the message under the
                // current method's name and rethrow the same exception object.
                arrRule = null;
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                arrRule = null;
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }

            return arrRule;
        }

        #endregion

        #region GetAllActiveRules是

        /// <summary>
        /// Gets all active rules.是
        /// </summary>
        /// <returns>Rule array.</returns>
        public RuleArray GetAllActiveRules()
        {
            RuleArray arrRule = new RuleArray();
            try
            {
                // Filters GetAllRules by each rule's active flag, keeping the row order; a set
                // holding only inactive rules gives an empty array.
                foreach (Rule objRule in GetAllRules())
                {
                    if (objRule.GetIsActive())
                    {
                        arrRule.Add(objRule);
                    }
                }

            }
            catch (ITAException ex)
            {
                arrRule = null;
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                arrRule = null;
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }

            return arrRule;
        }

        #endregion

        #region DeleteAllRules是

        /// <summary>
        /// Deletes all rules.
        /// </summary>
        public void DeleteAllRules()
        {
            try
            {
                // Serializable transaction so the deletions of every rule at this level commit
                // together; any ITA or system exception rolls all of them back before it is logged
                // and rethrown.
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                foreach (Rule objRule in GetAllRules())
                {
                    // Each delete runs inside the open transaction, so a failure on a later rule
                    // undoes the earlier deletions as well.
                    objRule.Delete();
                }
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        #endregion

        #region DeleteRuleByFieldId是

        /// <summary>
        /// Delete the rule by the field id. 
        /// If the rule is copyFromField or when or whenNot, it will be deleted or modify.
        /// </summary>
        /// <param name="iFieldId">Field Id</param>
        public void DeleteRuleByFieldId(int iFieldId)
        {
            // Opens no transaction of its own and catches nothing, so each change is made as the
            // loop reaches it and a failure midway leaves earlier changes to the caller's
            // transaction, if any. Copy rules sourced from the field lose only the reference,
            // while When and WhenNot rules conditioned on it are deleted.
            foreach (Rule objRule in GetAllRules())
            {
                if (objRule.GetRuleType() == EnumFieldRuleType.enumCopy)
                {
                    if (objRule.GetCopyType() == EnumCopyType.enumFromField && objRule.GetCopyFieldId() == iFieldId)
                    {
                        // Resetting to 0 keeps the Copy rule but clears its source field; other
                        // copy types, and copy rules pointing at a different field, are left
                        // unchanged.
                        objRule.SetCopyFromFieldId(0);
                    }
                }
                else if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen || objRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                {
                    if (objRule.GetConditionFieldId() == iFieldId)
                    {
                        // A When or WhenNot rule whose condition is the removed field is deleted,
                        // and its sub-rules are not searched by this method.
                        objRule.Delete();
                    }
                    else
                    {
                        // Otherwise the search recurses into the rule's sub-rule set, so
                        // references at any depth are handled. Example: a top-level When on field
                        // 5 whose sub-set holds a Copy from field 9; DeleteRuleByFieldId(9) keeps
                        // the When and zeroes the nested Copy's source.
                        objRule.GetRules().DeleteRuleByFieldId(iFieldId);
                    }
                }
            }
        }
        #endregion

        #region CopyFromRules是

        /// <summary>
        /// Copy the rules from the source rules.
        /// </summary>
        /// <param name="objSourceRules">The source rules .</param>
        public void CopyFromRules(Rules objSourceRules)
        {
            try
            {
                // One serializable transaction wraps the whole copy; the Add methods called below
                // begin and commit on the same provider inside it, and any exception is rolled
                // back here.
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                foreach (Rule objRule in objSourceRules.GetAllRules())
                {
                    // Rules are re-created through the public Add methods, so each copied rule
                    // passes the same can-add, duplicate and conflict checks as one added by hand
                    // and gets a new id under this set's configuration and parent.
                    switch (objRule.GetRuleType())
                    {
                        case EnumFieldRuleType.enumAllowValues:
                            CopyFromAllowedValue(objRule);
                            break;
                        case EnumFieldRuleType.enumCopy:
                            CopyFromCopy(objRule);
                            break;
                        case EnumFieldRuleType.enumDefault:
                            CopyFromDefault(objRule);
                            break;
                        case EnumFieldRuleType.enumEmpty:
                            // Empty, ReadOnly, Required and ServerDefault rules are copied only
                            // when active; an inactive source rule of these types produces nothing
                            // in the target, unlike the other types, which are copied and then
                            // deactivated.
                            if (objRule.GetIsActive())
                            {
                                AddEmptyRule();
                            }
                            break;
                        case EnumFieldRuleType.enumReadOnly:
                            if (objRule.GetIsActive())
                            {
                                AddReadOnlyRule();
                            }
                            break;
                        case EnumFieldRuleType.enumRequired:
                            if (objRule.GetIsActive())
                            {
                                AddRequiredRule();
                            }
                            break;
                        case EnumFieldRuleType.enumServerDefault:
                            if (objRule.GetIsActive())
                            {
                                // Only the source's server-default type is carried over;
                                // AddServerDefaultRule derives the stored value type from the
                                // target field's data type.
                                AddServerDefaultRule(objRule.GetServerDefaultType());
                            }
                            break;
                        case EnumFieldRuleType.enumWhen:
                            // When and WhenNot copies recurse: the helper creates the rule and
                            // then runs CopyFromRules on its sub-rule set with the source rule's
                            // sub-rules.
                            CopyFromWhen(objRule);
                            break;
                        case EnumFieldRuleType.enumWhenNot:
                            CopyFromWhenNot(objRule);
                            break;
                        // Any other rule type is skipped without error.
                        default:
                            break;
                    }
                }
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                // ITA failures are wrapped with the text " rules" around the inner exception;
                // system exceptions are rethrown unchanged after rollback and logging.
                throw new ITAException(" rules", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            } 
        }

        /// <summary>
        /// Copy the rule from the source rule.
        /// </summary>
        /// <param name="objSourceRule">The source rule.</param>
        private void CopyFromAllowedValue(Rule objSourceRule)
        {
            int iRuleId = 0;
            Rule objRule = null;

            // The variant follows the source rule's field: a User field gets the user-or-group
            // rule with the source's expand and show-group flags, any other field the plain
            // allowed-values rule.
            if (objSourceRule.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
            {
                iRuleId = AddAllowedUserOrGroupRule(objSourceRule.GetIsExpand(), objSourceRule.GetIsShowGroup());
            }
            else
            {
                iRuleId = AddAllowedValuesRule();
            }

            // Inserts always store the rule as active, so an inactive source is matched by
            // switching the flag off afterwards on a Rule loaded by the new id.
            if (!objSourceRule.GetIsActive())
            {
                Rule objRuleTemp = new Rule(iRuleId, m_objDbProvider);
                objRuleTemp.SetAllowedValuesIsActive(false);
            }
            
            // A fresh Rule is loaded after the flag change and then copies the source's allowed
            // values into the new rule.
            objRule = new Rule(iRuleId, m_objDbProvider);
            objRule.CopyFromAllowedValue(objSourceRule);
        }

        /// <summary>
        /// Copy the rule from the source rule.
        /// </summary>
        /// <param name="objSourceRule">Source Rule.</param>
        private void CopyFromCopy(Rule objSourceRule)
        {
            int iRuleId = 0;

            // Each copy type maps to its Add method with the matching source value; that method
            // validates and inserts, and its returned id is used below. A type not listed leaves
            // the id at 0.
            switch (objSourceRule.GetCopyType())
            {
                case EnumCopyType.enumStringValue:
                    iRuleId = AddCopyRuleFromValue(objSourceRule.GetCopyValue());
                    break;
                case EnumCopyType.enumUserId:
                    iRuleId = AddCopyRuleFromUser(objSourceRule.GetCopyUserId());
                    break;
                case EnumCopyType.enumGroupId:
                    iRuleId = AddCopyRuleFromGroup(objSourceRule.GetCopyGroupId());
                    break;
                case EnumCopyType.enumClock:
                    iRuleId = AddCopyRuleFromClock();
                    break;
                case EnumCopyType.enumCurrentUser:
                    iRuleId = AddCopyRuleFromCurrentUser();
                    break;
                case EnumCopyType.enumFromField:
                    iRuleId = AddCopyRuleFromField(objSourceRule.GetCopyFieldId());
                    break;
                default:
                    break;
            }

            // Inserts always create active rules, so an inactive source rule is reproduced by
            // clearing the active flag on the new rule afterwards.
            if (!objSourceRule.GetIsActive())
            {
                Rule objRuleTemp = new Rule(iRuleId, m_objDbProvider);
                objRuleTemp.SetCopyIsActive(false);
            }
        }

        /// <summary>
        /// Copy the rule from the source rule.
        /// </summary>
        /// <param name="objSourceRule">Source Rule.</param>
        private void CopyFromDefault(Rule objSourceRule)
        {
            int iRuleId = 0;

            // Same mapping as CopyFromCopy for default rules, without a from-field case.
            switch (objSourceRule.GetDefaultType())
            {
                case EnumDefaultType.enumStringValue:
                    iRuleId = AddDefaultRuleFromValue(objSourceRule.GetDefaultValue());
                    break;
                case EnumDefaultType.enumUserId:
                    iRuleId = AddDefaultRuleFromUser(objSourceRule.GetDefaultUserId());
                    break;
                case EnumDefaultType.enumGroupId:
                    iRuleId = AddDefaultRuleFromGroup(objSourceRule.GetDefaultGroupId());
                    break;
                case EnumDefaultType.enumClock:
                    iRuleId = AddDefaultRuleFromClock();
                    break;
                case EnumDefaultType.enumCurrentUser:
                    iRuleId = AddDefaultRuleFromCurrentUser();
                    break;
                default:
                    break;
            }

            // Deactivation follows the insert for the same reason as in CopyFromCopy: every Add
            // method stores the rule as active.
            if (!objSourceRule.GetIsActive())
            {
                Rule objRuleTemp = new Rule(iRuleId, m_objDbProvider);
                objRuleTemp.SetDefaultIsActive(false);
            }
        }

        /// <summary>
        /// Copy the rule from the source rule.
        /// </summary>
        /// <param name="objSourceRule">Source Rule.</param>
        private void CopyFromWhen(Rule objSourceRule)
        {
            int iRuleId = 0;
            Rule objRule = null;

            // In a top-level set the When rule is added without a condition; inside a sub-rule set
            // the source's condition field and value are passed and validated again for this set.
            if (m_iParentId == 0)
            {
                iRuleId = AddWhenRule();
            }
            else
            {
                iRuleId = AddWhenRule(objSourceRule.GetConditionFieldId(), objSourceRule.GetConstantValue());
            }

            // The new rule is loaded by id so its own sub-rule set can be the target of the
            // recursive copy that follows.
            objRule = new Rule(iRuleId, m_objDbProvider);
            //Copy the sub rule set.
            objRule.GetRules().CopyFromRules(objSourceRule.GetRules());
            // The active flag is cleared only after the sub-rules have been copied.
            if (!objSourceRule.GetIsActive())
            {
                objRule.SetWhenIsActive(false);
            }
        }

        /// <summary>
        /// Copy the rule from the source rule.
        /// </summary>
        /// <param name="objSourceRule">Source Rule.</param>
        private void CopyFromWhenNot(Rule objSourceRule)
        {
            int iRuleId = 0;
            Rule objRule = null;

            // Mirrors CopyFromWhen: condition-less at the top level, with the source's condition
            // field and value when nested, then the sub-rules are copied recursively before any
            // deactivation.
            if (m_iParentId == 0)
            {
                iRuleId = AddWhenNotRule();
            }
            else
            {
                iRuleId = AddWhenNotRule(objSourceRule.GetConditionFieldId(), objSourceRule.GetConstantValue());
            }

            objRule = new Rule(iRuleId, m_objDbProvider);
            //Copy the sub rule set.
            objRule.GetRules().CopyFromRules(objSourceRule.GetRules());
            if (!objSourceRule.GetIsActive())
            {
                objRule.SetWhenNotIsActive(false);
            }
        }

        #endregion

        #region Add Rule

        #region Required是

        /// <summary>
        /// Gets the IsSet of required in the parent rule.是
        /// </summary>
        /// <returns></returns>
        public bool GetIsRequiredSet()
        {
            // Like the other IsSet queries, it counts only active rules of this level; inactive or
            // nested Required rules make it false.
            return GetRuleIsExist(EnumFieldRuleType.enumRequired);
        }

        /// <summary>
        /// Adds the required rule.是
        /// </summary>
        /// <returns>The required rule ID.</returns>        
        public int AddRequiredRule()
        {
            try
            {
                // Shared pattern of the simple Add methods: serializable transaction,
                // can-add-rules check on the field, ValidateFields, insert, commit, so the
                // validation reads and the insert run in one transaction.
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                // Tested before any rule-specific validation, so a field that refuses rules fails
                // with enumFieldsFieldCannotAddRule whatever rule is asked for.
                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                // Throws if a Required rule would conflict with an active Empty rule in the issue
                // type's fields or transitions, or if any Required rule, active or not, already
                // exists at this level.
                ValidateFields(EnumFieldRuleType.enumRequired);
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // A Required rule carries no value: value type, from-field, constants and
                // condition field are 0 or empty, both group flags false and the active flag true,
                // with this set's parent, issue type, field and from-type.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumRequired,
                                                        0,
                                                        0,
                                                        "",
                                                        0,
                                                        m_iParentId,
                                                        0,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                // ITA failures are wrapped with a label naming the rule type, so the caller's
                // message shows which add failed; system exceptions are rethrown after rollback
                // and logging.
                throw new ITAException(" rule \"Requried\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        #endregion

        #region Empty是

        /// <summary>
        /// Gets the IsSet of empty in the parent rule.是
        /// </summary>
        /// <returns></returns>
        public bool GetIsEmptySet()
        {
            return GetRuleIsExist(EnumFieldRuleType.enumEmpty);
        }

        /// <summary>
        /// Adds the empty rule.是
        /// </summary>
        /// <returns>The empty rule ID.</returns>        
        public int AddEmptyRule()
        {
            try
            {
                // Same transaction and can-add pattern as AddRequiredRule.
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                // Rejects Empty when active Required, ReadOnly or ServerDefault rules exist for
                // the field across the issue type and its transitions, and rejects a second Empty
                // rule at this level.
                ValidateFields(EnumFieldRuleType.enumEmpty);
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // Same zero-valued payload as Required; only the rule type differs.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumEmpty,
                                                        0,
                                                        0,
                                                        "",
                                                        0,
                                                        m_iParentId,
                                                        0,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException(" rule \"Empty\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        #endregion

        #region ReadOnly是

        /// <summary>
        /// Gets the IsSet of readOnly in the parent rule.是
        /// </summary>
        /// <returns></returns>
        public bool GetIsReadOnlySet()
        {
            return GetRuleIsExist(EnumFieldRuleType.enumReadOnly);
        }

        /// <summary>
        /// Adds the ReadOnly rule.是
        /// </summary>
        /// <returns>The ReadOnly rule ID.</returns>
        public int AddReadOnlyRule()
        {
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                // ReadOnly conflicts with Empty and ServerDefault; the duplicate check then
                // refuses any existing ReadOnly rule at this level.
                ValidateFields(EnumFieldRuleType.enumReadOnly);
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumReadOnly,
                                                        0,
                                                        0,
                                                        "",
                                                        0,
                                                        m_iParentId,
                                                        0,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException(" rule \"ReadOnly\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        #endregion

        #region ServerDefault是

        /// <summary>
        /// Gets the IsSet of ServerDefault in the parent rule.是
        /// </summary>
        /// <returns></returns>
        public bool GetIsServerDefaultSet()
        {
            return GetRuleIsExist(EnumFieldRuleType.enumServerDefault);
        }

        /// <summary>
        /// Adds the ServerDefault rule.是
        /// </summary>
        /// <returns>The ServerDefault rule ID.</returns>        
        public int AddServerDefaultRule(EnumServerDefaultType enumServerDefaultType)
        {
            // Stored as the new rule's value type and derived from the field's data type below.
            int iValueType = 0;
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                // ServerDefault is limited to Date, DateTime, String and User fields; any other
                // data type throws enumRuleCannotAddServerDefault before the conflict and
                // duplicate checks.
                EnumFieldDataType enumFieldDataType = GetField().GetFieldDataType();
                if (enumFieldDataType != EnumFieldDataType.enumDate 
                    && enumFieldDataType != EnumFieldDataType.enumDateTime 
                    && enumFieldDataType != EnumFieldDataType.enumString
                    && enumFieldDataType != EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumRuleCannotAddServerDefault);
                }
                
                ValidateFields(EnumFieldRuleType.enumServerDefault);
                
                //设置以后的Rule的ValueType是防止更改字段的类型
                if (enumFieldDataType == EnumFieldDataType.enumDate || enumFieldDataType == EnumFieldDataType.enumDateTime)
                {
                    // Example: a Date or DateTime field stores enumClock as the value type, while
                    // a String or User field stores enumCurrentUser.
                    iValueType = (int)EnumServerDefaultType.enumClock;
                }
                else
                {
                    iValueType = (int)EnumServerDefaultType.enumCurrentUser;
                }
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // Unlike the zero-valued rules, the derived value type goes into the insert's
                // value-type argument.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumServerDefault,
                                                        iValueType,
                                                        0,
                                                        "",
                                                        0,
                                                        m_iParentId,
                                                        0,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException(" rule \"Server Default\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        #endregion

        #region AllowedValues是

        /// <summary>
        /// Gets the IsSet of allowedValues in the parent rule.是
        /// </summary>
        /// <returns></returns>
        public bool GetIsAllowedValuesSet()
        {
            return GetRuleIsExist(EnumFieldRuleType.enumAllowValues);
        }

        /// <summary>
        /// Adds the AllowedValues rule.是
        /// </summary>
        /// <returns>The AllowedValues rule ID.</returns>        
        public int AddAllowedValuesRule()
        {
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }
                
                EnumFieldDataType enumFieldDataType = GetField().GetFieldDataType();
                // This check admits Integer, Decimal, String and User fields; the next one turns
                // User away, so this method serves Integer, Decimal and String fields only.
                if (enumFieldDataType != EnumFieldDataType.enumInteger
                    && enumFieldDataType != EnumFieldDataType.enumDecimal
                    && enumFieldDataType != EnumFieldDataType.enumString
                    && enumFieldDataType != EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumRuleCannotAddAllowedValue);
                }

                if (GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumFieldDataTypeIsUser); 
                }

                ValidateFields(EnumFieldRuleType.enumAllowValues);
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // The value type marks the rule as a plain allowed-values list; no values are
                // inserted with it.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumAllowValues,
                                                        (int)EnumAllowedValueFrom.enumAllowedValue,
                                                        0,
                                                        "",
                                                        0,
                                                        m_iParentId,
                                                        0,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException(" rule \"AllowedValues\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Adds the AllowedValues rule about the user.
        /// </summary>
        /// <param name="isExpandGroup">Is expand group.</param>
        /// <param name="isShowGroup">is show group.</param>
        /// <returns></returns>
        public int AddAllowedUserOrGroupRule(bool isExpandGroup, bool isShowGroup)
        {
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                EnumFieldDataType enumFieldDataType = GetField().GetFieldDataType();
                // Same admission check as AddAllowedValuesRule; the test after it accepts User
                // fields only, so the two methods split the field types between them.
                if (enumFieldDataType != EnumFieldDataType.enumInteger
                    && enumFieldDataType != EnumFieldDataType.enumDecimal
                    && enumFieldDataType != EnumFieldDataType.enumString
                    && enumFieldDataType != EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumRuleCannotAddAllowedValue);
                }

                //只有非UDT不能添加Allowed Value Rule
                if (GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
                }

                ValidateFields(EnumFieldRuleType.enumAllowValues);
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // The user-list variant is stored with its own value type and with the caller's
                // expand and show-group flags in the two flag slots.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumAllowValues,
                                                        (int)EnumAllowedValueFrom.enumAllowedValueUser,
                                                        0,
                                                        "",
                                                        0,
                                                        m_iParentId,
                                                        0,
                                                        isExpandGroup,
                                                        isShowGroup,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;

            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException(" rule \"AllowedValues\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        #endregion

        #region Default

        #region 如果是UDT
        /// <summary>
        /// Gets the IsSet of default in the parent rule.
        /// </summary>
        /// <returns></returns>
        public bool GetIsDefaultSet()
        {
            return GetRuleIsExist(EnumFieldRuleType.enumDefault);
        }

        /// <summary>
        /// Adds the Default rule for the user which is the user Id.
        /// </summary>
        /// <param name="iUserId">The user id</param>
        /// <returns>The Default rule ID.</returns>
        public int AddDefaultRuleFromUser(int iUserId)
        {
            try
            {
                // Checked before the transaction begins, so a non-User field fails before one is
                // opened.
                if (GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
                }

                // RepeatableRead transaction around the user lookup and the AddDefaultValue call,
                // which begins its own serializable transaction on the same provider.
                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                // Zero skips the lookup and is stored as the rule's user id; a non-zero id is
                // loaded as a User first, and any exception from that load rolls the add back.
                if (iUserId != 0)
                {
                    //Assert whether this userid is valid.
                    new User(iUserId, m_objDbProvider);
                }

                // The user id travels in the constant user-or-group slot with an empty string
                // value; AddDefaultValue wraps its own ITA failures, and this method rethrows them
                // after its own rollback.
                int iRuleId = AddDefaultValue(EnumDefaultType.enumUserId, "", iUserId);

                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Adds the Default rule for the group which is the group Id.
        /// </summary>
        /// <param name="iGroupId">The group Id.</param>
        /// <returns>The Default rule ID.</returns>
        public int AddDefaultRuleFromGroup(int iGroupId)
        {
            try
            {
                if (GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
                }

                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                // As for users: 0 is stored without a lookup, and a non-zero id is loaded as a
                // Group first.
                if (iGroupId != 0)
                {
                    //Assert whether this groupid is valid.
                    new Group(iGroupId, m_objDbProvider);
                }

                // Group ids share the user-or-group slot with user ids; the default type tells
                // them apart.
                int iRuleId = AddDefaultValue(EnumDefaultType.enumGroupId, "", iGroupId);

                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }
        #endregion

        #region 其它Field
        /// <summary>
        /// Adds the Default rule for the field type which is a string value.
        /// </summary>
        /// <param name="strConstantValue">The string value.</param>
        /// <returns>The Default rule ID.</returns>
        public int AddDefaultRuleFromValue(string strConstantValue)
        {
            try
            {
                //Do Trim and remove the '+'
                strConstantValue = strConstantValue.Trim();

                // User fields are refused with enumFieldDataTypeIsUser; the user and group
                // variants above require them instead.
                if (GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumFieldDataTypeIsUser); 
                }

                // For numeric fields one leading plus sign is removed after trimming. Example: "
                // +42 " becomes "+42" and then "42", which is what is validated and stored.
                if (GetField().GetFieldDataType() == EnumFieldDataType.enumInteger || GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal )
                {
                    if (strConstantValue.Length > 0 && strConstantValue.Substring(0, 1) == "+")
                    {
                        strConstantValue = strConstantValue.Substring(1, strConstantValue.Length - 1);
                    }
                }

                //Validate the fields.
                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                // The value is checked against the field's data type: an Integer parse, a Decimal
                // parse plus digit and magnitude limits, or a length check for other types.
                ValidateFieldsForAddDefaultValue(strConstantValue);
                
                // Stored as a string-value default with the cleaned text and a user-or-group id of
                // 0.
                int iRuleId = AddDefaultValue(EnumDefaultType.enumStringValue, strConstantValue, 0);

                m_objDbProvider.CommitTransaction();

                return iRuleId;

            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Adds the Default rule for the clock which is a clock.
        /// </summary>
        /// <returns>The Default rule ID.</returns>
        public int AddDefaultRuleFromClock()
        {
            try
            {
                // Clock defaults require a Date or DateTime field; anything else throws
                // enumFieldDateTypeNotIsDateOrDateTime.
                if ((GetField().GetFieldDataType() != EnumFieldDataType.enumDate && GetField().GetFieldDataType() != EnumFieldDataType.enumDateTime)
                     || GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumFieldDateTypeNotIsDateOrDateTime);
                }

                // No transaction is opened here; AddDefaultValue begins and commits its own.
                int iRuleId = AddDefaultValue(EnumDefaultType.enumClock, "", 0);

                return iRuleId;

            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Adds the Default rule for the currentUser which is the CurrentUser.
        /// </summary>
        /// <returns>The Default rule ID.</returns>
        public int AddDefaultRuleFromCurrentUser()
        {
            try
            {
                // No data-type check happens here, so any field that passes AddDefaultValue's
                // can-add, conflict and duplicate checks accepts a current-user default.
                int iRuleId = AddDefaultValue(EnumDefaultType.enumCurrentUser, "", 0);

                return iRuleId;

            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }
        #endregion

        #region AddDefaultValue

        /// <summary>
        /// Adds the Default rule for the user which is the user Id。
        /// </summary>
        /// <param name="enumDefaultType">The Default Type.</param>
        /// <param name="strConstantValue">The Constatn Value.</param>
        /// <param name="iConstantUserorGroupId">The user or group id</param>
        /// <returns>The Default rule ID.</returns>
        private int AddDefaultValue(EnumDefaultType enumDefaultType, string strConstantValue, int iConstantUserorGroupId)
        {
            try
            {
                // Common insert for every default variant; it runs its own serializable
                // transaction, opened inside the caller's when the caller has begun one.
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                // Each default variant reaches the can-add check here, after its own type and
                // value checks.
                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                // One Default rule per level: once any Default rule exists here, another of any
                // default type is refused as a duplicate.
                ValidateFields(EnumFieldRuleType.enumDefault);
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // The default type becomes the value type, the text goes to the constant value and
                // the id to the user-or-group slot; the rule is stored active with no condition
                // field.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumDefault,
                                                        (int)enumDefaultType,
                                                        0,/*On Default, Copy,AllowValues, this int cannot be set, it must be 0, because TeamFoundation,when add the value in FindRule, its inside call the ustored procedure of the SP_ITA_Rule_NewRule, there is a condition. this parameters value cannot add to the key by this function.*/
                                                        strConstantValue,
                                                        iConstantUserorGroupId,
                                                        m_iParentId,
                                                        0,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();
                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                // Wrapped with the Default label; the public default methods catch the wrapped
                // exception and rethrow it without wrapping again.
                throw new ITAException(" rule \"Default\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }
        #endregion

        #endregion

        #region Copy

        #region UDT

        /// <summary>
        /// Gets the IsSet of copy in the parent rule.
        /// </summary>
        /// <returns></returns>
        public bool GetIsCopySet()
        {
            return GetRuleIsExist(EnumFieldRuleType.enumCopy);
        }

        /// <summary>
        /// Adds the copy rule from another field.
        /// </summary>
        /// <param name="iFromFieldId">The field Id to copy from.</param>
        /// <returns>The copy rule ID.</returns>
        public int AddCopyRuleFromField(int iFromFieldId)
        {
            try
            {
                // Copy-from-field has no data-type restriction on either field; apart from
                // AddCopyValue's checks, only the source id's existence is tested.
                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                // Zero is stored as an empty source, the same value DeleteRuleByFieldId writes
                // when a source field is removed; a non-zero id is loaded as a Field first.
                if (iFromFieldId != 0)
                {
                    //Assert whether this fieldid is valid.
                    new Field(iFromFieldId, m_objDbProvider);
                }

                // The source field id goes in the from-field slot, which among the inserts in this
                // class only AddCopyValue fills; value and user-or-group id stay empty.
                int iRuleId = AddCopyValue(EnumCopyType.enumFromField, "", 0, iFromFieldId);

                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }


        /// <summary>
        /// Adds the copy rule for the user which is a user Id.
        /// </summary>
        /// <param name="iUserId">The user Id.</param>
        /// <returns>The copy rule ID.</returns>
        public int AddCopyRuleFromUser(int iUserId)
        {
            try
            {
                // User and group copy sources require a User field, checked before the transaction
                // starts.
                if (GetField().GetFieldDataType() != EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
                }

                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                // Zero skips the lookup; any other id is loaded as a User, and a failure there
                // rolls the add back.
                if (iUserId != 0)
                {
                    //Assert whether this userid is valid.
                    new User(iUserId, m_objDbProvider);
                }

                // The user id fills the user-or-group slot and the from-field slot stays 0.
                int iRuleId = AddCopyValue(EnumCopyType.enumUserId, "", iUserId, 0);

                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            } 
        }

        /// <summary>
        /// Adds the copy rule for the group which is a group Id.
        /// </summary>
        /// <param name="iGroupId">The group Id.</param>
        /// <returns>The copy rule ID.</returns>
        public int AddCopyRuleFromGroup(int iGroupId)
        {
            try
            {
                if (GetField().GetFieldDataType() != EnumFieldDataType.enumUser )
                {
                    throw new ITAException(EnumITAException.enumFieldDataTypeNotIsUser);
                }

                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                // Zero skips the lookup; any other id is loaded as a Group before the insert.
                if (iGroupId != 0)
                {
                    //Assert whether this groupid is valid.
                    new Group(iGroupId, m_objDbProvider);
                }

                int iRuleId = AddCopyValue(EnumCopyType.enumGroupId, "", iGroupId, 0);

                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            } 
        }
        #endregion

        #region 其他Field
        /// <summary>
        /// Adds the copy rule for the field type which is a string value.
        /// </summary>
        /// <param name="strConstantValue">The string value.</param>
        /// <returns>The copy rule ID.</returns>
        public int AddCopyRuleFromValue(string strConstantValue)
        {
            try
            {
                //Do Trim and remove the '+'
                strConstantValue = strConstantValue.Trim();

                if (GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumFieldDataTypeIsUser);
                }

                // Same clean-up as for default values: trim, then remove one leading plus for
                // Integer or Decimal fields, so "+7" and "7" store the same text.
                if (GetField().GetFieldDataType() == EnumFieldDataType.enumInteger ||
                        GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal )
                {
                    if (strConstantValue.Length > 0 && strConstantValue.Substring(0, 1) == "+")
                    {
                        strConstantValue = strConstantValue.Substring(1, strConstantValue.Length - 1);
                    }
                }

                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                //Validate the fields.
                ValidateFieldsForAddCopyValue(strConstantValue);

                // Stored as a string-value copy; one Copy rule is allowed per level, so this fails
                // if any Copy rule already exists here.
                int iRuleId = AddCopyValue(EnumCopyType.enumStringValue, strConstantValue, 0, 0);

                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            } 
        }

        /// <summary>
        /// Adds the copy rule for the clock which is a clock.
        /// </summary>
        /// <returns>The copy rule ID.</returns>
        public int AddCopyRuleFromClock()
        {
            try
            {
                // Clock copies need a Date or DateTime field; no transaction is opened here before
                // AddCopyValue.
                if ((GetField().GetFieldDataType() != EnumFieldDataType.enumDate 
                        && GetField().GetFieldDataType() != EnumFieldDataType.enumDateTime)
                        || GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
                {
                    throw new ITAException(EnumITAException.enumFieldDateTypeNotIsDateOrDateTime);
                }

                int iRuleId = AddCopyValue(EnumCopyType.enumClock, "", 0, 0);

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            } 
        }

        /// <summary>
        /// Adds the copy rule for the currentUser which is a CurrentUser.
        /// </summary>
        /// <returns>The copy rule ID.</returns>
        public int AddCopyRuleFromCurrentUser()
        {
            try
            {
                // No field-type check; AddCopyValue's can-add and duplicate checks are the only
                // gates.
                int iRuleId = AddCopyValue(EnumCopyType.enumCurrentUser, "", 0, 0);

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            } 
        }
        #endregion

        #region AddCopyValue

        /// <summary>
        /// Add copy value.
        /// </summary>
        /// <param name="enumCopyType">The copy type.</param>
        /// <param name="strConstantValue">The constant value.</param>
        /// <param name="iConstantUserorGroupId">The ConstantUserOrGroupId.</param>
        /// <param name="iFromFieldId">The from field Id.</param>
        /// <returns>The copy rule ID.</returns>
        private int AddCopyValue(EnumCopyType enumCopyType, string strConstantValue, int iConstantUserorGroupId, int iFromFieldId)
        {
            try
        {
                // Every copy variant ends here; it opens a serializable transaction of its own,
                // inside the caller's when one is open.
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                ValidateFields(EnumFieldRuleType.enumCopy);
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // The copy type becomes the value type; the from-field id, constant text and
                // user-or-group id come from the calling variant, and each variant sets at most
                // one of them.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumCopy,
                                                        (int)enumCopyType,
                                                        iFromFieldId, /*copyFromField时处理;在tranfer页面 更改identifier_name字段时处理*/
                                                        strConstantValue,
                                                        iConstantUserorGroupId,
                                                        m_iParentId,
                                                        0,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();
                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException(" rule \"Copy\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }
        #endregion

        #endregion

        #region When
        /// <summary>
        /// Gets the IsSet of when in the parent rule.
        /// </summary>
        /// <returns></returns>
        public bool GetIsWhenSet()
        {
            return GetRuleIsExist(EnumFieldRuleType.enumWhen);
        }

        /// <summary>
        /// Adds the When rule.
        /// </summary>
        /// <returns>The When rule ID.</returns>
        public int AddWhenRule()
        {
            try
            {
                // Condition-less When rule, used for top-level sets; CheckRuleToAdd requires this
                // set to allow When rules.
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                // The duplicate check compares against condition field 0 and an empty value, so a
                // second condition-less When rule at this level is refused.
                ValidateFields(EnumFieldRuleType.enumWhen);
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // The empty constant value and condition field 0 set these rows apart from those
                // of the conditioned overload.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumWhen,
                                                        0,
                                                        0,
                                                        "",
                                                        0,
                                                        m_iParentId,
                                                        0,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException(" rule \"When\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Adds the When rule.
        /// </summary>
        /// <param name="iFieldId">Condition field id.</param>
        /// <param name="strValue">Condition value.</param>
        /// <returns>The When rule ID.</returns>
        public int AddWhenRule(int iFieldId, string strValue)
        {
            try
            {
                //Do Trim on the strValue
                strValue = strValue.Trim();

                // The trim happens before the transaction; the cleaned value is the one validated
                // and stored.
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                // Plus-stripping follows the condition field's type, not this set's field.
                // Example: a condition on an Integer field given " +3" is stored as "3".
                Field objField = new Field(iFieldId, m_objDbProvider);
                if (objField.GetFieldDataType() == EnumFieldDataType.enumInteger || objField.GetFieldDataType() == EnumFieldDataType.enumDecimal)
                {
                    if (strValue.Length > 0 && strValue.Substring(0, 1) == "+")
                    {
                        strValue = strValue.Substring(1, strValue.Length - 1);
                    }
                }

                //Validate the fields.
                ValidateFieldsForWhenOrWhenNot(EnumFieldRuleType.enumWhen, iFieldId, strValue);

                //Add this rule
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // The condition value goes in the constant-value slot and the condition field in
                // the condition-field slot, which IsRuleExist and DeleteRuleByFieldId later
                // compare against.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumWhen,
                                                        0,
                                                        0,
                                                        strValue,
                                                        0,
                                                        m_iParentId,
                                                        iFieldId,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                // The label names the When condition, setting this failure apart from one in the
                // condition-less overload.
                throw new ITAException(" rule \"When\"' s Condition", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }
        #endregion

        #region WhenNot

        /// <summary>
        /// Gets the IsSet of WhenNot in the parent rule.
        /// </summary>
        /// <returns></returns>
        public bool GetIsWhenNotSet()
        {
            return GetRuleIsExist(EnumFieldRuleType.enumWhenNot);
        }

        /// <summary>
        /// Adds the Whennot rule.
        /// </summary>
        /// <returns>The WhenNot rule ID.</returns>
        public int AddWhenNotRule()
        {
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                // Condition-less WhenNot; like AddWhenRule it needs m_isCanAddWhen and allows one
                // such rule per level.
                ValidateFields(EnumFieldRuleType.enumWhenNot);
                
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumWhenNot,
                                                        0,
                                                        0,
                                                        "",
                                                        0,
                                                        m_iParentId,
                                                        0,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException(" rule \"Whennot\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Adds the Whennot rule.
        /// </summary>
        /// <param name="iFieldId">Condition field id.</param>
        /// <param name="strValue">Condition value.</param>
        /// <returns>The WhenNot rule ID.</returns>
        public int AddWhenNotRule(int iFieldId, string strValue)
        {
            try
            {
                //Do Trim on the strValue
                strValue = strValue.Trim();

                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                if (!GetField().GetCanAddRules())
                {
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }

                // WhenNot follows the same trim, plus-stripping and validation path as the
                // conditioned AddWhenRule, with its own rule type.
                Field objField = new Field(iFieldId, m_objDbProvider);
                if (objField.GetFieldDataType() == EnumFieldDataType.enumInteger || objField.GetFieldDataType() == EnumFieldDataType.enumDecimal)
                {
                    if (strValue.Length > 0 && strValue.Substring(0, 1) == "+")
                    {
                        strValue = strValue.Substring(1, strValue.Length - 1);
                    }
                }

                //Validate the fields.
                ValidateFieldsForWhenOrWhenNot(EnumFieldRuleType.enumWhenNot, iFieldId, strValue);

                //Add this rule
                RuleAccess objRuleAccess = new RuleAccess(m_objDbProvider);
                // Duplicates are judged per condition field and value, so several WhenNot rules on
                // different conditions can coexist at one level.
                int iRuleId = objRuleAccess.Insert(m_iFieldConfigurationId,
                                                        EnumFieldRuleType.enumWhenNot,
                                                        0,
                                                        0,
                                                        strValue,
                                                        0,
                                                        m_iParentId,
                                                        iFieldId,
                                                        false,
                                                        false,
                                                        true,
                                                        m_iIssueTypeId,
                                                        m_iFieldId,
                                                        m_enumFromType);
                m_objDbProvider.CommitTransaction();

                return iRuleId;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException(" rule \"Whennot\"' s Condition", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        #endregion


        #endregion

        #region Delete the No User, No Groups


        /// <summary>
        /// 删除某个User和这个User所涉及到的Rule
        /// Delete a User and related rules
        /// </summary>
        /// <param name="iUserId">UserId.是</param>
        public void DeleteTheUser(int iUserId)
        {
            // Only User fields are processed; for other fields the call does nothing, including no
            // recursion into When sub-rules.
            if (GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
            {
                foreach (Rule objRule in GetAllRules())
                {
                    if (objRule.GetRuleType() == EnumFieldRuleType.enumAllowValues)
                    {
                        // Every allowed-values rule is asked to drop the user; which entries match
                        // is decided in Rule.
                        objRule.DeleteAllowedValueWithUser(iUserId);
                    }
                    if (objRule.GetRuleType() == EnumFieldRuleType.enumCopy
                        && objRule.GetCopyType() == EnumCopyType.enumUserId
                        && objRule.GetConstantUserOrGroupId() == iUserId)
                    {
                        // A copy rule pointing at the removed user is reset to 0 instead of
                        // deleted, the same value the add methods store without a lookup.
                        objRule.SetCopyUserId(0);
                    }
                    if (objRule.GetRuleType() == EnumFieldRuleType.enumDefault
                        && objRule.GetDefaultType() == EnumDefaultType.enumUserId
                        && objRule.GetConstantUserOrGroupId() == iUserId)
                    {
                        // Default rules get the same treatment: the rule stays and its user id
                        // becomes 0.
                        objRule.SetDefaultUserId(0);
                    }
                    if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen
                        || objRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                    {
                        // Sub-rule sets are cleaned recursively; like DeleteRuleByFieldId, this
                        // method opens no transaction and catches nothing.
                        objRule.GetRules().DeleteTheUser(iUserId);
                    }
                }
            }
        }

        /// <summary>
        /// 删除某个Group和这个Group所涉及到的Rule
        /// Delete a Group and related rules
        /// </summary>
        /// <param name="iGroupId">GroupId.是</param>
        public void DeleteTheGroup(int iGroupId)
        {
            if (GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
            {
                foreach (Rule objRule in GetAllRules())
                {
                    if (objRule.GetRuleType() == EnumFieldRuleType.enumAllowValues)
                    {
                        // Group removal mirrors DeleteTheUser: allowed-values rules drop the
                        // group, and group-typed copy and default rules pointing at it are reset
                        // to 0.
                        objRule.DeleteAllowedValueWithGroup(iGroupId);
                    }
                    if (objRule.GetRuleType() == EnumFieldRuleType.enumCopy
                        && objRule.GetCopyType() == EnumCopyType.enumGroupId
                        && objRule.GetConstantUserOrGroupId() == iGroupId)
                    {
                        objRule.SetCopyGroupId(0);
                    }
                    if (objRule.GetRuleType() == EnumFieldRuleType.enumDefault
                        && objRule.GetDefaultType() == EnumDefaultType.enumGroupId
                        && objRule.GetConstantUserOrGroupId() == iGroupId)
                    {
                        objRule.SetDefaultGroupId(0);
                    }
                    if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen
                        || objRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                    {
                        // Recurses into When and WhenNot sub-rule sets at any depth.
                        objRule.GetRules().DeleteTheGroup(iGroupId);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets whether the rule is exist. 是
        /// </summary>
        /// <param name="enumFieldRuleType">The EnumFieldRuleType.</param>
        /// <returns>The whether the rule is exist..是</returns>
        private bool GetRuleIsExist(EnumFieldRuleType enumFieldRuleType)
        {
            try
            {
                // Unlike IsRuleExist, which counts every rule, this ignores inactive ones.
                // Example: with only an inactive Empty rule at this level, GetIsEmptySet returns
                // false, yet AddEmptyRule is still refused as a duplicate.
                foreach (Rule objRule in GetAllRules())
                {
                    if (objRule.GetRuleType() == enumFieldRuleType
                        && objRule.GetIsActive())
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (ITAException ex)
            {
                // Logged and rethrown unchanged; no transaction is touched here.
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }

        }

        #region Validate the Fields是

        /// <summary>
        /// Validates the fields.是
        /// </summary>
        /// <param name="enumRuleType">The EnumFieldRuleType.</param>
        private void ValidateFields(EnumFieldRuleType enumRuleType)
        {
            //Check whether the rule can add, it is a criteria. 
            CheckRuleToAdd(enumRuleType);

            //Check whether this rule is exist, it is a criteria.
            IsRuleExist(enumRuleType, 0, "");
        }


        /// <summary>
        /// Validates the fields.
        /// </summary>
        /// <param name="enumRuleType">The EnumFieldRuleType.</param>
        /// <param name="iFieldId">The Field ID.</param>
        /// <param name="strValue">The value.</param>
        private void ValidateFieldsForWhenOrWhenNot(EnumFieldRuleType enumRuleType, int iFieldId, string strValue)
        {
            // A conditioned When or WhenNot must name a field; this is tested before the other
            // validations.
            if (iFieldId == 0)
            {
                throw new ITAException(EnumITAException.enumRuleWhenFieldCannotNone);
            }

            //Check whether the rule can add, it is a criteria. 
            CheckRuleToAdd(enumRuleType);

            //Check whether this rule is exist, it is a criteria.
            IsRuleExist(enumRuleType, iFieldId, strValue);
            
            //Check the Value.
            IsValidValue(iFieldId, strValue);

            //Check the condition field.
            IsValidField(iFieldId);
        }

        /// <summary>
        /// Check the condition field.
        /// </summary>
        /// <param name="iFieldId">Field Id.</param>
        private void IsValidField(int iFieldId)
        {
            // Example: a set for field 12 refuses a condition on field 12 with
            // enumRuleWhenAndWhennotCannotAddSelfField.
            if (GetFieldId() == iFieldId)
            {
                throw new ITAException(EnumITAException.enumRuleWhenAndWhennotCannotAddSelfField);
            }
        }

        /// <summary>
        /// Check the value.
        /// </summary>
        /// <param name="iFieldId">Field Id.</param>
        /// <param name="strValue">Value.</param>
        private void IsValidValue(int iFieldId, string strValue)
        {
            // Validates a condition value against the condition field's type, not this set's
            // field; the single-argument overload further down does the same against this set's
            // field.
            Field objField = new Field(iFieldId, m_objDbProvider);
            if (objField.GetFieldDataType() == EnumFieldDataType.enumInteger)
            {
                try
                {
                    // An empty value is accepted for Integer fields; any other parse failure,
                    // including values outside the Int32 range such as "3000000000", becomes
                    // enumRuleValueIsNotInteger.
                    if (strValue != "")
                        Convert.ToInt32(strValue);
                }
                catch (Exception)
                {
                    throw new ITAException(EnumITAException.enumRuleValueIsNotInteger);
                }
            }
            else if (objField.GetFieldDataType() == EnumFieldDataType.enumDecimal)
            {
                double dResult = 0.0;
                try
                {
                    if (strValue != "")
                    {
                        // Both the decimal and the double parse must succeed; the double feeds the
                        // magnitude check below and stays 0 for an empty value.
                        Convert.ToDecimal(strValue);
                        dResult = Convert.ToDouble(strValue);
                    }
                }
                catch (Exception)
                {
                    throw new ITAException(EnumITAException.enumRuleValueIsNotDouble);
                }

                // Digit rules for the field's digit count are left to Common.IsValidDigit, with
                // failures reported as enumRuleValueIsNotDouble.
                if (!Common.IsValidDigit(strValue, objField.GetDigitNum()))
                {
                    throw new ITAException(EnumITAException.enumRuleValueIsNotDouble);
                }

                // Magnitude limit: the value divided by 10^(18 - digits) must not exceed 1.
                // Example: with 2 digits the divisor is 10^16, so 1e16 passes (ratio exactly 1)
                // and 2e16 fails (ratio 2).
                if (dResult / Math.Pow(10, 18 - objField.GetDigitNum()) > 1)
                {
                    throw new ITAException(EnumITAException.enumRuleValueIsNotDouble);
                }
            }
            else
            {
                // Any other type, String included, is checked only for length through
                // Common.CheckLenIsNotLargerThan256.
                if(!Common.CheckLenIsNotLargerThan256(strValue))
                {
                    throw new ITAException(EnumITAException.enumRuleValueLengthError);
                }
            }
        }

        /// <summary>
        /// Check the rule is whether exist.
        /// </summary>
        /// <param name="enumRuleType">The EnumFieldRuleType.</param>
        /// <param name="iFieldId">The Field ID.</param>
        /// <param name="strValue">The value.</param>
        private void IsRuleExist(EnumFieldRuleType enumRuleType, int iFieldId, string strValue)
        {
            // Scans the rules at this level, active or not.
            foreach (Rule objRule in GetAllRules())
            {
                // Non-conditional types allow one rule per type per level; When and WhenNot
                // compare condition field and value instead. Example: When(field 5, "1") and
                // When(field 5, "2") can coexist, but a second When(field 5, "1") throws
                // enumRuleExist.
                if (enumRuleType != EnumFieldRuleType.enumWhen && enumRuleType != EnumFieldRuleType.enumWhenNot)
                {
                    if (objRule.GetRuleType() == enumRuleType)
                    {
                        throw new ITAException(EnumITAException.enumRuleExist);
                    }
                }
                else
                {
                    // The value test is an exact string match on the already trimmed value, so
                    // "01" and "1" count as different conditions.
                    if (objRule.GetRuleType() == enumRuleType
                        && objRule.GetConditionFieldId() == iFieldId
                        && objRule.GetConstantValue() == strValue )
                    {
                        throw new ITAException(EnumITAException.enumRuleExist);
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the rule can add rule.
        /// </summary>
        /// <param name="enumRuleType">The EnumFieldRuleType.</param>
        private void CheckRuleToAdd(EnumFieldRuleType enumRuleType)
        {
            // Picks the type-specific precondition; Default, Copy and AllowValues fall to the
            // default branch and have none here.
            switch (enumRuleType)
            {
                case EnumFieldRuleType.enumWhen:
                case EnumFieldRuleType.enumWhenNot:
                    {
                        // The flag comes from the constructor, so whether When rules are allowed
                        // is fixed per Rules instance.
                        if (!GetIsCanAddWhen())
                        {
                            throw new ITAException(EnumITAException.enumRuleCannotAddWhenOrWhennot);
                        }
                        break;
                    }
                case EnumFieldRuleType.enumEmpty:
                    {
                        // Conflicts are searched in the issue type's field entries first, then in
                        // the workflow transitions; the first conflict found throws.
                        CheckEmptyInFieldsInIssutype();

                        GetExceptionInTransition(EnumFieldRuleType.enumEmpty);

                        break;
                    }
                case EnumFieldRuleType.enumRequired:
                    {
                        // Required looks for an active Empty rule in the same two places,
                        // issue-type entries first.
                        CheckRequiredInFieldsInIssutype();

                        GetExceptionInTransition(EnumFieldRuleType.enumRequired);

                        break;
                    }
                case EnumFieldRuleType.enumReadOnly:
                    {
                        // ReadOnly is checked against Empty and ServerDefault in the same order of
                        // places.
                        CheckReadOnlyInFieldsInIssutype();

                        GetExceptionInTransition(EnumFieldRuleType.enumReadOnly);

                        break;
                    }
                case EnumFieldRuleType.enumServerDefault:
                    {
                        // ServerDefault is checked against Empty and ReadOnly in the same order of
                        // places.
                        CheckServerDefaultInFieldsInIssutype();

                        GetExceptionInTransition(EnumFieldRuleType.enumServerDefault);

                        break;

                    }
                // Other rule types add no precondition here.
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets exception in fields.是
        /// </summary>
        /// <param name="enumRuleType">The EnumFieldRuleType.</param>
        /// <param name="objRules">The Rules.</param>
        private void GetExceptionInFields(EnumFieldRuleType enumRuleType, Rules objRules)
        {
            try
            {
                // Prefixes any conflict with the "fields" label, turning system exceptions into
                // ITA ones as well.
                GetExceptionInRules(enumRuleType, objRules);
            }
            catch (ITAException ex)
            {
                throw new ITAException("fields", ex);
            }
            catch (SystemException ex)
            {
                throw new ITAException("fields", ex);
            }
        }

        /// <summary>
        /// Gets Except In When.
        /// </summary>
        /// <param name="enumRuleType">The EnumFieldRuleType.</param>
        /// <param name="objRule">The Rule.</param>
        private void GetExceptionInWhen(EnumFieldRuleType enumRuleType, Rule objRule)
        {
            // The sub-rule set of the given rule, read before the branch.
            Rules objRules = objRule.GetRules();
            string strRuleDisplayName = "";
            string strFieldName = "";
            string strConstantValue = "";

            //If the parent rule is not 0, the rule must be a sub of When or WhenNot.
            if (objRule.GetParentRuleId() != 0)
            {
                // For a rule with a non-zero parent id, its sub-rules are checked for conflicts,
                // and a failure is wrapped with a label built from its display name, condition
                // field name and value, in the form "<name> <field> = <value>".
                try
                {
                    strRuleDisplayName = objRule.GetRuleDisplayName();

                    Field objField = new Field(objRule.GetConditionFieldId(), m_objDbProvider);
                    strFieldName = objField.GetFieldName();
                    strConstantValue = objRule.GetConstantValue();

                    GetExceptionInRules(enumRuleType, objRules);
                }
                catch (ITAException ex)
                {
                    throw new ITAException("\"" + strRuleDisplayName + " " + strFieldName + " = " + strConstantValue + "\"", ex); 
                }
                catch (SystemException ex)
                {
                    throw new ITAException("\"" + strRuleDisplayName + " " + strFieldName + " = " + strConstantValue + "\"", ex); 
                }
            }
            else
            {
                // For a rule with parent 0, each active sub-rule is passed back into this method
                // in turn.
                foreach (Rule objSubRule in objRules.GetAllActiveRules())
                {
                    GetExceptionInWhen(enumRuleType, objSubRule);
                }
            }
        }

        /// <summary>
        /// Gets Exception In Transition.
        /// </summary>
        /// <param name="enumRuleType">The EnumFieldRuleType.</param>
        private void GetExceptionInTransition(EnumFieldRuleType enumRuleType)
        {
            // An issue-type configuration checks every transition of the issue type; any other
            // source type checks only the transition found through this configuration.
            if (m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
            {
                WorkflowTransitions objWorkflowTransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
                foreach (WorkflowTransition objWorkflowTransition in objWorkflowTransitions.GetAllTransitionsInIssueType())
                {
                    GetExceptionInTransition(enumRuleType, objWorkflowTransition);
                }
            }
            else
            {
                // The FieldInTransition is built from this set's configuration id, and its
                // transition id then loads the one WorkflowTransition to search.
                FieldInTransition objFieldInTransition = new FieldInTransition(m_iFieldConfigurationId, m_objDbProvider);
                WorkflowTransition objWorkflowTransition = new WorkflowTransition(objFieldInTransition.GetWorkflowTransitionId(), m_objDbProvider);
                GetExceptionInTransition(enumRuleType, objWorkflowTransition);
            }

        }

        /// <summary>
        /// Gets Exception In Transition.
        /// </summary>
        /// <param name="enumRuleType">The EnumFieldRuleType.</param>
        /// <param name="objWorkflowTransition">The WorkflowTransition.</param>
        private void GetExceptionInTransition(EnumFieldRuleType enumRuleType, WorkflowTransition objWorkflowTransition)
        {
            Rules objRules = null;

            // The transition name is read first so it can label any conflict found below.
            string strTransitionName = objWorkflowTransition.GetTransitionName();
            foreach (FieldInTransition objFieldInTransition in objWorkflowTransition.GetFieldsInTransition().GetAllFieldsInTransition())
            {
                // Only entries for this set's issue type and field are checked; a transition
                // without such an entry contributes nothing.
                if (objFieldInTransition.GetIssueTypeId() == m_iIssueTypeId && objFieldInTransition.GetFieldId() == m_iFieldId)
                {
                    objRules = objFieldInTransition.GetFieldRules();
                    try
                    {
                        GetExceptionInRules(enumRuleType, objRules);
                    }
                    catch (ITAException ex)
                    {
                        // The conflict is wrapped with the transition's name, so the message tells
                        // which transition holds the clashing rule.
                        throw new ITAException("transition \"" + strTransitionName + "\"", ex);
                    }
                    catch (SystemException ex)
                    {
                        throw new ITAException("transition \"" + strTransitionName + "\"", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets exception in rules.
        /// </summary>
        /// <param name="enumRuleType">The EnumFieldRuleType.</param>
        /// <param name="objRules">The Rules.</param>
        private void GetExceptionInRules(EnumFieldRuleType enumRuleType, Rules objRules)
        {
            // Dispatches to the mutual-exclusion check for the rule type being added; other types
            // pass without a check.
            switch (enumRuleType)
            {
                case EnumFieldRuleType.enumEmpty:
                    {
                        GetExceptionForEmpty(objRules);
                        break;
                    }
                case EnumFieldRuleType.enumRequired:
                    {
                        GetExceptionForRequired(objRules);
                        break;
                    }
                case EnumFieldRuleType.enumReadOnly:
                    {
                        GetExceptionForReadOnly(objRules);
                        break;
                    }
                case EnumFieldRuleType.enumServerDefault:
                    {                        
                        GetExceptionForServerDefault(objRules);
                        break;
                    }
                default:
                    break;
            }

        }

        #region CheckEmpty
        /// <summary>
        /// Check Empty In Fields In Issutype.
        /// </summary>
        private void CheckEmptyInFieldsInIssutype()
        {
            // Walks every field entry of the issue type and checks those matching this set: by
            // configuration id for issue-type sets, by field id for workflow-transition sets.
            Rules objRules = null;
            FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
            foreach (FieldInIssueType objFieldInIssueType in objFieldsInIssueType.GetAllFieldsInIssueType())
            {

                if ((objFieldInIssueType.GetFieldConfigurationId() == m_iFieldConfigurationId && m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
                     || (objFieldInIssueType.GetFieldId() == m_iFieldId && m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition))
                {
                    objRules = objFieldInIssueType.GetFieldRules();
                    // The entry's rule set is checked first, then every active When or WhenNot
                    // rule in it is descended into for conflicts in its sub-rules.
                    GetExceptionInFields(EnumFieldRuleType.enumEmpty, objRules);

                    foreach (Rule objRule in objRules.GetAllRules())
                    {
                        if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen || objRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                        {
                            if (objRule.GetIsActive())
                            {
                                // Inactive When or WhenNot rules are skipped, so rules nested
                                // under them do not block the add.
                                GetExceptionInWhen(EnumFieldRuleType.enumEmpty, objRule);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets Exception For Empty.
        /// </summary>
        /// <param name="objRules">The parent Rules.</param>
        private void GetExceptionForEmpty(Rules objRules)
        {
            // Exclusions for Empty: active Required, ReadOnly and ServerDefault rules each throw
            // their own error, tested in that order.
            if (objRules.GetIsRequiredSet())
            {
                throw new ITAException(EnumITAException.enumRuleEmptyAndRequiredMutexInFieldInIssueType);
            }
            if (objRules.GetIsReadOnlySet())
            {
                throw new ITAException(EnumITAException.enumRuleEmptyAndReadOnlyMutexInFieldInIssueType);
            }
            if (objRules.GetIsServerDefaultSet())
            {
                throw new ITAException(EnumITAException.enumRuleEmptyAndServerDefaultMutexInFieldInIssueType);
            }
        
        }
        #endregion

        #region Check Required
        /// <summary>
        /// Check Required In Fields In Issutype.
        /// </summary>
        private void CheckRequiredInFieldsInIssutype()
        {
            Rules objRules = null;
            FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
            foreach (FieldInIssueType objFieldInIssueType in objFieldsInIssueType.GetAllFieldsInIssueType())
            {
                if ((objFieldInIssueType.GetFieldConfigurationId() == m_iFieldConfigurationId && m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
                     || (objFieldInIssueType.GetFieldId() == m_iFieldId && m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition))
                {
                    objRules = objFieldInIssueType.GetFieldRules();
                    // Same search as the Empty check, but Required conflicts only with Empty.
                    GetExceptionInFields(EnumFieldRuleType.enumRequired, objRules);

                    foreach (Rule objRule in objRules.GetAllRules())
                    {
                        if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen || objRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                        {
                            if (objRule.GetIsActive())
                            {
                                GetExceptionInWhen(EnumFieldRuleType.enumRequired, objRule);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets Exception For Required.
        /// </summary>
        /// <param name="objRules">The Rules.</param>
        private void GetExceptionForRequired(Rules objRules)
        {
            // Required's single exclusion: an active Empty rule in the checked set.
            if (objRules.GetIsEmptySet())
            {
                throw new ITAException(EnumITAException.enumRuleRequiredAndEmptyMutexInFieldInIssueType);
            }
        }
        #endregion

        #region CheckReadOnly
        /// <summary>
        /// Check ReadOnly In Fields In Issutype.
        /// </summary>
        private void CheckReadOnlyInFieldsInIssutype()
        {
            Rules objRules = null;
            FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
            foreach (FieldInIssueType objFieldInIssueType in objFieldsInIssueType.GetAllFieldsInIssueType())
            {
                if ((objFieldInIssueType.GetFieldConfigurationId() == m_iFieldConfigurationId && m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType) 
                     || (objFieldInIssueType.GetFieldId() == m_iFieldId && m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition))
                {
                    objRules = objFieldInIssueType.GetFieldRules();
                    // Same search again, with ReadOnly as the rule type passed down.
                    GetExceptionInFields(EnumFieldRuleType.enumReadOnly, objRules);

                    foreach (Rule objRule in objRules.GetAllRules())
                    {
                        if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen || objRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                        {
                            if (objRule.GetIsActive())
                            {
                                GetExceptionInWhen(EnumFieldRuleType.enumReadOnly, objRule);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets Exception For ReadOnly.
        /// </summary>
        /// <param name="objRules">The Rules .</param>
        private void GetExceptionForReadOnly(Rules objRules)
        {
            // ReadOnly excludes Empty and ServerDefault, each with its own error; Required may
            // coexist with it.
            if (objRules.GetIsEmptySet())
            {
                throw new ITAException(EnumITAException.enumRuleReadOnlyAndEmptyMutexInFieldInIssueType);
            }
            if (objRules.GetIsServerDefaultSet())
            {
                throw new ITAException(EnumITAException.enumRuleReadOnlyAndServerDefaultMutexInFieldInIssueType);
            }
        }
        #endregion

        #region Check ServerDefault
        /// <summary>
        /// Check ServerDefault In Fields In Issutype.
        /// </summary>
        private void CheckServerDefaultInFieldsInIssutype()
        {
            Rules objRules = null;
            FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
            foreach (FieldInIssueType objFieldInIssueType in objFieldsInIssueType.GetAllFieldsInIssueType())
            {
                if ((objFieldInIssueType.GetFieldConfigurationId() == m_iFieldConfigurationId && m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
                     || (objFieldInIssueType.GetFieldId() == m_iFieldId && m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition))
                {

                    objRules = objFieldInIssueType.GetFieldRules();
                    // Same search again, with ServerDefault as the rule type passed down.
                    GetExceptionInFields(EnumFieldRuleType.enumServerDefault, objRules);

                    foreach (Rule objRule in objRules.GetAllRules())
                    {
                        if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen || objRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                        {
                            if (objRule.GetIsActive())
                            {
                                GetExceptionInWhen(EnumFieldRuleType.enumServerDefault, objRule);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets Exception For ServerDefault.
        /// </summary>
        /// <param name="objRules">The Rules.</param>
        private void GetExceptionForServerDefault(Rules objRules)
        {
            // ServerDefault excludes Empty and ReadOnly; with the checks above, the pairs
            // Empty/Required, Empty/ReadOnly, Empty/ServerDefault and ReadOnly/ServerDefault are
            // refused from either side.
            if (objRules.GetIsEmptySet())
            {
                throw new ITAException(EnumITAException.enumRuleServerDefaultAndEmptyMutexInFieldInIssueType);
            }
            if (objRules.GetIsReadOnlySet())
            {
                throw new ITAException(EnumITAException.enumRuleServerDefaultAndReadOnlyMutexInFieldInIssueType);
            }
        }
        #endregion

        #region ValidateField是

        /// <summary>
        /// Validates the fields.是
        /// </summary>
        /// <param name="strDefaultValue">The Default value.</param>
        private void ValidateFieldsForAddDefaultValue(string strDefaultValue)
        {
            // Default values go through the same type check as copy values; both wrappers call the
            // single-argument IsValidValue.
            IsValidValue(strDefaultValue);
        }

        /// <summary>
        /// Validates the fields.
        /// </summary>
        /// <param name="strDefaultValue">The Default value.</param>
        private void ValidateFieldsForAddCopyValue(string strDefaultValue)
        {
            // Copy values use the same check against this set's field as default values.
            IsValidValue(strDefaultValue);
        }

        /// <summary>
        /// Check the value.
        /// </summary>
        /// <param name="strValue">The value.</param>
        private void IsValidValue(string strValue)
        {
            // Same rules as the two-argument overload, but against this set's own field, loaded
            // again through GetField for each type test.
            if (GetField().GetFieldDataType() == EnumFieldDataType.enumInteger)
            {
                try
                {
                    // Empty text passes for Integer fields. Example: "12a" throws
                    // enumRuleValueIsNotInteger.
                    if (strValue != "")
                        Convert.ToInt32(strValue);
                }
                catch (Exception)
                {
                    throw new ITAException(EnumITAException.enumRuleValueIsNotInteger);
                }
            }
            else if (GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal)
            {
                double dResult = 0.0;
                try
                {
                    if (strValue != "")
                    {
                        // Both parses must succeed for non-empty text; the double result stays 0
                        // for empty text and then passes the magnitude check.
                        Convert.ToDecimal(strValue);
                        dResult = Convert.ToDouble(strValue);
                    }
                }
                catch (Exception)
                {
                    throw new ITAException(EnumITAException.enumRuleValueIsNotDouble);
                }

                // The digit count comes from this set's field.
                if (!Common.IsValidDigit(strValue, GetField().GetDigitNum()))
                {
                    throw new ITAException(EnumITAException.enumRuleValueIsNotDouble);
                }

                // Same magnitude limit: with 4 digits the divisor is 10^14, so 123456789012345
                // (ratio about 1.23) fails.
                if (dResult / Math.Pow(10, 18 - GetField().GetDigitNum()) > 1)
                {
                    throw new ITAException(EnumITAException.enumRuleValueIsNotDouble);
                }
            }
            else
            {
                // String, Date, DateTime and any other non-numeric type are checked only for
                // length.
                if (!Common.CheckLenIsNotLargerThan256(strValue))
                {
                    throw new ITAException(EnumITAException.enumRuleValueLengthError);
                }
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
