/*
 * Manages group membership rows in the ITA_UsersInGroup table, each pairing a member id in
 * UserOrGroupId with a ParentGroupId and an IsUser flag. Selects share one four-column SELECT from
 * GetSelectStatement, followed by caller-supplied join or WHERE text, and deletes build
 * DeleteStatement conditions on the same columns, all run through the DbProvider given to the
 * constructor.
 */
using System;
using System.Text;

using Dynamsoft.ITA.Framework;


namespace Dynamsoft.ITA.DataAccess
{
	public class UserInGroupAccess
	{
		private DbProvider m_objDbProvider;

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public UserInGroupAccess(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}


		public DataResultTable SelectByUserInGroupId(int iUserInGroupId)
		{
			SqlStatement sqlSelect = (SqlStatement)GetSelectStatement(" WHERE UsersInGroupId = " 
				+ iUserInGroupId);
			return m_objDbProvider.SelectTable(sqlSelect);
		}
		public DataResultTable SelectByUserIdAndGroupId(int iUserId, int iGroupId)
		{
			SqlStatement sqlSelect = (SqlStatement)GetSelectStatement(" WHERE UserOrGroupId = " 
				+ iUserId +" AND ParentGroupId = "+iGroupId);
			return m_objDbProvider.SelectTable(sqlSelect);
		}

		public DataResultTable GetAllGroupMembersList(int iGroupId)
		{
			// The inner join to ITA_Users drops members whose user row has bDeleted set or is
			// absent; it must come before WHERE because the filter text is placed right after the
			// table name.
			string sqlJoin=" JOIN ITA_Users ON ITA_Users.UserId = ITA_UsersInGroup.UserOrGroupId AND ITA_Users.bDeleted =0";
			SqlStatement sqlSelect = (SqlStatement)GetSelectStatement(sqlJoin+" WHERE ParentGroupId = " + iGroupId);
			return m_objDbProvider.SelectTable(sqlSelect);
		}

		public void DeleteAllGroupMembers(int iGroupId)
		{
			DeleteStatement sqlDelete = new DeleteStatement();
			sqlDelete.SetTableName(GetTableName());
			// Removes every row whose parent is this group, leaving the group with no members in
			// this table.
			sqlDelete.SetCondition("ParentGroupId = " + iGroupId);
			m_objDbProvider.Delete(sqlDelete);
		}

		public DataResultTable GetAllGroupsUserIn(int iUserId)
		{
			SqlStatement sqlSelect = (SqlStatement)GetSelectStatement(" WHERE UserOrGroupId = " + iUserId);
			return m_objDbProvider.SelectTable(sqlSelect);
		}

		public void DeleteTheUserInAllGroups(int iUserId)
		{
			DeleteStatement sqlDelete = new DeleteStatement();
			sqlDelete.SetTableName(GetTableName());
			// Counterpart of DeleteAllGroupMembers from the member side: every row naming this id
			// as member is removed, whatever group it belongs to.
			sqlDelete.SetCondition("UserOrGroupId = "+iUserId);
			m_objDbProvider.Delete(sqlDelete);
		}

		//Perform the insert operation. 
		public int Insert(int iUserId, int iGroupId)
		{
			AddStatement sqlAdd = new AddStatement();
			sqlAdd.SetTableName(GetTableName());
			// IsUser is always 1 here, so every row added by this method records a user member.
			sqlAdd.AddDbParameter(new DbParameter(IsUser, 1));
			sqlAdd.AddDbParameter(new DbParameter(UserOrGroupId, iUserId));
			sqlAdd.AddDbParameter(new DbParameter(ParentGroupId, iGroupId));
			// Unlike the notification receiver insert, no id is chosen here; the new id is
			// returned by AddReturnId and converted to int.
			int iUserInGroupId = Convert.ToInt32(m_objDbProvider.AddReturnId(sqlAdd));
			return iUserInGroupId;
		}

		//Perform the delete operation by specified user id and group id. 
		public void Delete(int iUserId, int iGroupId)
		{
			DeleteStatement sqlDelete = new DeleteStatement();
			sqlDelete.SetTableName(GetTableName());
			sqlDelete.SetCondition("UserOrGroupId = "+iUserId+ " AND ParentGroupId = "+iGroupId);
			m_objDbProvider.Delete(sqlDelete);
		}

		private static string GetTableName()
		{
			return "ITA_UsersInGroup";
		}
		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			StringBuilder sqlSelectBuilder = new StringBuilder("SELECT ");
			sqlSelectBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), UsersInGroupId);
			sqlSelectBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsUser);
			sqlSelectBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserOrGroupId);
			// No trailing comma on the last column; the FROM format below supplies the separating
			// space.
			sqlSelectBuilder.AppendFormat("{0}.{1} AS {1}", GetTableName(), ParentGroupId);
			sqlSelectBuilder.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);//must have a blank before word 'FROM'

			SqlStatement sqlUserInGroupSelect;
			sqlUserInGroupSelect = new SqlStatement(sqlSelectBuilder);
			return sqlUserInGroupSelect;
		}

		public static string UsersInGroupId = "UsersInGroupId";
		public static string IsUser = "IsUser";
		public static string UserOrGroupId = "UserOrGroupId";
		public static string ParentGroupId = "ParentGroupId";
	}
}
