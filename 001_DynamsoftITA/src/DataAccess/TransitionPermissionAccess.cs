/*
 * Reads and writes rows of the ITA_TransitionPermission table, each linking a transition to either
 * a user or a group through the IsUser flag and UserOrGroupId. The simple lookups share
 * GetSelectStatement, which lists the four columns and appends the caller's Where clause.
 * SelectByUserId writes its own query that also follows group membership. Insert and Delete pass
 * statement objects to the DbProvider given to the constructor.
 */
using System;
using Dynamsoft.ITA.Framework;
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
    public class TransitionPermissionAccess
    {
        #region Private Data Member
        private DbProvider m_objDbProvider;

        #endregion
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        #region Constructor
        public TransitionPermissionAccess(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }
        #endregion

        /// <summary>
        /// IsUser = 0 limits the match to group rows, so a user whose id equals iGroupId is not
        /// returned; for group 4 and transition 9 the filter reads Where IsUser = 0 and
        /// UserOrGroupId = 4 and TransitionId =9.
        /// </summary>
        public DataResultTable SelectByGroupId(int iGroupId, int iTransitionId)
        {
            SqlStatement sqlStr = this.GetSelectStatement(" Where " + IsUser 
                + " = 0 and " + UserOrGroupId + " = " + iGroupId + " and "+ TransitionId+" =" + iTransitionId);

            return m_objDbProvider.SelectTable(sqlStr);
        }

        public DataResultTable SelectByUserId(int iUserId, int iTransitionId)
        {
            // Returns only the TransitionPermissionId column. There is one row for each permission
            // on the transition that either names the user directly (IsUser = 1) or names a group
            // (IsUser = 0). For a group, ITA_UsersInGroup must list the user as a direct member
            // and the group must have a row in ITA_Groups. Membership is checked one level deep
            // only, so a group that contains the user's group does not match.
            string sqlStr = @"SELECT TransitionPermissionId " +
                "from ITA_TransitionPermission where (" +
                "TransitionId = "+iTransitionId+" and ((IsUser = 1 and UserOrGroupId = " + iUserId +
                " ) OR ( IsUser = 0 and exists " +
                "(SELECT ITA_UsersInGroup.ParentGroupId FROM ITA_UsersInGroup,ITA_Groups " +
                "WHERE ITA_TransitionPermission.UserOrGroupId = ITA_UsersInGroup.ParentGroupId " +
                "AND (ITA_UsersInGroup.IsUser = 1 " +
                    "AND ITA_UsersInGroup.UserOrGroupId = " + iUserId + ") " +
                    "AND ITA_UsersInGroup.ParentGroupId = ITA_Groups.GroupId))))";
            SqlStatement objSqlStatement = new SqlStatement(sqlStr);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectById(int iTransitionPermissionId)
        {
            SqlStatement sqlStr = this.GetSelectStatement(" Where " + TransitionPermissionId + " = " + iTransitionPermissionId);

            return m_objDbProvider.SelectTable(sqlStr);
        }

        public DataResultTable GetList(int iTransitionId)
        {
            SqlStatement sqlStr = this.GetSelectStatement(" Where " + TransitionId + " = " + iTransitionId);

            return m_objDbProvider.SelectTable(sqlStr);
        }

        public int Insert(int iTransitionId, int iUserOrGroupId, bool isUser)
        {
            // The key comes from SequenceAccess for this table before the row is written, and the
            // same value is returned so callers can refer to the new permission.
            int iNew_Id = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

            AddStatement add = new AddStatement();
            add.SetTableName(GetTableName());
            add.AddDbParameter(new DbParameter(TransitionPermissionId, iNew_Id));
            add.AddDbParameter(new DbParameter(TransitionId, iTransitionId));
            add.AddDbParameter(new DbParameter(UserOrGroupId, iUserOrGroupId));
            add.AddDbParameter(new DbParameter(IsUser, isUser));

            m_objDbProvider.Add(add);

            return iNew_Id;
        }


        public void Delete(int iTransitionPermissionId)
        {
            DeleteStatement del = new DeleteStatement();
            del.SetTableName(GetTableName());
            del.SetCondition((TransitionPermissionId + " = " + iTransitionPermissionId));

            m_objDbProvider.Delete(del);
        }


        public static string GetTableName()
        {
            return "ITA_TransitionPermission";
        }


        private SqlStatement GetSelectStatement(String sqlJoinFilter)
        {
            StringBuilder sb = new StringBuilder("SELECT ");

            // Each column is qualified by the table and aliased to its bare name, as in
            // ITA_TransitionPermission.TransitionPermissionId AS TransitionPermissionId; the last
            // column has no trailing comma, so the FROM clause can follow directly.
            sb.AppendFormat("{0}.{1} AS {1},", GetTableName(), TransitionPermissionId);
            sb.AppendFormat("{0}.{1} AS {1},", GetTableName(), TransitionId);
            sb.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserOrGroupId);
            sb.AppendFormat("{0}.{1} AS {1}", GetTableName(), IsUser);


            // The filter is appended unchanged after the table name, so an empty filter selects
            // every row.
            sb.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            SqlStatement sqlStr = new SqlStatement(sb);
            return sqlStr;
        }


        public static string TransitionPermissionId = "TransitionPermissionId";
        public static string TransitionId = "TransitionId";
        public static string UserOrGroupId = "UserOrGroupId";
        public static string IsUser = "IsUser";

    }
}
