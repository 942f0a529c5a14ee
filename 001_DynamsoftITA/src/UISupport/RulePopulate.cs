/*
 * Builds the grid that lists field rule types for one field configuration. The configuration is
 * either a field in an issue type or a field in a workflow transition, chosen by m_enumFromType.
 * GetRules reads the requested sort, builds headers carrying that sort direction, and then calls
 * LoadValues. LoadValues walks every rule type, drops those that don't apply to the field's data
 * type or source, and matches each remaining type to the field's existing rule of that type. It
 * then builds a seven-cell row with the active flag, name, description, detail text and a
 * configure-link flag. GetDetailValue dispatches by rule type to helpers that render constants,
 * users, groups or fields as text joined by the big separator.
 */
using System;
using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// RulePopulate provide methods for populating controls with many common datasource.
    /// </summary>
    public class RulePopulate
    {

        #region private members
        private User m_objCurrentUser;
        /// <summary>
        /// Id of either a FieldInIssueType or a FieldInTransition, depending on m_enumFromType.
        /// LoadValues and GetField both rebuild the object from this id.
        /// </summary>
        private int m_iFieldConfigureId;
        private DbProvider m_objDbProvider;
        /// <summary>
        /// Any value other than enumIssueType sends LoadValues and GetField down the transition
        /// path. The constructor always overwrites this initial value.
        /// </summary>
        private EnumFieldsConfigurationFromType m_enumFromType = EnumFieldsConfigurationFromType.enumIssueType;
        #endregion


        /// <summary>
        /// Constructor of RulePopulate.
        /// </summary>
        /// <param name="objCurrentUser"></param>
        /// <param name="iFieldConfigureId"></param>
        /// <param name="enumFromType"></param>
        /// <param name="objDbProvider"></param>
        public RulePopulate(User objCurrentUser, int iFieldConfigureId, EnumFieldsConfigurationFromType enumFromType, DbProvider objDbProvider)
        {
            // Every lookup in this class goes through the provider, so it is checked once here.
            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
            m_objCurrentUser = objCurrentUser;
            m_objDbProvider = objDbProvider;
            m_iFieldConfigureId = iFieldConfigureId;
            m_enumFromType = enumFromType;
        }


        /// <summary>
        /// Get rules
        /// </summary>
        /// <param name="strSortInfo"></param>
        /// <returns>GridInfo</returns>
        public GridInfo GetRules(string strSortInfo)
        {
            GridInfo objGridInfo = new GridInfo();
            // Column 2, the rule name, in ascending order is the default. DoSortForGrid may
            // replace both values through ref from strSortInfo.
            int iSortColumIndex = 2;
            EnumSortType enumSortType = EnumSortType.enumAsc;
            PopulatePublic.DoSortForGrid(strSortInfo, ref iSortColumIndex, ref enumSortType);
            objGridInfo.SetSortColumnIndex(iSortColumIndex.ToString());
            // The same sort type is put on the Rule, Description and Detail headers, and
            // LoadValues sorts the rows by the chosen index.
            ArrayList objGridHeaderList = GetGridHeaderList(enumSortType);
            objGridInfo.SetHeaderList(objGridHeaderList);

            objGridInfo = LoadValues(objGridInfo, iSortColumIndex, enumSortType);
            return objGridInfo;
        }


        /// <summary>
        /// Get grid header list
        /// </summary>
        /// <param name="enumSortType"></param>
        /// <returns>ArrayList</returns>
        private ArrayList GetGridHeaderList(EnumSortType enumSortType)
        {
            ArrayList objGridHeaderList = new ArrayList();

            GridHeader objGridHeader = null;

            int iColumIndex = 0;
            // The hidden column 0 holds the "ruleType#ruleId" key that LoadValues builds.
            objGridHeader = new GridHeader(iColumIndex, "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            objGridHeaderList.Add(objGridHeader);

            // This checkbox column is filled with the strings "true" or "false" from row cell 1.
            objGridHeader = new GridHeader(1, "Active", EnumDisplayFormat.enumCheckBox);
            objGridHeader.SetWidth(10);
            objGridHeader.SetColumnName("1");
            objGridHeaderList.Add(objGridHeader);
            objGridHeader = new GridHeader(2, "Rule", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(30);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("2");
            objGridHeaderList.Add(objGridHeader);

            objGridHeader = new GridHeader(3, "Description", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(30);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("3");
            objGridHeaderList.Add(objGridHeader);

            objGridHeader = new GridHeader(4, "Detail", EnumDisplayFormat.enumMultiLinePlainText);
            objGridHeader.SetWidth(30);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("4");
            objGridHeaderList.Add(objGridHeader);

            // The parameter string concatenates to "RuleId, 6|IsFromIssueType,5". It pairs RuleId
            // with row cell 6, which holds the rule id, and IsFromIssueType with row cell 5, the
            // "1"/"0" cell LoadValues sets.
            objGridHeader = new ImageGridHeader("Field Rules Configure",
                "FieldRuleRouter.aspx",
                "RuleId, " + 6 + "|IsFromIssueType," + 5,
                PopulatePublic.GetImageUrl(EnumImageName.enumConfigure), 5, 5);
            objGridHeaderList.Add(objGridHeader);

            return objGridHeaderList;
        }


        /// <summary>
        /// Load rules
        /// </summary>
        /// <param name="objGridInfo"></param>
        /// <param name="iSortColumIndex"></param>
        /// <param name="enumSortType"></param>
        /// <returns>GridInfo</returns>
        public GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
        {
            ArrayList objValueList = new ArrayList();

            // The rules come from the issue-type or transition configuration, matching the source
            // chosen in the constructor.
            RuleArray allRules = null;
            if (m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
            {
                FieldInIssueType objFieldInIssueType = new FieldInIssueType(m_iFieldConfigureId, m_objDbProvider);
                allRules = objFieldInIssueType.GetFieldRules().GetAllRules();
            }
            else
            {
                FieldInTransition objFieldInTransition = new FieldInTransition(m_iFieldConfigureId, m_objDbProvider);
                allRules = objFieldInTransition.GetFieldRules().GetAllRules();
            }

            // The rows are driven by the full list of rule types, not by the rules that exist, so
            // types without a rule still get a row.
            RuleTypes objRuleTypes = new RuleTypes( m_objDbProvider);
            RuleTypeArray ruleTypes = objRuleTypes.GetAllRuleType();

            foreach (RuleType ruleType in ruleTypes)
            {
                // iPointer counts the rules scanned before a match. If nothing matches it ends
                // equal to allRules.Count; for example, 3 rules with no match leave 3, and the row
                // is treated as having no rule.
                int iPointer = 0;
                int iRuleId = 0;
                bool bIsActive = false;
                string strDetailValue = "";

                ///Don't display when or whennot rules in the transition or for HTML fields
                ///Don't display allowed values rule unless the field's data type is integer, decimal, string, user
                ///Don't display server default rule unless the field's data type is date, dateTime, user
                if (IsShowAllowedValues((EnumFieldRuleType)ruleType.GetRuleType()) && IsShowServerDefault((EnumFieldRuleType)ruleType.GetRuleType()) &&IsShowWhenOrWhennot((EnumFieldRuleType)ruleType.GetRuleType()))
                {
                    // The first rule of the matching type wins; the break stops iPointer at that
                    // rule's index and leaves later rules of the same type unread.
                    foreach (Rule rule in allRules)
                    {
                        if (ruleType.GetRuleType() == (int)rule.GetRuleType())
                        {
                            iRuleId = rule.GetRuleId();
                            bIsActive = rule.GetIsActive();
                            strDetailValue = GetDetailValue(rule);
                            break;
                        }
                        iPointer++;
                    }
                    // Row layout: [0] key, [1] active, [2] name, [3] description, [4] detail, [5]
                    // configure flag, [6] rule id. A type T with no rule gives key "T#0", rule id
                    // "0" and empty detail.
                    string[] arrRulesForList = new string[7];

                    arrRulesForList[0] = ruleType.GetRuleType().ToString() + "#" + iRuleId.ToString();
                    arrRulesForList[2] = ruleType.GetRuleName();
                    arrRulesForList[3] = ruleType.GetDescription();
                    arrRulesForList[6] = iRuleId.ToString();

                    // When no rule matched, the row shows inactive. strDetailValue is still ""
                    // then, because it is only set on a match.
                    if (iPointer >= allRules.Count)
                    {
                        arrRulesForList[1] = "false";
                        arrRulesForList[4] = strDetailValue;
                    }
                    else
                    {
                        if (bIsActive)
                        {
                            arrRulesForList[1] = "true";
                        }
                        else
                        {
                            arrRulesForList[1] = "false";
                        }
                        arrRulesForList[4] = strDetailValue;
                    }
                    //only active Allowed Values, Copy, Default, when, when not rules get the configure link
                    if (ruleType.GetRuleType() == (int)EnumFieldRuleType.enumAllowValues
                        || ruleType.GetRuleType() == (int)EnumFieldRuleType.enumCopy
                        || ruleType.GetRuleType() == (int)EnumFieldRuleType.enumDefault
               || ruleType.GetRuleType() == (int)EnumFieldRuleType.enumWhen
               || ruleType.GetRuleType() == (int)EnumFieldRuleType.enumWhenNot)
                    {
                        // Cell 5 is "1" only for an active rule of the five listed types. An
                        // active Required rule, or an inactive Copy rule, gets "0".
                        if (arrRulesForList[1] == "true")
                        {
                            arrRulesForList[5] = "1";
                        }
                        else
                        {
                            arrRulesForList[5] = "0";
                        }
                    }
                    else
                    {
                        arrRulesForList[5] = "0";
                    }
                    objValueList.Add(arrRulesForList);
                }
            }

            ///Sort the rule list
            objValueList = PopulatePublic.SortData(objValueList, iSortColumIndex, enumSortType);
            // The rows were sorted just above by the column index and direction from GetRules,
            // before being stored.
            objGridInfo.SetValueList(objValueList);

            // Paging and record counts are hidden, and every applicable rule type is placed in one
            // value list.
            objGridInfo.GetFooter().SetTotalRecords(0);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(false);

            return objGridInfo;
        }


        /// <summary>
        /// Get detail value
        /// </summary>
        /// <param name="objRule"></param>
        /// <returns>String</returns>
        private string GetDetailValue(Rule objRule)
        {
            // Rule types with no case here, like Required, Empty and ReadOnly, have no detail text
            // and return "".
            string strDetailValue = "";
            switch (objRule.GetRuleType())
            {
                case EnumFieldRuleType.enumAllowValues:
                    strDetailValue = GetAllowedValues(objRule);
                    break;
                case EnumFieldRuleType.enumCopy:
                    strDetailValue = GetCopy(objRule);
                    break;
                case EnumFieldRuleType.enumDefault:
                    strDetailValue = GetDefault(objRule);
                    break;
                case EnumFieldRuleType.enumServerDefault:
                    strDetailValue = GetServerDefault(objRule);
                    break;
                case EnumFieldRuleType.enumWhen:
                case EnumFieldRuleType.enumWhenNot:
                    strDetailValue = GetWhenOrWhennot(objRule);
                    break;
                case EnumFieldRuleType.enumRequired:
                case EnumFieldRuleType.enumEmpty:
                case EnumFieldRuleType.enumReadOnly:
                    strDetailValue = "";
                    break;
            }
            return strDetailValue;
        }


        /// <summary>
        /// get allowed values
        /// </summary>
        /// <param name="objRule"></param>
        /// <returns>string</returns>
        private string GetAllowedValues(Rule objRule)
        {
            // For user fields the allowed entries are split into groups and users. Each part is
            // sorted with its name getter, and groups are listed before users; for example, group
            // "QA" and user "amy" give "QA(Group){sep}amy(User){sep}".
            string strSeparator = GridInfo.GetBigSeparator();

            string strDetailValue = "";
            GroupArray objGroupArray = new GroupArray();
            UserArray objUserArray = new UserArray();

            // The field's data type decides which store is read: user and group ids for user
            // fields, plain strings for every other type.
            if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
            {
                foreach (AllowUserOrGroup allowUserOrGroup in objRule.GetAllowedUsersOrGroups())
                {
                    if (!allowUserOrGroup.GetIsUser())
                    {
                        Group objGroup = new Group(allowUserOrGroup.GetUserOrGroupId(), m_objDbProvider);
                        objGroupArray.Add(objGroup);
                    }
                    else
                    {
                        User objUser = new User(allowUserOrGroup.GetUserOrGroupId(), m_objDbProvider);
                        objUserArray.Add(objUser);
                    }
                }
                objGroupArray.Sort(typeof(Group), "GetName", true);
                foreach (Group group in objGroupArray)
                {
                    strDetailValue += group.GetName() + "(Group)" + strSeparator;
                }

                objUserArray.Sort(typeof(User), "GetUserName", true);
                foreach (User user in objUserArray)
                {
                    strDetailValue += user.GetUserName() + "(User)" + strSeparator;
                }
            }
            else
            {
                // Non-user values keep their stored order, each followed by the separator; an
                // empty list gives "".
                foreach (String strValue in objRule.GetAllowedValues())
                {
                    strDetailValue += strValue + strSeparator;
                }
            }

            return strDetailValue;
        }


        /// <summary>
        /// Get Copy
        /// </summary>
        /// <param name="objRule"></param>
        /// <returns></returns>
        private string GetCopy(Rule objRule)
        {
            string strDetailValue = "";
            // Copy types not handled here, and user, group or field ids of 0, leave the result as
            // "".
            switch (objRule.GetCopyType())
            {
                case EnumCopyType.enumStringValue:
                    if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
                    {
                        // HTML field constants are decoded with HttpUtility.HtmlDecode, so an
                        // entity like "&amp;" is shown as "&".
                        strDetailValue = System.Web.HttpUtility.HtmlDecode(objRule.GetConstantValue());
                    }
                    else
                    {
                        strDetailValue = objRule.GetConstantValue();
                    }
                    break;
                case EnumCopyType.enumUserId:
                    if (objRule.GetConstantUserOrGroupId() != 0)
                    {
                        User objUser = new User(objRule.GetConstantUserOrGroupId(), m_objDbProvider);
                        strDetailValue = objUser.GetUserName() + "(User)";
                    }
                    break;
                case EnumCopyType.enumGroupId:
                    if (objRule.GetConstantUserOrGroupId() != 0)
                    {
                        Group objGroup = new Group(objRule.GetConstantUserOrGroupId(), m_objDbProvider);
                        strDetailValue = objGroup.GetName() + "(Group)";
                    }
                    break;
                case EnumCopyType.enumFromField:
                    if (objRule.GetFromFieldId() != 0)
                    {
                        Field objFromField = new Field(objRule.GetFromFieldId(), m_objDbProvider);
                        strDetailValue = objFromField.GetFieldName() + "(Field)";
                    }
                    break;
                case EnumCopyType.enumClock:
                    strDetailValue = "Clock";
                    break;
                case EnumCopyType.enumCurrentUser:
                    strDetailValue = "Current user";
                    break;
            }
            return strDetailValue;
        }


        /// <summary>
        /// Get Default
        /// </summary>
        /// <param name="objRule"></param>
        /// <returns></returns>
        private string GetDefault(Rule objRule)
        {
            string strDetailValue = "";
            // Works like GetCopy without the from-field case. Unlisted default types and ids of 0
            // give "".
            switch (objRule.GetDefaultType())
            {
                case EnumDefaultType.enumStringValue:
                    if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
                    {
                        strDetailValue = System.Web.HttpUtility.HtmlDecode(objRule.GetConstantValue());
                    }
                    else
                    {
                        strDetailValue = objRule.GetConstantValue();
                    }
                    break;
                case EnumDefaultType.enumUserId:
                    if (objRule.GetConstantUserOrGroupId() != 0)
                    {
                        User objUser = new User(objRule.GetConstantUserOrGroupId(), m_objDbProvider);
                        strDetailValue = objUser.GetUserName() + "(User)";
                    }
                    break;
                case EnumDefaultType.enumGroupId:
                    if (objRule.GetConstantUserOrGroupId() != 0)
                    {
                        Group objGroup = new Group(objRule.GetConstantUserOrGroupId(), m_objDbProvider);
                        strDetailValue = objGroup.GetName() + "(Group)";
                    }
                    break;
                case EnumDefaultType.enumClock:
                    strDetailValue = "Clock";
                    break;
                case EnumDefaultType.enumCurrentUser:
                    strDetailValue = "Current user";
                    break;
            }
            return strDetailValue;
        }


        /// <summary>
        /// GetServerDefault
        /// </summary>
        /// <param name="objRule"></param>
        /// <returns></returns>
        private string GetServerDefault(Rule objRule)
        {
            string strDetailValue = "";
            // Date and dateTime fields show "Clock", and anything else shows "Current user".
            // IsShowServerDefault keeps this rule type only for date, dateTime and user fields, so
            // in the list "Current user" appears for user fields.
            if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumDate || objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumDateTime)
            {
                strDetailValue = "Clock";
            }
            else
            {
                strDetailValue = "Current user";
            }

            return strDetailValue;
        }


        /// <summary>
        /// Get when or when not
        /// </summary>
        /// <param name="objRule"></param>
        /// <returns></returns>
        private string GetWhenOrWhennot(Rule objRule)
        {
            string strSeparator = GridInfo.GetBigSeparator();

            string strDetailValue = "";

            Field objConditionField = null;

            // Reads the rules nested under this rule, not the field's rule list. Only When and
            // WhenNot children with a nonzero condition field add text.
            RuleArray allRules = objRule.GetRules().GetAllRules();
            foreach (Rule rule in allRules)
            {
                if (rule.GetRuleType() == EnumFieldRuleType.enumWhen || rule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                {
                    if (rule.GetConditionFieldId() != 0)
                    {
                        objConditionField = new Field(rule.GetConditionFieldId(), m_objDbProvider);

                        // A condition on field "Status" with constant "Open" adds "Status =
                        // Open{sep}".
                        strDetailValue += objConditionField.GetFieldName() + " = " + rule.GetConstantValue() + strSeparator;
                    }
                }

            }
            return strDetailValue;
        }


        /// <summary>
        /// Get Field
        /// </summary>
        /// <returns></returns>
        private Field GetField()
        {
            // A new configuration object is built on each call, and the IsShow checks call this
            // for each rule type they test.
            Field objField = null;
            if (m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
            {
                FieldInIssueType objFieldInIssueType = new FieldInIssueType(m_iFieldConfigureId, m_objDbProvider);
                objField = objFieldInIssueType.GetField();
            }
            else
            {
                FieldInTransition objFieldInTransition = new FieldInTransition(m_iFieldConfigureId, m_objDbProvider);
                objField = objFieldInTransition.GetField();
            }

            return objField;
        }


        /// <summary>
        /// Get default
        /// </summary>
        /// <param name="enumFieldRuleType"></param>
        /// <returns></returns>
        private bool IsShowDefault(EnumFieldRuleType enumFieldRuleType)
        {
            if (enumFieldRuleType == EnumFieldRuleType.enumDefault && m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Get allowedvalues
        /// </summary>
        /// <param name="enumFieldRuleType"></param>
        /// <returns></returns>
        private bool IsShowAllowedValues(EnumFieldRuleType enumFieldRuleType)
        {
            // Only the AllowValues type is filtered here, and every other type returns true. A
            // date field, for example, hides the AllowValues row.
            if (enumFieldRuleType == EnumFieldRuleType.enumAllowValues)
            {
                EnumFieldDataType enumFieldDataType = GetField().GetFieldDataType();
                if (enumFieldDataType != EnumFieldDataType.enumInteger && 
                    enumFieldDataType != EnumFieldDataType.enumDecimal && 
                    enumFieldDataType != EnumFieldDataType.enumString && 
                    enumFieldDataType != EnumFieldDataType.enumUser)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Is Show serverdefault
        /// </summary>
        /// <param name="enumFieldRuleType"></param>
        /// <returns></returns>
        private bool IsShowServerDefault(EnumFieldRuleType enumFieldRuleType)
        {
            // Only the ServerDefault type is filtered. It is kept for date, dateTime and user
            // fields and hidden for all other data types.
            if (enumFieldRuleType == EnumFieldRuleType.enumServerDefault)
            {
                EnumFieldDataType enumFieldDataType = GetField().GetFieldDataType();
                if (enumFieldDataType != EnumFieldDataType.enumDate && 
                    enumFieldDataType != EnumFieldDataType.enumDateTime && 
                    enumFieldDataType != EnumFieldDataType.enumUser)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Is Show when or when not 
        /// </summary>
        /// <param name="enumFieldRuleType"></param>
        /// <returns></returns>
        private bool IsShowWhenOrWhennot(EnumFieldRuleType enumFieldRuleType)
        {
            // When and WhenNot rows are hidden for every transition configuration, and for HTML
            // fields in issue types. Transitions return before GetField is called.
            if (enumFieldRuleType == EnumFieldRuleType.enumWhen || enumFieldRuleType == EnumFieldRuleType.enumWhenNot)
            {
                if (m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition)
                {
                    return false;
                }
                if (GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
