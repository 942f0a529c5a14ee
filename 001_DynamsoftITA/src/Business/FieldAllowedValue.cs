/*
 * Builds the allowed values of one rule as a small XML string for the issue page. Inside one
 * transaction the values come from the rule's stored list. For a user-type rule that stores no
 * users or groups, they come from the project's members instead, using the rule's show-group and
 * expand-group settings. Each value becomes a Value element under an ITARoot element, escaped by
 * the common XML encoder. Any failure rolls the transaction back and is logged before the
 * exception leaves the method.
 */
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;
using System;
using System.Reflection;
using System.Text;


namespace Dynamsoft.ITA.Business
{
    // because no sql.xml dealing with xml
    // eg.
    //<Value> Value1 </Value>
    //<Value></Value>
    //<Value>Value3</Value>
    //<Value>Value4</Value>

    public class FieldAllowedValue
    {
        public FieldAllowedValue()
        {
        }

        // used by Issue Page for getting page set.
        public string GetAllowedValuesXml(int iRuleId, DbProvider objDbProvider)
        {

            // This check runs before the try block, so a null provider fails before any
            // transaction is begun or rolled back.
            AssertHelper.AssertNotNull(objDbProvider, "DbProvider");

            StringBuilder sbXml = new StringBuilder();

            try
            {
                objDbProvider.BeginTransaction();

                AllowedValuesInRuleAccess allowedValuesInRuleAccess = new AllowedValuesInRuleAccess(iRuleId, objDbProvider);

                StringArray sryValue = allowedValuesInRuleAccess.GetValues();
                EnumAllowedValueFrom enumAllowedValueFrom = allowedValuesInRuleAccess.GetAllowedValueFrom();

                // get users or groups from project members
                if (enumAllowedValueFrom == EnumAllowedValueFrom.enumAllowedValueUser)
                {
                    // Project members replace the stored list only when the rule holds no users or
                    // groups. A user rule with stored entries keeps them as they are.
                    if (!allowedValuesInRuleAccess.IsExistUsersOrGroups())
                    {
                        int iProjectId = allowedValuesInRuleAccess.GetProjectId();
                        bool bIsShowGroup = allowedValuesInRuleAccess.IsShowGroup();
                        bool bIsExpandGroup = allowedValuesInRuleAccess.IsExpandGroup();
                        ProjectMembersAccess projectMembersAccess = new ProjectMembersAccess(iProjectId,bIsShowGroup,bIsExpandGroup, objDbProvider);
                        sryValue = projectMembersAccess.GetValues();
                    }
                }

                sbXml.Append("<ITARoot>");

                foreach (string strValue in sryValue)
                {
                    sbXml.Append("<Value>");
                    // A null or empty entry still writes an empty Value element, so the output
                    // keeps one element per list entry.
                    if (strValue != null && strValue != "")
                    {
                        string strEncodedValue = Common.EncodeValueInXml(strValue);
                        sbXml.Append(strEncodedValue);
                    }
                    sbXml.Append("</Value>");
                }
                sbXml.Append("</ITARoot>");

                objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                // ITA errors are wrapped with a context message, while other exceptions leave
                // unchanged. Both paths roll back and log first.
                objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // add
                throw new ITAException("rule allowed value", ex);

            }
            catch (Exception e)
            {
                objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;

            }

            return sbXml.ToString();
        }


    }

}
