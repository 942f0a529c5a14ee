/*
 * Builds the choice lists a query editor offers: And/Or connectors, runs of open and close
 * parentheses, the fields that may be filtered, sorted or added as grid columns, the comparison
 * operators for a field, and candidate values for a field. Each method builds a new StringArray or
 * FieldArray on every call. The methods that need data create business objects such as Fields,
 * Field, Query, Projects, Users and Groups on the DbProvider given to the constructor. That
 * provider is the only state shared between calls, and none of these methods closes it.
 */
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Web;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// Helper Class for Query
    /// </summary>
    public class QueryHelper
    {
        #region Members
        /// <summary>
        /// Provider handed to every business object this helper creates; it is set once in the
        /// constructor and never replaced.
        /// </summary>
        private DbProvider m_objDbProvider = null;
        #endregion


        #region constructor
        /// <summary>
        /// The provider is stored as given, with no check; each data-backed method passes it on
        /// later.
        /// </summary>
        public QueryHelper(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }
        #endregion



        #region Public Functions

        /// <summary>
        /// Get allowed values of field and/or
        /// </summary>
        /// <returns> StringArray of Allowed Values </returns>
        public StringArray GetAndOr()
        {
            // Fixed order: index 0 is "And" and index 1 is "Or".
            StringArray strRet = new StringArray();
            strRet.Add("And");
            strRet.Add("Or");
            return strRet;
        }

        /// <summary>
        /// The empty first entry means no grouping; the others allow one to three open parentheses
        /// in one condition row. GetCloseParenthesis returns the same depths at the same indexes.
        /// </summary>
        public StringArray GetOpenParenthesis()
        {
            StringArray strRet = new StringArray();
            strRet.Add("");
            strRet.Add("(");
            strRet.Add("((");
            strRet.Add("(((");
            return strRet;
        }

        /// <summary>
        /// Returns every field from GetAllFields unfiltered, unlike the sort and grid-column lists.
        /// </summary>
        public FieldArray GetFieldsWhichCanAddCondtion()
        {
            Fields objFields = new Fields(m_objDbProvider);
            return objFields.GetAllFields();
        }

        /// <summary>
        /// Sorting leaves out HTML and plain-text fields and keeps every other type in GetAllFields
        /// order; for example, an integer field is kept and an HTML field is dropped.
        /// </summary>
        public FieldArray GetFieldsWhichCanSetOrder()
        {
            FieldArray fieldArray = new FieldArray();
            Fields objFields = new Fields(m_objDbProvider);
            foreach (Field objCurrentField in objFields.GetAllFields())
            {
                if (objCurrentField.GetFieldDataType() != EnumFieldDataType.enumHTML &&
                    objCurrentField.GetFieldDataType() != EnumFieldDataType.enumPlainText)
                {
                    fieldArray.Add(objCurrentField);
                }
            }
            return fieldArray;
        }

        /// <summary>
        /// Get Fields which Can Display in Issue Grid 
        /// </summary>
        /// <param name="iQueryId">Query Information</param>
        /// <returns>FieldArray</returns>
        public FieldArray GetFieldsWhichCanDisplayInIssueGrid(int iQueryId)
        {
            // Offers only the fields that are not yet display columns of query iQueryId, so the
            // picker never proposes a column twice. The cost is fields times columns comparisons.
            FieldArray fieldArray = new FieldArray();
            Fields objFields = new Fields(m_objDbProvider);

            
            Query objQuery = new Query(iQueryId, m_objDbProvider);
            // The Query is loaded by id on the shared provider, and its current display columns
            // are read once before the loop.
            QueryDisplayColumnArray queryDisplayColumnArray = objQuery.GetQueryDisplayColumns().GetQueryDisplayColumns();

            foreach (Field objCurrentField in objFields.GetAllFields())
            {
                // The issue id field is always skipped, whether or not it is already a column.
                if (objCurrentField.GetFieldId() != (int)EnumSystemAndCommonField.enumIssueId)
                {
                    bool isInQueryDisplayColumn = false;
                    // Linear search that stops at the first column whose field id matches.
                    foreach (QueryDisplayColumn objCurrentQueryDisplayColumn in queryDisplayColumnArray)
                    {

                        if (objCurrentQueryDisplayColumn.GetFieldId() == objCurrentField.GetFieldId())
                        {
                            isInQueryDisplayColumn = true;
                            break;
                        }
                    }
                    if (!isInQueryDisplayColumn)
                    {
                        fieldArray.Add(objCurrentField);
                    }
                }

            }
            return fieldArray;
        }

        /// <summary>
        /// Mirrors GetOpenParenthesis: an empty entry first, then one to three close parentheses.
        /// </summary>
        public StringArray GetCloseParenthesis()
        {
            StringArray strRet = new StringArray();
            strRet.Add("");
            strRet.Add(")");
            strRet.Add("))");
            strRet.Add(")))");
            return strRet;
        }

        /// <summary>
        /// Branch order decides the operators. User-typed fields and the project and issue type
        /// fields get only = and &lt;&gt;; string fields also get Contains; date, datetime, decimal
        /// and integer fields get = and &lt;&gt; plus the four ordering comparisons; any other type
        /// gets only Contains. Project and issue type are matched by id in the first branch, so
        /// they get equality only whatever their data type.
        /// </summary>
        public StringArray GetOperator(int iFieldId)
        {
            StringArray strRet = new StringArray();
            // A Field is loaded from the database on each call.
            Field objField = new Field(iFieldId, m_objDbProvider);
            if (objField.GetFieldDataType() == EnumFieldDataType.enumUser ||
                 iFieldId == (int)EnumSystemAndCommonField.enumProject ||
                 iFieldId == (int)EnumSystemAndCommonField.enumIssueType
                )
            {
                strRet.Add("=");
                strRet.Add("<>");
            }
            else if (objField.GetFieldDataType() == EnumFieldDataType.enumString)
            {
                strRet.Add("=");
                strRet.Add("<>");
                strRet.Add("Contains");
            }
            else if (objField.GetFieldDataType() == EnumFieldDataType.enumDate ||
                objField.GetFieldDataType() == EnumFieldDataType.enumDateTime ||
                objField.GetFieldDataType() == EnumFieldDataType.enumDecimal ||
                objField.GetFieldDataType() == EnumFieldDataType.enumInteger)
            {
                strRet.Add("=");
                strRet.Add("<>");
                strRet.Add(">");
                strRet.Add(">=");
                strRet.Add("<");
                strRet.Add("<=");
            }
            else
            {
                strRet.Add("Contains");
            }

            return strRet;
        }

        /// <summary>
        /// Get allowed values of field
        /// </summary>
        /// <param name="iFieldId">field id</param>
        /// <param name="isGlobal">is global query or not</param>
        /// <returns> StringArray of Allowed Values </returns>
        public StringArray GetAllowedValues(int iFieldId, bool isGlobal)
        {
            // Branches are tried in this order: project id, issue type id, assigned-to or
            // user-defined user fields, system or common user fields, strings, then date and
            // datetime. Any other field, such as an integer field, returns an empty list.
            StringArray allowedValues = new StringArray();
            Field objField = new Field(iFieldId, m_objDbProvider);

            // project field 
            if (iFieldId == (int)EnumSystemAndCommonField.enumProject)
            {
                // The "@project" token is offered only for non-global queries and is placed ahead
                // of the project names.
                if (!isGlobal)
                {
                    allowedValues.Add("@project");
                }
                Projects objProjects = new Projects(m_objDbProvider);
                foreach (Project objCurrentProject in objProjects.GetAllProjects())
                {
                    // Inactive projects are left out of the list.
                    if (objCurrentProject.GetIsActive())
                    {
                        allowedValues.Add(objCurrentProject.GetName());
                    }
                }
            }

            // issue type field
            else if (iFieldId == (int)EnumSystemAndCommonField.enumIssueType)
            {
                DistinctIssueTypeNamePopulate objDistinctIssueTypeNamePopulate = new DistinctIssueTypeNamePopulate(m_objDbProvider);
                System.Collections.ArrayList issueTypeNameArray = objDistinctIssueTypeNamePopulate.GetDistinctIssueTypeName();
                for (int i = 0; i < issueTypeNameArray.Count; i++)
                {
                    allowedValues.Add(issueTypeNameArray[i].ToString());
                }
            }
            else if (iFieldId == (int)EnumSystemAndCommonField.enumAssignedTo || (objField.GetFieldCategory() == EnumFieldCategory.enumUserDefined && objField.GetFieldDataType() == EnumFieldDataType.enumUser))
            {
                // "@me" comes first, then every user name, then every group name. Nothing removes
                // duplicates, so a user and a group with the same name both appear.
                allowedValues.Add("@me");
                Users objUsers = new Users(m_objDbProvider);

                foreach (User objCurrentUser in objUsers.GetAllUsers())
                {
                    allowedValues.Add(objCurrentUser.GetUserName());
                }

                Groups objGroups = new Groups(m_objDbProvider);
                foreach (Group objCurrentGroup in objGroups.GetAllGroups())
                {
                    allowedValues.Add(objCurrentGroup.GetName());
                }
            }
            else if ((objField.GetFieldDataType() == EnumFieldDataType.enumUser && objField.GetFieldCategory() == EnumFieldCategory.enumSystem) ||
                       (objField.GetFieldCategory() == EnumFieldCategory.enumCommon && objField.GetFieldDataType() == EnumFieldDataType.enumUser))
            {
                // System and common user fields get "@me" and the user names, but no groups.
                allowedValues.Add("@me");
                // other user fields, including our system user fields and common user fields.  
                Users objUsers = new Users(m_objDbProvider);

                foreach (User objCurrentUser in objUsers.GetAllUsers())
                {
                    allowedValues.Add(objCurrentUser.GetUserName());
                }
            }


            // string field
            else if (objField.GetFieldDataType() == EnumFieldDataType.enumString)
            {
                // String fields take their candidates from ConditionAllowedValuePopulate for this
                // field id; each entry is converted with ToString.
                ConditionAllowedValuePopulate conditionAllowedValuePopulate = new ConditionAllowedValuePopulate(m_objDbProvider);
                System.Collections.ArrayList allowedValueArray = conditionAllowedValuePopulate.GetAllowedValueOfField(iFieldId);
                for (int i = 0; i < allowedValueArray.Count; i++)
                {
                    allowedValues.Add(allowedValueArray[i].ToString());
                }
            }

            // date/time field
            else if (objField.GetFieldDataType() == EnumFieldDataType.enumDate ||
                objField.GetFieldDataType() == EnumFieldDataType.enumDateTime)
            {
                // Seven relative date tokens in a fixed order: "@today", then the three minus
                // offsets, then the three plus offsets.
                allowedValues.Add("@today");
                allowedValues.Add("@today-1");
                allowedValues.Add("@today-7");
                allowedValues.Add("@today-30");

                allowedValues.Add("@today+1");
                allowedValues.Add("@today+7");
                allowedValues.Add("@today+30");
            }


            // id field no need append values

            return allowedValues;
        }
        /// <summary>
        /// Get allowed values of field
        /// </summary>
        /// <param name="iFieldId">field id</param>
        /// <returns> StringArray of Allowed Values </returns>
        public StringArray GetAllowedValuesWithoutParam(int iFieldId)
        {
            // Uses the same branch order as GetAllowedValues but adds no placeholder tokens: there
            // is no "@project" or "@me", and date fields return an empty list. The result holds
            // only concrete project, issue type, user, group or string values.
            StringArray allowedValues = new StringArray();
            Field objField = new Field(iFieldId, m_objDbProvider);

            // project field 
            if (iFieldId == (int)EnumSystemAndCommonField.enumProject)
            {
                
                Projects objProjects = new Projects(m_objDbProvider);
                foreach (Project objCurrentProject in objProjects.GetAllProjects())
                {
                    if (objCurrentProject.GetIsActive())
                    {
                        allowedValues.Add(objCurrentProject.GetName());
                    }
                }
            }

            // issue type field
            else if (iFieldId == (int)EnumSystemAndCommonField.enumIssueType)
            {
                DistinctIssueTypeNamePopulate objDistinctIssueTypeNamePopulate = new DistinctIssueTypeNamePopulate(m_objDbProvider);
                System.Collections.ArrayList issueTypeNameArray = objDistinctIssueTypeNamePopulate.GetDistinctIssueTypeName();
                for (int i = 0; i < issueTypeNameArray.Count; i++)
                {
                    allowedValues.Add(issueTypeNameArray[i].ToString());
                }
            }
            else if (iFieldId == (int)EnumSystemAndCommonField.enumAssignedTo || (objField.GetFieldCategory() == EnumFieldCategory.enumUserDefined && objField.GetFieldDataType() == EnumFieldDataType.enumUser))
            {
                // Assigned-to and user-defined user fields list users first, then groups, as in
                // GetAllowedValues.
                Users objUsers = new Users(m_objDbProvider);

                foreach (User objCurrentUser in objUsers.GetAllUsers())
                {
                    allowedValues.Add(objCurrentUser.GetUserName());
                }

                Groups objGroups = new Groups(m_objDbProvider);
                foreach (Group objCurrentGroup in objGroups.GetAllGroups())
                {
                    allowedValues.Add(objCurrentGroup.GetName());
                }
            }
            else if ((objField.GetFieldDataType() == EnumFieldDataType.enumUser && objField.GetFieldCategory() == EnumFieldCategory.enumSystem) ||
                       (objField.GetFieldCategory() == EnumFieldCategory.enumCommon && objField.GetFieldDataType() == EnumFieldDataType.enumUser))
            {
                // other user fields, including our system user fields and common user fields.  
                Users objUsers = new Users(m_objDbProvider);

                foreach (User objCurrentUser in objUsers.GetAllUsers())
                {
                    allowedValues.Add(objCurrentUser.GetUserName());
                }
            }


            // string field
            else if (objField.GetFieldDataType() == EnumFieldDataType.enumString)
            {
                ConditionAllowedValuePopulate conditionAllowedValuePopulate = new ConditionAllowedValuePopulate(m_objDbProvider);
                System.Collections.ArrayList allowedValueArray = conditionAllowedValuePopulate.GetAllowedValueOfField(iFieldId);
                for (int i = 0; i < allowedValueArray.Count; i++)
                {
                    allowedValues.Add(allowedValueArray[i].ToString());
                }
            }

            // date/time field
            else if (objField.GetFieldDataType() == EnumFieldDataType.enumDate ||
                objField.GetFieldDataType() == EnumFieldDataType.enumDateTime)
            {
            }


            // id field no need append values

            return allowedValues;
        }
        #endregion

    }
}
