/*
 * Reads and writes the project table, whose rows are projects or templates told apart by the
 * IsTemplate flag, through a DbProvider passed to the constructor. Most lookups go through
 * GetSelectStatement, which selects the five columns aliased to their bare names and appends
 * caller-built WHERE and ORDER BY text. Some filters carry {0} and {1} placeholders paired with
 * DbParameters added right after, while the permission queries embed their numbers directly in the
 * text. Insert takes its new id from SequenceAccess before adding the row and returns that id to
 * the caller.
 */
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    public class ProjectOrTemplateAccess
    {
        /// <summary>
        /// Column names of the table; the property names differ from the column names they hold, so
        /// queries written as raw text use the column names.
        /// </summary>
        public static string ProjectOrTemplateId = "ProjectId";
        public static string Name = "ProjectName";
        public static string Description = "Description";
        public static string IsActive = "IsActive";
        public static string IsTemplate = "IsTemplate";

        private DbProvider m_objDbProvider;

        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        public ProjectOrTemplateAccess(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }
        public DataResultTable SelectByProjectOrTemplateId(int iProjectOrTemplateId)
        {
            string strJoinFilter =
                " WHERE " +
                ProjectOrTemplateId +
                " = " +
                iProjectOrTemplateId;

            SqlStatement objSqlStatement = GetSelectStatement(strJoinFilter);

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// The placeholders are paired with the parameters added below, name first and flag second,
        /// so a project and a template may share a name and still be told apart.
        /// </summary>
        public DataResultTable SelectByProjectOrTemplateName(string strName, bool isTemplate)
        {
            string strJoinFilter =
                " WHERE " +
                Name +
                "={0}  AND " +
                IsTemplate +
                "={1} ";

            SqlStatement objSqlStatement = GetSelectStatement(strJoinFilter);
            objSqlStatement.AddDbParameter(new DbParameter(Name, strName));
            objSqlStatement.AddDbParameter(new DbParameter(IsTemplate, isTemplate));

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// Returns active projects, excluding templates, where the user holds every bit of
        /// iPermission through a direct grant, through a group listed as a direct parent of the
        /// user, or through the group named Everyone. The test "Permission &amp; p = p" needs all
        /// bits of p: with p = 6, stored permissions 6 and 7 match but 4 does not. AND binds
        /// tighter than OR, so the three grant kinds form three separate alternatives inside the
        /// subquery.
        /// </summary>
        public DataResultTable SelectProjectsUserHasPermission(int iUserId, int iPermission)
        {
            string strJoinFilter = " WHERE IsActive = 1 AND IsTemplate = 0 AND ProjectId IN " +
                                "(SELECT ProjectId FROM ITA_ProjectPermission " +
                                " WHERE UserOrGroupId =" + iUserId + " AND IsUser = 1 AND Permission & " + iPermission + " =" + iPermission;
            strJoinFilter += " OR UserOrGroupId IN (SELECT ParentGroupId FROM ITA_UsersInGroup WHERE UserOrGroupId =" + iUserId +
                ") AND IsUser = 0 AND Permission & " + iPermission + " = " + iPermission;
            // This closing parenthesis ends the IN subquery, so the ORDER BY that follows applies
            // to the outer project select.
            strJoinFilter += " OR UserOrGroupId IN (SELECT GroupId FROM ITA_Groups WHERE Name = 'Everyone') AND IsUser = 0 AND Permission & " + iPermission + " = " + iPermission + ")";
            strJoinFilter += " ORDER BY ProjectName";
            SqlStatement objSqlStatement = GetSelectStatement(strJoinFilter);

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// Like SelectProjectsUserHasPermission, but a grant qualifies when it holds all bits of
        /// either mask. With masks 1 and 4, stored permissions 5 and 4 match while 2 matches
        /// neither.
        /// </summary>
        public DataResultTable SelectProjectsUserHasPermissions(int iUserId, int iPermission1, int iPermission2)
        {
            string strJoinFilter = " WHERE IsActive = 1 AND IsTemplate = 0 AND ProjectId IN " +
                      "(SELECT ProjectId FROM ITA_ProjectPermission " +
                      " WHERE UserOrGroupId =" + iUserId + " AND IsUser = 1 AND ( Permission & " + iPermission1 + " =" + iPermission1 +
                      " OR Permission & " + iPermission2 + " =" + iPermission2 + ")";
            strJoinFilter += " OR UserOrGroupId IN (SELECT ParentGroupId FROM ITA_UsersInGroup WHERE UserOrGroupId =" + iUserId +
                ") AND IsUser = 0 AND ( Permission & " + iPermission1 + " = " + iPermission1 +
                " OR Permission & " + iPermission2 + " =" + iPermission2 + ")";
            strJoinFilter += " OR UserOrGroupId IN (SELECT GroupId FROM ITA_Groups WHERE Name = 'Everyone') AND IsUser = 0 AND (Permission & " + iPermission1 + " = " + iPermission1 +
                " OR Permission & " + iPermission2 + " =" + iPermission2 + "))";
            strJoinFilter += " ORDER BY ProjectName";
            SqlStatement objSqlStatement = GetSelectStatement(strJoinFilter);

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// The id is fetched from the sequence before the row is added, so it is known to the
        /// caller without a read back. Name is bound as NVarChar 256 and Description as NVarChar
        /// 512.
        /// </summary>
        public int Insert(bool isTemplate, string strName, string strDescription, bool isActive)
        {
            int iId = SequenceAccess.GetNextId(
                GetTableName(),
                m_objDbProvider);

            AddStatement objAddStatement = new AddStatement();
            objAddStatement.SetTableName(GetTableName());
            objAddStatement.AddDbParameter(new DbParameter(ProjectOrTemplateId, iId));
            objAddStatement.AddDbParameter(new DbParameter(IsTemplate, isTemplate));
            objAddStatement.AddDbParameter(new DbParameter(Name, DBTYPE.NVarChar, 256, strName));
            objAddStatement.AddDbParameter(new DbParameter(Description, DBTYPE.NVarChar, 512, strDescription));
            objAddStatement.AddDbParameter(new DbParameter(IsActive, isActive));

            m_objDbProvider.Add(objAddStatement);

            return iId;
        }

        /// <summary>
        /// Changes name and description only; IsActive keeps its stored value, unlike the overload
        /// below.
        /// </summary>
        public void Update(int iProjectOrTemplateId, string strName, string strDescription)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(
                ProjectOrTemplateId + " = " + iProjectOrTemplateId);
            objUpdateStatement.AddDbParameter(new DbParameter(Name, DBTYPE.NVarChar, 256, strName));
            objUpdateStatement.AddDbParameter(new DbParameter(Description, DBTYPE.NVarChar, 512, strDescription));

            m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary>
        /// Same as the overload above, but also writes the IsActive flag.
        /// </summary>
        public void Update(int iProjectOrTemplateId, string strName, string strDescription, bool isActive)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(
                ProjectOrTemplateId + " = " + iProjectOrTemplateId);
            objUpdateStatement.AddDbParameter(new DbParameter(Name, DBTYPE.NVarChar, 256, strName));
            objUpdateStatement.AddDbParameter(new DbParameter(Description, DBTYPE.NVarChar, 512, strDescription));
            objUpdateStatement.AddDbParameter(new DbParameter(IsActive, isActive));

            m_objDbProvider.Update(objUpdateStatement);
        }


        /// <summary>
        /// Removes the single row with this id, whether it is a project or a template.
        /// </summary>
        public void Delete(int iProjectOrTemplateId)
        {
            DeleteStatement objDeleteStatement = new DeleteStatement();
            objDeleteStatement.SetTableName(GetTableName());
            objDeleteStatement.SetCondition(
                ProjectOrTemplateId + " = " + iProjectOrTemplateId);

            m_objDbProvider.Delete(objDeleteStatement);
        }

        /// <summary>
        /// Lists either templates or projects, depending on the flag, sorted by name.
        /// </summary>
        public DataResultTable GetList(bool isTemplate)
        {
            string strFilter =
                " WHERE " + IsTemplate + "={0} " +
                " ORDER BY " + Name;

            SqlStatement objSqlStatement = GetSelectStatement(strFilter);
            objSqlStatement.AddDbParameter(new DbParameter(IsTemplate, isTemplate));

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// Returns every row, projects and templates alike, sorted by name, since the filter text
        /// holds only an ORDER BY.
        /// </summary>
        public DataResultTable GetProjectAndTemplateList()
        {
            string strFilter = " ORDER BY " + Name;
            SqlStatement objSqlStatement = GetSelectStatement(strFilter);

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// Finds non-template projects with at least one issue type whose field configuration,
        /// recorded as coming from an issue type, contains the field. DISTINCT keeps a project to
        /// one row when several of its issue types hold the field.
        /// </summary>
        public DataResultTable GetProjectsTheFieldIn(int iFieldId)
        {
            StringBuilder strSelectFilter = new StringBuilder("SELECT DISTINCT ");

            strSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), ProjectOrTemplateAccess.ProjectOrTemplateId);
            strSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), ProjectOrTemplateAccess.Name);
            strSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), ProjectOrTemplateAccess.Description);
            strSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), ProjectOrTemplateAccess.IsActive);
            strSelectFilter.AppendFormat("{0}.{1} AS {1} ", GetTableName(), ProjectOrTemplateAccess.IsTemplate);
            strSelectFilter.AppendFormat(" FROM {0} JOIN {1} ", GetTableName(), IssueTypeAccess.GetTableName());
            strSelectFilter.AppendFormat(" ON {0}.{1} = {2}.{3} ", GetTableName(), ProjectOrTemplateAccess.ProjectOrTemplateId, IssueTypeAccess.GetTableName(), IssueTypeAccess.ProjectOrTemplateId);
            strSelectFilter.AppendFormat(" JOIN {0} ", FieldConfigurationAccess.GetTableName());
            strSelectFilter.AppendFormat(" ON {0}.{1} = {2}.{3} ", FieldConfigurationAccess.GetTableName(), FieldConfigurationAccess.IssueTypeId, IssueTypeAccess.GetTableName(), IssueTypeAccess.IssueTypeId);
            strSelectFilter.AppendFormat(" WHERE {0}.{1} = 0 ", GetTableName(), ProjectOrTemplateAccess.IsTemplate);
            strSelectFilter.AppendFormat(" AND {0}.{1} = {2} ", FieldConfigurationAccess.GetTableName(), FieldConfigurationAccess.FromType, (int)EnumFieldsConfigurationFromType.enumIssueType);
            strSelectFilter.AppendFormat(" AND {0}.{1} = {2} ", FieldConfigurationAccess.GetTableName(), FieldConfigurationAccess.FieldId, iFieldId);

            SqlStatement objSqlAccessor = new SqlStatement(strSelectFilter.ToString());
            
            return m_objDbProvider.SelectTable(objSqlAccessor);
        }

        public static string GetTableName()
        {
            return "ITA_Project";
        }

        /// <summary>
        /// Callers supply everything after the table name, so the text must start with a space and
        /// may hold WHERE and ORDER BY clauses, or only an ORDER BY.
        /// </summary>
        private SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            StringBuilder sbSelectFilter = new StringBuilder("SELECT ");
            sbSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), ProjectOrTemplateId);
            sbSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), Name);
            sbSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), Description);
            sbSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsActive);
            sbSelectFilter.AppendFormat("{0}.{1} AS {1} ", GetTableName(), IsTemplate);

            sbSelectFilter.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            SqlStatement objSqlStatement = new SqlStatement(sbSelectFilter);

            return objSqlStatement;
        }
    }
}
