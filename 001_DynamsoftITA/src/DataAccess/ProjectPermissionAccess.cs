/*
 * Reads and writes rows of ITA_ProjectPermission, each of which gives a Permission value to one
 * user (IsUser = 1) or one group (IsUser = 0) in one project. Each read builds a WHERE string from
 * its int arguments and hands it to GetSelectStatement, or to GetCheckStatement for the bitwise
 * check, then runs the statement through the DbProvider given to the constructor. Writes build
 * Add, Update or Delete statements on the same table, and Insert first asks SequenceAccess for the
 * next id and returns it.
 */
using System.Text;

using Dynamsoft.ITA.Framework;
namespace Dynamsoft.ITA.DataAccess
{
    public class ProjectPermissionAccess
    {
        /// <summary>
        /// Column names reused as SELECT aliases, insert parameter names and update or delete
        /// conditions; the WHERE strings in the select methods spell the same names literally, so a
        /// renamed column must change in both places.
        /// </summary>
        public static string ProjectPermissionId = "ProjectPermissionId";
        public static string Permission = "Permission";
        public static string UserOrGroupId = "UserOrGroupId";
        public static string IsUser = "IsUser";
        public static string ProjectId = "ProjectId";


        /// <summary>
        /// Every query and change in this class goes through this provider, and Insert also passes
        /// it to SequenceAccess.
        /// </summary>
        private DbProvider m_objDbProvider;

        public DbProvider GetDbProvider()
        {
            return this.m_objDbProvider;
        }

        public ProjectPermissionAccess(DbProvider objDbProvider)
        {
            this.m_objDbProvider = objDbProvider;
        }

        public DataResultTable SelectByProjectPermissionId(int iProjectPermissionId)
        {
            SqlStatement objSqlStatement = GetSelectStatement(" Where ProjectPermissionId = " + iProjectPermissionId);

            // Return Record
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// IsUser = 1 keeps only the user's direct rows; grants that reach the user through a group
        /// come from GetUserPermissions instead.
        /// </summary>
        public DataResultTable SelectByUserId(int iUserId, int iProjectId)
        {
            SqlStatement objSqlStatement = GetSelectStatement(" Where IsUser = 1 And  UserOrGroupId = " + iUserId +
                " And ProjectId = " + iProjectId);

            // Return Record
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// Same filter as SelectByUserId with IsUser = 0, so UserOrGroupId is read as a group id.
        /// </summary>
        public DataResultTable SelectByGroupId(int iGroupId, int iProjectId)
        {
            SqlStatement objSqlStatement = GetSelectStatement(" Where IsUser = 0 And  UserOrGroupId = " + iGroupId +
                " And ProjectId = " + iProjectId);

            // Return Record
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable GetUserList(int iProjectId)
        {
            SqlStatement objSqlStatement = GetSelectStatement(" Where IsUser = 1 And ProjectId = " + iProjectId
                );

            // Return Record
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable GetGroupList(int iProjectId)
        {
            SqlStatement objSqlStatement = GetSelectStatement(" Where IsUser = 0 And ProjectId = " + iProjectId
                );

            // Return Record
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// Returns user and group rows of the project alike, with no lookup of group membership.
        /// </summary>
        public DataResultTable GetList(int iProjectId)
        {
            SqlStatement objSqlStatement = GetSelectStatement(" Where ProjectId = " + iProjectId
                );

            // Return Record
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable GetUserPermissions(int iUserId, int iProjectId)
        {
            // A user's grants come from three OR'd branches, each with its own ProjectId test so
            // no other project's rows slip in: rows for the user itself, rows for every
            // ParentGroupId listed for the user in ITA_UsersInGroup, and rows for the group named
            // 'Everyone'. For user 7 in project 3, a row for group 12 counts when ITA_UsersInGroup
            // holds UserOrGroupId 7 with ParentGroupId 12. Each grant comes back as its own row;
            // Permission values are not merged.
            string sqlJoinFilter = " Where (UserOrGroupId =" +  iUserId + " AND IsUser = 1 AND ProjectId = " + iProjectId + 
                ")" + " OR (UserOrGroupId IN (SELECT ParentGroupId FROM ITA_UsersInGroup WHERE UserOrGroupId =" + iUserId + 
                ") AND IsUser = 0 AND ProjectId =" + iProjectId + ")" + 
                " OR (UserOrGroupId IN (SELECT GroupId FROM ITA_Groups WHERE Name = 'Everyone') AND IsUser = 0 AND ProjectId = " +
                (iProjectId ) + ")";
            SqlStatement objSqlStatement = GetSelectStatement(sqlJoinFilter);

            // Return Record
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable CheckUserPermission(int iUserId, int iPermission, int iProjectId)
        {
            // Same three-branch filter as GetUserPermissions, but each row's Permission holds
            // iPermission ANDed with the stored value. With iPermission 4, a stored 6 gives 4 and
            // a stored 3 gives 0, so the caller must look for any non-zero row.
            string sqlJoinFilter = "Where (UserOrGroupId =" + iUserId + " AND IsUser = 1 AND ProjectId =" + iProjectId + 
                ")" +  " OR (UserOrGroupId IN (SELECT ParentGroupId FROM ITA_UsersInGroup WHERE UserOrGroupId =" + iUserId + 
                ") AND IsUser = 0 AND ProjectId =" + iProjectId + ")" + 
                " OR (UserOrGroupId IN (SELECT GroupId FROM ITA_Groups WHERE Name = 'Everyone') AND IsUser = 0 AND ProjectId = " +
                iProjectId  + ")";
            SqlStatement objSqlStatement = GetCheckStatement(iPermission, sqlJoinFilter);

            // Return Record
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public int Insert(int iPermission, int iUserOrGroupId, bool isUser, int iProjectId)
        {
            // The id is taken before the row is added and written explicitly as
            // ProjectPermissionId, then returned so the caller can refer to the new row.
            int iProjectPermissionId = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

            AddStatement objAddStatement = new AddStatement();
            objAddStatement.SetTableName(GetTableName());

            objAddStatement.AddDbParameter(new DbParameter(ProjectPermissionId, iProjectPermissionId));
            objAddStatement.AddDbParameter(new DbParameter(Permission, iPermission));
            objAddStatement.AddDbParameter(new DbParameter(UserOrGroupId, iUserOrGroupId));
            objAddStatement.AddDbParameter(new DbParameter(IsUser, isUser));
            objAddStatement.AddDbParameter(new DbParameter(ProjectId, iProjectId));

            this.m_objDbProvider.Add(objAddStatement);

            return iProjectPermissionId;
        }

        public void UpdateProjectPermission(int iProjectPermissionId, int iPermission
            )
        {
            // Only Permission changes; the user or group, the IsUser flag and the project of the
            // row stay as they were.
            UpdateStatement objUpdatestatement = new UpdateStatement();
            objUpdatestatement.SetTableName(GetTableName());
            objUpdatestatement.SetCondition(ProjectPermissionId + " = " + iProjectPermissionId);
            objUpdatestatement.AddDbParameter(new DbParameter(Permission, iPermission));

            this.m_objDbProvider.Update(objUpdatestatement);
        }

        public void Delete(int iProjectPermissionId)
        {
            DeleteStatement objDeletestatement = new DeleteStatement();
            objDeletestatement.SetTableName(GetTableName());
            objDeletestatement.SetCondition(ProjectPermissionId + " = " + iProjectPermissionId);

            this.m_objDbProvider.Delete(objDeletestatement);
        }

        public void DeleteUserPermissionInProject(int iUserId, int iProjectId)
        {
            // Removes only the user's direct rows in the project; rows of groups the user belongs
            // to are left in place.
            DeleteStatement objDeletestatement = new DeleteStatement();
            objDeletestatement.SetTableName(GetTableName());
            objDeletestatement.SetCondition(IsUser + " = 1 And " + UserOrGroupId + " = " + iUserId +
                " And " + ProjectId + " = " + iProjectId);

            this.m_objDbProvider.Delete(objDeletestatement);
        }

        public void DeleteGroupPermissionInProject(int iGroupId, int iProjectId)
        {
            // Removes the group's own rows in the project, leaving the rows of its members.
            DeleteStatement objDeletestatement = new DeleteStatement();
            objDeletestatement.SetTableName(GetTableName());
            objDeletestatement.SetCondition(IsUser + " = 0 And " + UserOrGroupId + " = " + iGroupId +
                " And " + ProjectId + " = " + iProjectId);

            this.m_objDbProvider.Delete(objDeletestatement);
        }


        public void DeletePermissionInProject(int iProjectId)
        {
            DeleteStatement objDeletestatement = new DeleteStatement();
            objDeletestatement.SetTableName(GetTableName());
            objDeletestatement.SetCondition(ProjectId + " = " + iProjectId);


            this.m_objDbProvider.Delete(objDeletestatement);
        }

        public static string GetTableName()
        {
            return "ITA_ProjectPermission";
        }
      
        private SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            // Each column is qualified with the table name and aliased to its bare name, so
            // readers can use the static field names as keys. sqlJoinFilter follows FROM and a
            // space, so it must be empty or start with Where, e.g. " Where ProjectId = 3".
            StringBuilder objCommandString = new StringBuilder("SELECT ");

            objCommandString.AppendFormat("{0}.{1} AS {1},", GetTableName(), ProjectPermissionId);

            objCommandString.AppendFormat("{0}.{1} AS {1},", GetTableName(), Permission);

            objCommandString.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserOrGroupId);

            objCommandString.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsUser);

            objCommandString.AppendFormat("{0}.{1} AS {1}", GetTableName(), ProjectId);

            objCommandString.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            SqlStatement objSqlStatement = new SqlStatement(objCommandString);

            return objSqlStatement;
        }

        private SqlStatement GetCheckStatement(int iProjectPermission, string sqlJoinFilter)
        {
            // Builds e.g. SELECT 4 & ITA_ProjectPermission.Permission AS Permission FROM
            // ITA_ProjectPermission Where ..., one masked value per matching row.
            StringBuilder objCommandString = new StringBuilder("SELECT ");
            objCommandString.AppendFormat("{0} & {1}.{2} AS {2} ", iProjectPermission, GetTableName(), Permission);

            objCommandString.AppendFormat(" FROM {0} {1} ", GetTableName(), sqlJoinFilter);

            SqlStatement objSqlStatement = new SqlStatement(objCommandString);

            return objSqlStatement;
        }

    }
}
