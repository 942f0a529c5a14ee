/*
 * Represents one condition of a saved query: an And/Or connective, optional opening and closing
 * brackets, a field id, an operator and a value, linked to its query by m_iQueryId. An instance is
 * loaded by id through QueryConditionAccess or built from values in hand, and keeps the DbProvider
 * it was given for later calls. SetQueryConditionInfo validates new settings with the static
 * CheckConditionConfigure inside a transaction, saves them, then has the owning Query rebuild its
 * text; Delete removes the row the same way. The private regex helpers let the validator spot @me,
 * @project and @today tokens in values.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
    public class QueryCondition
    {
        #region private member variable

        /// <summary>
        /// Primary key of the condition row; Update and Delete target the row by this id.
        /// </summary>
        private int m_iQueryConditionId;
        /// <summary>
        /// Position of the condition within its query; read at load time and never changed by
        /// SetQueryConditionInfo.
        /// </summary>
        private int m_iRowNo;
        private string m_strAndOr;
        private string m_strOpenParenthesis;
        private int m_iFieldId;
        private string m_strOperator;
        private string m_strValue;
        private string m_strCloseParenthesis;
        /// <summary>
        /// Id of the owning query; SetQueryConditionInfo and Delete load that Query through it to
        /// check its type and rebuild its text.
        /// </summary>
        private int m_iQueryId;

        // member class DbProvider object
        private DbProvider m_objDbProvider;

        #endregion

        #region property routine for private member
        public int GetQueryConditionId()
        {
            return m_iQueryConditionId;
        }

        public int GetRowNo()
        {
            return m_iRowNo;
        }

        public string GetAndOr()
        {
            return m_strAndOr;
        }

        public string GetOpenParenthesis()
        {
            return m_strOpenParenthesis;
        }

        public int GetFieldId()
        {
            return m_iFieldId;
        }

        public string GetOperator()
        {
            return m_strOperator;
        }

        public string GetValue()
        {
            return m_strValue;
        }

        public string GetCloseParenthesis()
        {
            return m_strCloseParenthesis;
        }
		#endregion

        #region public method

        #region Constructor

        /// <summary>
        /// Loads the condition by id; unlike NotificationDetail, a missing row throws
        /// enumQueryConditionNotExist, and more than one row fails the uniqueness assert.
        /// </summary>
        public QueryCondition(int iQueryConditionId, DbProvider objDbProvider)
        {
            try
            {
                AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

                // save member class DbProvider object
                m_objDbProvider = objDbProvider;

                QueryConditionAccess objQueryConditionAccess = new QueryConditionAccess(m_objDbProvider);
                DataResultTable drtQueryCondition = objQueryConditionAccess.SelectByQueryConditionId(iQueryConditionId);

                AssertHelper.AssertNotNull(drtQueryCondition, "DataResultTable drtQueryCondition");
                AssertHelper.Assert(drtQueryCondition.GetRows().Count < 2, "Query Condition id should be unique.");

                if (drtQueryCondition.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumQueryConditionNotExist);
                }

                DataResultRow drowOne = drtQueryCondition.GetRow(0);

                m_iQueryConditionId = drowOne.GetInt32(QueryConditionAccess.QueryConditionId);
                m_iRowNo = drowOne.GetInt32(QueryConditionAccess.RowNo);
                m_strAndOr = drowOne.GetString(QueryConditionAccess.AndOr);
                m_strOpenParenthesis = drowOne.GetString(QueryConditionAccess.Open_Parenthesis);
                m_iFieldId = drowOne.GetInt32(QueryConditionAccess.FieldId);
                m_strOperator = drowOne.GetString(QueryConditionAccess.Operator);
                m_strValue = drowOne.GetString(QueryConditionAccess.Value);
                m_strCloseParenthesis = drowOne.GetString(QueryConditionAccess.Close_Parenthesis);
                m_iQueryId = drowOne.GetInt32(QueryConditionAccess.QueryId);
            }
            catch (ITAException e)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
            catch (SystemException e)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Builds a condition from values already in hand, with no validation and no database
        /// access; m_iQueryId must be correct because later updates and deletes load the Query
        /// through it.
        /// </summary>
        public QueryCondition(int iQueryConditionId, int iRowNo, string strAndOr, string strOpenParenthesis, int iFieldId, string strOperator,
	        string strValue, string strCloseParenthesis, int iQueryId, DbProvider objDbProvider)
        {
            m_iQueryConditionId = iQueryConditionId;
            m_iRowNo = iRowNo;
            m_strAndOr = strAndOr;
            m_strOpenParenthesis = strOpenParenthesis;
            m_iFieldId = iFieldId;
            m_strOperator = strOperator;
            m_strValue = strValue;
            m_strCloseParenthesis = strCloseParenthesis;
            m_iQueryId = iQueryId;

            // save member class DbProvider object
            m_objDbProvider = objDbProvider;
        }
        #endregion

        /// <summary>
        /// Validates and saves new settings for this condition; row number and query id stay as
        /// they were, and the cached fields change only after the commit, so a rejected call leaves
        /// this object untouched.
        /// </summary>
        public void SetQueryConditionInfo(string strAndOr, string strOpenParenthesis, int iFieldId, string strOperator,
            string strValue, string strCloseParenthesis)
        {
            try
            {
                // Four of the strings are trimmed, so none of them may be null; strValue is left
                // as given, so spaces around a value are kept and counted by the length check.
                strAndOr = strAndOr.Trim();
                strOpenParenthesis = strOpenParenthesis.Trim();
                strOperator = strOperator.Trim();
                strCloseParenthesis = strCloseParenthesis.Trim();

                // The owning query is loaded first: MyWatch queries cannot be edited this way, and
                // a project id of 0 marks the query as global, which CheckConditionConfigure needs
                // for its @Project rule.
                Query objQuery = new Query(m_iQueryId, m_objDbProvider);
                if (objQuery.GetQueryType() == EnumQueryType.enumMyWatch)
                {
                    throw new ITAException(EnumITAException.enumQueryConfigureMyWatchFail);
                }
                bool isGlobalQuery = false;
                if (objQuery.GetProjectId() == 0)
                {
                    isGlobalQuery = true;
                }

                // The check runs inside the transaction because it reads the Field row, so the
                // field's type is read in the same RepeatableRead transaction as the update.
                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                // Check
                CheckConditionConfigure(strAndOr, strOpenParenthesis, iFieldId, strOperator,
                    strValue, strCloseParenthesis, isGlobalQuery, m_objDbProvider);

                // Update
                QueryConditionAccess objQueryConditionAccess = new QueryConditionAccess(m_objDbProvider);
                objQueryConditionAccess.Update(m_iQueryConditionId, strAndOr, strOpenParenthesis, iFieldId, strOperator,
                    strValue, strCloseParenthesis);
             
                m_objDbProvider.CommitTransaction();

                m_strAndOr = strAndOr;
                m_strOpenParenthesis = strOpenParenthesis;
                m_iFieldId = iFieldId;
                m_strOperator = strOperator;
                m_strValue = strValue;
                m_strCloseParenthesis = strCloseParenthesis;

                // Rebuilding the query text happens after the commit and any failure is swallowed,
                // so the saved condition stands even when the text is not refreshed.
                try
                {
                    objQuery.SetQueryText();
                }
                catch { }
            }
            catch (ITAException e)
            {
                // Any failure, including a validation error from CheckConditionConfigure, rolls
                // back before it is logged and rethrown unchanged.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }

        /// <summary>
        /// The default delete refuses conditions that belong to a MyWatch query.
        /// </summary>
        public void Delete()
        {
            Delete(false);
        }

        /// <summary>
        /// Passing true skips the MyWatch guard; the row is removed in a serializable transaction,
        /// and the owning query's text is then rebuilt on a best-effort basis, as in
        /// SetQueryConditionInfo.
        /// </summary>
        public void Delete(bool isDeleteMyWatch)
        {
            try
            {
                Query objQuery = new Query(m_iQueryId, m_objDbProvider);
                if (!isDeleteMyWatch && objQuery.GetQueryType() == EnumQueryType.enumMyWatch)
                {
                    throw new ITAException(EnumITAException.enumQueryConfigureMyWatchFail);
                }

                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                QueryConditionAccess objQueryConditionAccess = new QueryConditionAccess(m_objDbProvider);
                objQueryConditionAccess.Delete(m_iQueryConditionId);

                m_objDbProvider.CommitTransaction();

                try
                {
                    objQuery.SetQueryText();
                }
                catch { }
            }
            catch (ITAException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }

        public static void CheckConditionConfigure(string strAndOr, string strOpenParenthesis, int iFieldId, string strOperator,
            string strValue, string strCloseParenthesis, 
            bool isGlobalQuery, DbProvider objDbProvider)
        {
            // Loading the Field first fetches its data type, which picks the rule blocks below.
            Field objField = new Field(iFieldId, objDbProvider);

            // The length rule applies to every field type before any type-specific check; a null
            // value skips it and every parse check below, and whether null is allowed is settled
            // near the end by the operator.
            if (strValue != null)
            {
                if (!Common.CheckLenIsNotLargerThan256(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionValueLen256Error);
                }
            }

            if (objField.GetFieldDataType() == EnumFieldDataType.enumDate || objField.GetFieldDataType() == EnumFieldDataType.enumDateTime)
            {
                // Date and DateTime fields take only the six comparison operators; the error code
                // names which of the two types rejected it.
                if (strOperator != "=" && strOperator != "<>" && strOperator != ">" &&
                    strOperator != "<=" && strOperator != "<" && strOperator != ">=")
                {
                    if (objField.GetFieldDataType() == EnumFieldDataType.enumDate)
                    {
                        throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForDate);
                    }
                    else
                    {
                        throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForDateTime);
                    }
                }

                if (strValue != null)
                {
                    // Relative dates are @today-N or @today+N, with N a whole number from 1 to
                    // 10675199; for example @today-7 leaves "7" and passes, @today-0 fails the
                    // range check, and @today-x fails the parse. The prefix match is
                    // case-sensitive, so @Today-7 falls through to the date parsers below.
                    if (strValue.IndexOf("@today-") == 0)
                    {
                        string strDaysFromToday = strValue.Substring("@today-".Length);

                        int iDaysFromToday = 0;
                        try
                        {
                            iDaysFromToday = Convert.ToInt32(strDaysFromToday);
                        }
                        catch
                        {
                            if (objField.GetFieldDataType() == EnumFieldDataType.enumDate)
                            {
                                throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForDate);
                            }
                            else
                            {
                                throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForDateTime);
                            }
                        }
                        if (iDaysFromToday <= 0 || iDaysFromToday > 10675199)
                        {
                            throw new ITAException(EnumITAException.enumQueryConditionValueMinMaxForDate);
                        }
                    }
                    else if (strValue.IndexOf("@today+") == 0)
                    {
                        string strDaysFromToday = strValue.Substring("@today+".Length);

                        int iDaysFromToday = 0;
                        try
                        {
                            iDaysFromToday = Convert.ToInt32(strDaysFromToday);
                        }
                        catch
                        {
                            if (objField.GetFieldDataType() == EnumFieldDataType.enumDate)
                            {
                                throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForDate);
                            }
                            else
                            {
                                throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForDateTime);
                            }
                        }
                        if (iDaysFromToday <= 0 || iDaysFromToday > 10675199)
                        {
                            throw new ITAException(EnumITAException.enumQueryConditionValueMinMaxForDate);
                        }
                    }
                    else if (string.Compare(strValue, "@today", true) == 0)
                    {
                    }
                    else
                    {
                        try
                        {
                            // Anything else must be an absolute date: values longer than 11
                            // characters go to ParseDateTime and shorter ones to ParseDate, so
                            // "2004-3-25" (9 characters) is parsed as a date; any parse failure
                            // maps to the field type's invalid-value error.
                            DateTimeHelper objDateTimeHelper = new DateTimeHelper();
                            // "2003-3-25 10:30:20.100"
                            if (strValue.Length > 11)
                            {
                                objDateTimeHelper.ParseDateTime(strValue);
                            }
                            else
                            {
                                // "2004-3-25"
                                objDateTimeHelper.ParseDate(strValue);
                            }
                        }
                        catch
                        {
                            if (objField.GetFieldDataType() == EnumFieldDataType.enumDate)
                            {
                                throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForDate);
                            }
                            else
                            {
                                throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForDateTime);
                            }
                        }
                    }
                }
            }

            if (objField.GetFieldDataType() == EnumFieldDataType.enumInteger)
            {
                // Integer fields take the same six comparisons, and a non-null value must convert
                // with Convert.ToInt32, so "12" passes while "1.5" or "abc" is rejected.
                if (strOperator != "=" && strOperator != "<>" && strOperator != ">" &&
                    strOperator != "<=" && strOperator != "<" && strOperator != ">=")
                {
                    throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForInteger);
                }

                try
                {
                    if (strValue != null)
                    {
                        Convert.ToInt32(strValue);
                    }
                }
                catch
                {
                    throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForInteger);
                }
            }

            if (objField.GetFieldDataType() == EnumFieldDataType.enumDecimal)
            {
                // Decimal fields follow the integer rules, but the value must convert with
                // Convert.ToDecimal, which reads it in the current culture.
                if (strOperator != "=" && strOperator != "<>" && strOperator != ">" &&
                    strOperator != "<=" && strOperator != "<" && strOperator != ">=")
                {
                    throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForDecimal);
                }

                try
                {
                    if (strValue != null)
                    {
                        Convert.ToDecimal(strValue);
                    }
                }
                catch
                {
                    throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForDecimal);
                }
            }

            if (objField.GetFieldDataType() == EnumFieldDataType.enumHTML)
            {
                // HTML fields allow only Contains, in any case, and a value with an @me, @project
                // or @today token anywhere in it is refused.
                if (string.Compare(strOperator, "Contains", true) != 0)
                {
                    throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForHTML);
                }
                if (CheckContainsMe(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionHTMLValueNotContains);
                }
                if (CheckContainsProject(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionHTMLValueNotContains);
                }
                if (CheckContainsToday(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionHTMLValueNotContains);
                }
            }

            if (objField.GetFieldDataType() == EnumFieldDataType.enumPlainText)
            {
                // Plain-text fields follow the same rules as HTML, with their own error codes.
                if (string.Compare(strOperator, "Contains", true) != 0)
                {
                    throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForPlainText);
                }
                if (CheckContainsMe(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionPlainTextValueNotContains);
                }
                if (CheckContainsProject(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionPlainTextValueNotContains);
                }
                if (CheckContainsToday(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionPlainTextValueNotContains);
                }
            }

            // Extra field 2: Project
            if (iFieldId == 2)
            {
                // Field id 2 is treated as Project whatever its data type: only = and <> are
                // allowed, and @me or @today is refused, while @project tokens are allowed here.
                if (strOperator != "=" && strOperator != "<>")
                {
                    throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForProject);
                }
                if (CheckContainsMe(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionProjectValueNotContains);
                }
                if (CheckContainsToday(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionProjectValueNotContains);
                }
            }

            // Extra field 3: IssueType
            if (iFieldId == 3)
            {
                // Field id 3 (IssueType) also allows only = and <>, and refuses all three tokens,
                // reporting them with the string-value error.
                if (strOperator != "=" && strOperator != "<>")
                {
                    throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForIssueType);
                }
                if (CheckContainsMe(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionStringValueNotContains);
                }
                if (CheckContainsProject(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionStringValueNotContains);
                }
                if (CheckContainsToday(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionStringValueNotContains);
                }
            }

            if (objField.GetFieldDataType() == EnumFieldDataType.enumString)
            {
                // Ids 2 and 3 already had their own checks above; skipping them here keeps the
                // Project field free to hold @project, which the string rule would refuse.
                if (iFieldId != 2 && iFieldId != 3)
                {
                    if (strOperator != "=" && strOperator != "<>" && 
                        string.Compare(strOperator, "Contains", true) != 0)
                    {
                        throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForString);
                    }
                    if (CheckContainsMe(strValue))
                    {
                        throw new ITAException(EnumITAException.enumQueryConditionStringValueNotContains);
                    }
                    if (CheckContainsProject(strValue))
                    {
                        throw new ITAException(EnumITAException.enumQueryConditionStringValueNotContains);
                    }
                    if (CheckContainsToday(strValue))
                    {
                        throw new ITAException(EnumITAException.enumQueryConditionStringValueNotContains);
                    }
                }
            }

            if (objField.GetFieldDataType() == EnumFieldDataType.enumUser)
            {
                // User fields allow only = and <>, and may hold @me but not @project or @today.
                if (strOperator != "=" && strOperator != "<>")
                {
                    throw new ITAException(EnumITAException.enumQueryConditionOperatorInvalidForUser);
                }
                if (CheckContainsProject(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionUserValueNotContains);
                }
                if (CheckContainsToday(strValue))
                {
                    throw new ITAException(EnumITAException.enumQueryConditionUserValueNotContains);
                }
            }

            // A null value passes only with Contains, = or <>, compared case-insensitively; for
            // example a null value with > on an integer field gets past the parse check above and
            // is rejected here.
            if (strValue == null)
            {
                if (string.Compare(strOperator, "Contains", true) != 0 && 
                    string.Compare(strOperator, "=", true) != 0 &&
                    string.Compare(strOperator, "<>", true) != 0)
                {
                    throw new ITAException(EnumITAException.enumQueryConditionValueCannotBeNullWhenThisOperator);
                }
            }

            // Up to three opening brackets are allowed, written exactly as "", "(", "((" or "(((";
            // a null or padded value fails, so callers must trim first, as SetQueryConditionInfo
            // does.
            if ((strOpenParenthesis != "") && (strOpenParenthesis != "(") && (strOpenParenthesis != "((") &&
                (strOpenParenthesis != "(((")) 
            {
                throw new ITAException(EnumITAException.enumQueryConditionOpenParenthesisInvalid);
            }

            // Closing brackets follow the same rule, up to three.
            if ((strCloseParenthesis != "") && (strCloseParenthesis != ")") && (strCloseParenthesis != "))") &&
                (strCloseParenthesis != ")))"))
            {
                throw new ITAException(EnumITAException.enumQueryConditionCloseParenthesisInvalid);
            }

            // The connective must be And or Or in any case; a null one also fails, since the
            // compare treats null as less than any string.
            if ((string.Compare(strAndOr, "And", true) != 0) && (string.Compare(strAndOr, "Or", true) != 0)) 
            {
                throw new ITAException(EnumITAException.enumQueryConditionAndOrInvalid);
            }

            // On a global query the Project field may not be set to exactly @Project in any case;
            // the match is on the whole value, so this rule alone does not catch longer values
            // that hold the token.
            if (isGlobalQuery)
            {
                if (iFieldId == 2 && string.Compare(strValue, "@Project", true) == 0)
                {
                    throw new ITAException(EnumITAException.enumQueryConditionValueCannotAddProjectToGlobalQuery);
                }
            }
        }

        private static bool CheckContainsMe(string strValue)
        {
            if (strValue == null)
            {
                return false;
            }

            return Regex.IsMatch(strValue, @"\@(m|M)(e|E)");
        }

        private static bool CheckContainsProject(string strValue)
        {
            if (strValue == null)
            {
                return false;
            }

            return Regex.IsMatch(strValue, @"\@(p|P)(r|R)(o|O)(j|J)(e|E)(c|C)(t|T)");
        }

        private static bool CheckContainsToday(string strValue)
        {
            if (strValue == null)
            {
                return false;
            }

            return Regex.IsMatch(strValue, @"\@(t|T)(o|O)(d|D)(a|A)(y|Y)");
        }

        #endregion
    }
}
