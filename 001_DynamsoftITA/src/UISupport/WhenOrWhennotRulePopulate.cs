/*
 * Builds the field-rule configuration grid for one rule: a header list, plus one row per rule
 * type. Each row shows whether the rule with id m_iRuleId has a child rule of that type, whether
 * that child rule is active, and a text summary of its settings. GetRulesInWhenOrWhennot is the
 * entry point. It resolves the sort column and direction, builds the headers, then calls
 * LoadValues. LoadValues loads the child rules and all rule types, filters the types against the
 * data type of the rule's field, fills the rows and sorts them. GetDetailValue picks the per-type
 * summary builder, and every lookup goes through the constructor's DbProvider.
 */
#region Namespace

using System;
using System.Collections;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

#endregion

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// Summary description for WhenOrWhennotRulePopulate.
    /// </summary>
    public class WhenOrWhennotRulePopulate
    {
        #region Members

        private User m_objCurrentUser = null;
        /// <summary>
        /// Id of the rule whose child rules fill the grid and whose field decides which rule types
        /// are shown.
        /// </summary>
        private int m_iRuleId = 0;
        private DbProvider m_objDbProvider = null;

        #endregion
        #region Constructor

        public WhenOrWhennotRulePopulate(User objCurrentUser, int iRuleId, DbProvider objDbProvider)
        {
            // Only the provider is checked; the current user and the rule id are stored as given.
            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

            this.m_objCurrentUser = objCurrentUser;
            this.m_objDbProvider = objDbProvider;
            this.m_iRuleId = iRuleId;
        }
        #endregion
        #region Method

        public GridInfo GetRulesInWhenOrWhennot(string strSortInfo)
        {
            GridInfo objGridInfo = new GridInfo();
            // Column 2 (Rule), ascending, is the default; DoSortForGrid may replace both values
            // through the ref arguments according to strSortInfo. The same index and direction
            // then drive the header sort marks and the row sort in LoadValues.
            int iSortColumIndex = 2;
            EnumSortType enumSortType = EnumSortType.enumAsc;
            PopulatePublic.DoSortForGrid(
                strSortInfo,
                ref iSortColumIndex,
                ref enumSortType);
            objGridInfo.SetSortColumnIndex(iSortColumIndex.ToString());

            ArrayList arGridHeader = GetGridHeaderList(enumSortType);
            objGridInfo.SetHeaderList(arGridHeader);

            objGridInfo = LoadValues(objGridInfo, iSortColumIndex, enumSortType);

            return objGridInfo;
        }

        /// <summary>
        /// Header positions match the indexes of the row arrays filled in LoadValues: 0 key, 1
        /// active, 2 name, 3 description, 4 detail, 5 configure flag, 6 rule id.
        /// </summary>
        private ArrayList GetGridHeaderList(EnumSortType enumSortType)
        {
            ArrayList arGridHeader = new ArrayList();
            GridHeader objGridHeader = null;
            int iColumIndex = 0;

            //hidden column
            objGridHeader = new GridHeader(
                iColumIndex,
                string.Empty,
                EnumDisplayFormat.enumPlainText);
            // Column 0 carries the "ruleType#ruleId" row key; it is hidden and given zero absolute
            // width.
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            arGridHeader.Add(objGridHeader);

            //Active
            objGridHeader = new GridHeader(
                1,
                "Active",
                EnumDisplayFormat.enumCheckBox);
            // Active gets no sort type, so only columns 2 to 4 carry the sort direction.
            objGridHeader.SetWidth(10);
            objGridHeader.SetColumnName("1");
            arGridHeader.Add(objGridHeader);

            //Rule
            objGridHeader = new GridHeader(
                2,
                "Rule",
                EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(30);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("2");
            arGridHeader.Add(objGridHeader);

            //Description
            objGridHeader = new GridHeader(
                3,
                "Description",
                EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(30);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("3");
            arGridHeader.Add(objGridHeader);

            //Detail
            objGridHeader = new GridHeader(
                4,
                "Detail",
                EnumDisplayFormat.enumMultiLinePlainText);
            objGridHeader.SetWidth(30);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("4");
            arGridHeader.Add(objGridHeader);

            // The parameter string evaluates to "RuleId, 6|IsFromIssueType,5". In each row, column
            // 6 holds the rule id and column 5 holds the "1"/"0" configure flag set in LoadValues.
            objGridHeader = new ImageGridHeader("Field Rules Configure",
                "FieldRuleRouter.aspx",
                "RuleId, " + 6 + "|IsFromIssueType," + 5,
                PopulatePublic.GetImageUrl(EnumImageName.enumConfigure),
                5,
                5);
            arGridHeader.Add(objGridHeader);
            
            return arGridHeader;
        }

        /// <summary>
        /// Builds one string[7] row per shown rule type, stores the sorted rows in objGridInfo and
        /// returns that same object.
        /// </summary>
        public GridInfo LoadValues(
            GridInfo objGridInfo,
            int iSortColumIndex,
            EnumSortType enumSortType)
        {
            ArrayList arValue = new ArrayList();
            RuleArray objRuleArray = null;
            Rule objRule = new Rule(m_iRuleId, m_objDbProvider);
            // Child rules of the rule m_iRuleId; each rule type below is matched against this
            // list.
            objRuleArray = objRule.GetRules().GetAllRules();
            RuleTypes objRuleTypes = new RuleTypes(m_objDbProvider);
            // All rule types known to the provider; each is a candidate row.
            RuleTypeArray objRuleTypeArray = objRuleTypes.GetAllRuleType();

            foreach (RuleType roRuleType in objRuleTypeArray)
            {
                int i, iRuleId;
                bool bIsActive;
                string logValue;
                iRuleId = 0;
                i = 0;
                bIsActive = false;
                logValue = "";

                // A type gets a row only if both field-type checks accept it and it is neither
                // When nor WhenNot. Those checks call GetField, which loads the rule again, but
                // only for the AllowValues and ServerDefault types.
                if (this.IsShowAllowedValues((EnumFieldRuleType)roRuleType.GetRuleType()) && this.IsShowServerDefault((EnumFieldRuleType)roRuleType.GetRuleType()) && roRuleType.GetRuleType() != (int)EnumFieldRuleType.enumWhen && roRuleType.GetRuleType() != (int)EnumFieldRuleType.enumWhenNot)
                {
                    // Takes the first child rule of this type, while i counts the rules passed
                    // before it. With no match i ends equal to Count, e.g. 3 rules and no match
                    // give i = 3, and iRuleId stays 0 and logValue stays empty.
                    foreach (Rule roAllRules in objRuleArray)
                    {
                        if (roRuleType.GetRuleType() == (int)roAllRules.GetRuleType())
                        {
                            iRuleId = roAllRules.GetRuleId();
                            bIsActive = roAllRules.GetIsActive();
                            logValue = GetDetailValue(roAllRules); //store log value in arValue
                            break;
                        }
                        else
                        {
                            i = i + 1;
                        }
                    }
                    string[] rowInfo = new string[7];
                    // The key joins type and rule id with "#", so a type with no matching rule
                    // ends in "#0".
                    rowInfo[0] = roRuleType.GetRuleType().ToString() + "#" + iRuleId.ToString();
                    rowInfo[2] = roRuleType.GetRuleName();
                    rowInfo[3] = roRuleType.GetDescription();
                    rowInfo[6] = iRuleId.ToString();
                    // True when no rule matched, including an empty rule list (0 >= 0); the row is
                    // then inactive with empty detail.
                    if (i >= objRuleArray.Count)
                    {
                        rowInfo[1] = "false";
                        rowInfo[4] = logValue;
                    }
                    else
                    {
                        if (bIsActive)
                        {
                            rowInfo[1] = "true";
                        }
                        else
                        {
                            rowInfo[1] = "false";
                        }
                        rowInfo[4] = logValue;

                    }
                    //Default, Copy and Allowed Values rules get the configure link
                    if (roRuleType.GetRuleType() == (int)EnumFieldRuleType.enumDefault ||
                        roRuleType.GetRuleType() == (int)EnumFieldRuleType.enumCopy ||
                        roRuleType.GetRuleType() == (int)EnumFieldRuleType.enumAllowValues)
                    {
                        // The flag is "1" only when a matching rule exists and is active; column 5
                        // is the column named in the image header's parameter string.
                        if (
                             rowInfo[1] == "true"
                            )
                        {
                            rowInfo[5] = "1";
                        }
                        else
                        {
                            rowInfo[5] = "0";
                        }
                    }
                    else
                    {
                        rowInfo[5] = "0";
                    }

                    arValue.Add(rowInfo);
                }
            }
            // Rows are sorted only after all are built, on the column chosen in
            // GetRulesInWhenOrWhennot.
            arValue = PopulatePublic.SortData(arValue, iSortColumIndex, enumSortType);

            objGridInfo.SetValueList(arValue);
            // All rows appear on one page, so the record count and paging controls are turned off.
            objGridInfo.GetFooter().SetTotalRecords(0);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(false);

            return objGridInfo;
        }


        /// <summary>
        /// Returns the summary text for column 4; Required, Empty, ReadOnly and any type not listed
        /// give an empty string.
        /// </summary>
        private string GetDetailValue(Rule objRule)
        {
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
        /// For user-type fields, each allowed entry is loaded as a Group or a User by its id.
        /// Groups are listed first, then users, each list sorted by name, and every entry is
        /// followed by the big separator. Example: one group Dev and one user admin give
        /// "Dev(Group)&lt;sep&gt;admin(User)&lt;sep&gt;".
        /// </summary>
        private string GetAllowedValues(Rule objRule)
        {
            string strSeparator = GridInfo.GetBigSeparator();
            string strDetailValue = "";
            GroupArray gArray = new GroupArray();
            UserArray uArray = new UserArray();
            if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
            {
                foreach (AllowUserOrGroup allow in objRule.GetAllowedUsersOrGroups())
                {
                    if (!allow.GetIsUser())
                    {
                        Group group = new Group(allow.GetUserOrGroupId(), m_objDbProvider);
                        gArray.Add(group);
                    }
                    else
                    {
                        User user = new User(allow.GetUserOrGroupId(), m_objDbProvider);
                        uArray.Add(user);
                    }
                }
                gArray.Sort(typeof(Group), "GetName", true);
                foreach (Group group in gArray)
                {
                    strDetailValue += group.GetName() + "(Group)" + strSeparator;
                }
                uArray.Sort(typeof(User), "GetUserName", true);
                foreach (User user in uArray)
                {
                    strDetailValue += user.GetUserName() + "(User)" + strSeparator;
                }
            }
            else
            {
                // For other field types, the allowed strings are listed in the order
                // GetAllowedValues yields them, each followed by the separator, so a non-empty
                // result ends in a separator.
                foreach (string strDenyValue in objRule.GetAllowedValues())
                {
                    strDetailValue += strDenyValue + strSeparator;
                }
            }
            return strDetailValue;
        }

        /// <summary>
        /// Summarises where a Copy rule takes its value. An id of 0 means none is set and leaves
        /// the text empty, as does any copy type not handled here.
        /// </summary>
        private string GetCopy(Rule objRule)
        {
            string strDetailValue = "";
            switch (objRule.GetCopyType())
            {
                case EnumCopyType.enumStringValue:
                    if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
                    {
                        // Constants of HTML fields are decoded for display, e.g. "&lt;b&gt;"
                        // becomes "<b>".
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
                        User user = new User(objRule.GetConstantUserOrGroupId(), m_objDbProvider);
                        strDetailValue = user.GetUserName() + "(User)";
                    }
                    break;
                case EnumCopyType.enumGroupId:
                    if (objRule.GetConstantUserOrGroupId() != 0)
                    {
                        Group group = new Group(objRule.GetConstantUserOrGroupId(), m_objDbProvider);
                        strDetailValue = group.GetName() + "(Group)";
                    }
                    break;
                case EnumCopyType.enumFromField:
                    if (objRule.GetFromFieldId() != 0)
                    {
                        Field fromField = new Field(objRule.GetFromFieldId(), m_objDbProvider);
                        strDetailValue = fromField.GetFieldName() + "(Field)";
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
        /// Same summary as GetCopy but for Default rules, without the from-field case.
        /// </summary>
        private string GetDefault(Rule objRule)
        {
            string strDetailValue = "";
            switch (objRule.GetDefaultType())
            {
                case EnumDefaultType.enumStringValue:
                    if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
                    {
                        strDetailValue =System.Web.HttpUtility.HtmlDecode(objRule.GetConstantValue());
                    }
                    else
                    {
                        strDetailValue = objRule.GetConstantValue();
                    }
                    break;
                case EnumDefaultType.enumUserId:
                    if (objRule.GetConstantUserOrGroupId() != 0)
                    {
                        User user = new User(objRule.GetConstantUserOrGroupId(), m_objDbProvider);
                        strDetailValue = user.GetUserName() + "(User)";
                    }
                    break;
                case EnumDefaultType.enumGroupId:
                    if (objRule.GetConstantUserOrGroupId() != 0)
                    {
                        Group group = new Group(objRule.GetConstantUserOrGroupId(), m_objDbProvider);
                        strDetailValue = group.GetName() + "(Group)";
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

        private string GetServerDefault(Rule objRule)
        {
            string strDetailValue = "";
            // Date and DateTime fields show "Clock"; a field of any other type shows "Current
            // user".
            if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumDate ||
                objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumDateTime)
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
        /// Get the value for element With/When... Not
        /// </summary>
        /// <param name="objRule"></param>
        /// <returns></returns>
        private string GetWhenOrWhennot(Rule objRule)
        {
            string strSeparator = GridInfo.GetBigSeparator();

            string strDetailValue = "";

            // Adds "FieldName = value" plus the separator for each When or WhenNot child rule;
            // rules with condition field id 0 are left out.
            RuleArray objRuleArray = objRule.GetRules().GetAllRules();

            foreach (Rule objColumnRule in objRuleArray )
            {
                if (objColumnRule.GetRuleType() == EnumFieldRuleType.enumWhen || objColumnRule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                {
                    if (objColumnRule.GetConditionFieldId() != 0)
                    {
                        Field objConditionField = new Field(objColumnRule.GetConditionFieldId(), m_objDbProvider);
                        strDetailValue = strDetailValue + objConditionField.GetFieldName() + " = " + objColumnRule.GetConstantValue() + strSeparator;
                    }
                }
            }
            return strDetailValue;
        }

        /// <summary>
        /// Get Then rule's field
        /// </summary>
        /// <returns></returns>
        private Field GetField()
        {
            // Loads the rule from the provider on every call, so each field-type check below
            // triggers a fresh load.
            Rule objRule = new Rule(this.m_iRuleId, this.m_objDbProvider);
            return objRule.GetField();
        }

        /// <summary>
        /// False only for Default rules; every other type is shown.
        /// </summary>
        private bool IsShowDefault(EnumFieldRuleType enumFieldRuleType)
        {
            if (enumFieldRuleType == EnumFieldRuleType.enumDefault)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// AllowValues is shown only for Integer, Decimal, String and User fields; every other rule
        /// type passes without loading the field.
        /// </summary>
        private bool IsShowAllowedValues(EnumFieldRuleType enumFieldRuleType)
        {
            

            if (enumFieldRuleType == EnumFieldRuleType.enumAllowValues)
            {
                EnumFieldDataType enumFieldDataType = GetField().GetFieldDataType();
                if (enumFieldDataType != EnumFieldDataType.enumInteger && enumFieldDataType != EnumFieldDataType.enumDecimal
                    && enumFieldDataType != EnumFieldDataType.enumString && enumFieldDataType != EnumFieldDataType.enumUser)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ServerDefault is shown only for Date, DateTime and User fields; every other rule type
        /// passes without loading the field.
        /// </summary>
        private bool IsShowServerDefault(EnumFieldRuleType enumFieldRuleType)
        {


            if (enumFieldRuleType == EnumFieldRuleType.enumServerDefault)
            {
                EnumFieldDataType enumFieldDataType = GetField().GetFieldDataType();

                if (enumFieldDataType != EnumFieldDataType.enumDate && enumFieldDataType != EnumFieldDataType.enumDateTime
                    && enumFieldDataType != EnumFieldDataType.enumUser)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
