using System;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// Summary description for GlobalPermissionAssignmentAccess.
	/// </summary>
	
	public class GlobalPermissionAccess
	{
		/// <summary>
		/// Data Member, public classs DbProvider m_objDbProvider .
		/// </summary>
		private DbProvider m_objDbProvider;

		#region Table columns
        
		/// <summary>
		/// Column names of ITA_GlobalPermissionAssignment, reused both as SQL identifiers and as
		/// result aliases.
		/// </summary>
		public static string GlobalPermissionAssignmentId = "GlobalPermissionAssignmentId";
		public static string GlobalPermission = "GlobalPermission";
		/// <summary>
		/// IsUser tells whether UserOrGroupId holds a user id (1) or a group id (0); every query
		/// below must filter on it, since the two id spaces can overlap.
		/// </summary>
		public static string IsUser = "IsUser";
		public static string UserOrGroupId = "UserOrGroupId";
        
		#endregion

		/// <summary>
		/// Get the value of m_objDbProvider.
		/// </summary>
		/// <returns>public classs DbProvider m_objDbProvider </returns>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="objDbProvider">public classs DbProvider</param>
		public GlobalPermissionAccess(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}

		public DataResultTable SelectByGlobalPermissionAssignmentId(int iGlobalPermissionAssignmentId )
		{       
			// The id is an int, so concatenating it into the SQL text cannot add anything but
			// digits.
			SqlStatement objSelectSqlStatement = GetSelectStatement(" Where " + GlobalPermissionAssignmentId+ " = " + iGlobalPermissionAssignmentId + "");
			return m_objDbProvider.SelectTable(objSelectSqlStatement);
		}

		public DataResultTable SelectByUserId(int iUserId)
		{       
			SqlStatement objSelectSqlStatement = GetSelectStatement(" Where " + IsUser+ " = 1 And  " + UserOrGroupId + " = " + iUserId + "");
			return m_objDbProvider.SelectTable(objSelectSqlStatement);
		}

		public DataResultTable SelectByGroupId(int iGroupId)
		{       
			SqlStatement objSelectSqlStatement = GetSelectStatement(" Where " + IsUser+ " = 0 And  " + UserOrGroupId + " = " + iGroupId + "");
			return m_objDbProvider.SelectTable(objSelectSqlStatement);
		}

		/// <summary>
		/// Get the list of users which will be shown by JS function in filter.
		/// </summary>
		/// <returns>The list of users</returns>
		public DataResultTable GetUserList()
		{       
			// Inner join keeps only assignments whose user row exists and is not deleted.
			string jointblV_FilterValueName = String.Format(" JOIN ITA_Users ON ITA_Users.UserId = {0}.UserOrGroupId AND ITA_Users.bDeleted =0" , GetTableName());
			// The unqualified bDeleted resolves to the joined ITA_Users column, since the select
			// list only names assignment columns.
			SqlStatement objSelectSqlStatement = GetSelectStatement(jointblV_FilterValueName + " Where " + IsUser+ " = 1 and bDeleted = 0");
			return m_objDbProvider.SelectTable(objSelectSqlStatement);
		}

		/// <summary>
		/// Get the list of groups which will be shown by JS function in filter.
		/// </summary>
		/// <returns>The list of groups</returns>
		public DataResultTable GetGroupList()
		{    
			SqlStatement objSelectSqlStatement = GetSelectStatement(" Where " + IsUser+ " = 0");
			return m_objDbProvider.SelectTable(objSelectSqlStatement);
		}
		
		/// <summary>
		/// Get the list of users and groups which will be shown in list.
		/// </summary>
		/// <returns>The list of users and the list of groups</returns>
		public DataResultTable GetList()
		{       
			string sql;
			// Users count only while not deleted; groups are listed regardless of any deleted
			// state.
			sql = " Where ("+ UserOrGroupId + " in (select userid from ITA_Users where bDeleted = 0) AND " + IsUser+ " = 1)";
			sql += "OR (" + IsUser + " = 0)";
			SqlStatement objSelectSqlStatement = GetSelectStatement(sql);
			return m_objDbProvider.SelectTable(objSelectSqlStatement);
		}
		
		/// <summary>
		/// Get the permission of user.
		/// </summary>
		/// <param name="iUserId">User id</param>
		/// <returns>The permissions</returns>
		public DataResultTable GetUserGlobalPermission(int iUserId)
		{  
			string sql;
			// Rows returned are the user's own assignment, assignments of every group the user
			// belongs to, and those of the group named Everyone; the caller combines them.
			sql = " Where (" + UserOrGroupId + " ="  + iUserId + " AND " + IsUser+ " = 1)";
			sql += " OR (" + UserOrGroupId + " IN (SELECT ParentGroupId FROM ITA_UsersInGroup WHERE " + UserOrGroupId + " =" + iUserId + ") AND " + IsUser + " = 0)";
			// Everyone is found by its exact name, so renaming that group drops its permissions
			// from every user.
			sql += " OR (" + UserOrGroupId + " IN (SELECT GroupId FROM ITA_Groups WHERE Name = 'Everyone') AND " + IsUser + " = 0 )";
			SqlStatement objSelectSqlStatement = GetSelectStatement(sql);
			return m_objDbProvider.SelectTable(objSelectSqlStatement);
		}
		
		/// <summary>
		/// Check the permission of user
		/// </summary>
		/// <param name="iUserId">The id of user</param>
		/// <param name="iGlobalPermission">The id of global permission</param>
		/// <returns>The result of check permission of user</returns>
		public DataResultTable CheckUserGlobalPermission(int iUserId,int iGlobalPermission)
		{  		
			string sql;
			// Same three-way match as GetUserGlobalPermission, so a permission granted through any
			// group counts.
			sql = " Where (" + UserOrGroupId + " ="  + iUserId + " AND " + IsUser+ " = 1)";
			sql += " OR (" + UserOrGroupId + " IN (SELECT ParentGroupId FROM ITA_UsersInGroup WHERE " + UserOrGroupId + " =" + iUserId + ") AND " + IsUser + " = 0)";
			sql += " OR (" + UserOrGroupId + " IN (SELECT GroupId FROM ITA_Groups WHERE Name = 'Everyone') AND " + IsUser + " = 0 )";
			// Each row comes back as the bitwise AND of the requested mask and the stored mask; a
			// nonzero value in any row means the user holds that permission.
			SqlStatement objSelectSqlStatement = GetCheckStatement(iGlobalPermission, sql);
			return m_objDbProvider.SelectTable(objSelectSqlStatement);
		}

		/// <summary>
		/// Add a new GlobalPermissionAssignment
		/// </summary>
		/// <param name="isUser">true or false</param>
		/// <param name="iUserOrGroupId">User or group id</param>
		/// <param name="iGlobalPermission">Global Permission</param>
		/// <returns>Global Permission Assignment Id</returns>
		public int Insert(bool isUser,int iUserOrGroupId,int iGlobalPermission)
		{
			// The new id comes from the sequence table, not from the database, and is returned so
			// callers can refer to the row.
			int iNewGlobalPermissionAssignmentId = SequenceAccess.GetNextId(GetTableName(), this.m_objDbProvider);
			AddStatement objAddSqlStatement = new AddStatement();
			objAddSqlStatement.SetTableName(GetTableName());
			objAddSqlStatement.AddDbParameter(new DbParameter(GlobalPermissionAccess.GlobalPermissionAssignmentId, iNewGlobalPermissionAssignmentId));
			objAddSqlStatement.AddDbParameter(new DbParameter(GlobalPermissionAccess.IsUser, isUser));
			objAddSqlStatement.AddDbParameter(new DbParameter(GlobalPermissionAccess.UserOrGroupId, iUserOrGroupId));
			objAddSqlStatement.AddDbParameter(new DbParameter(GlobalPermissionAccess.GlobalPermission, iGlobalPermission));
			m_objDbProvider.Add(objAddSqlStatement);
			return iNewGlobalPermissionAssignmentId;
		}
		
		/// <summary>
		/// Update global permission
		/// </summary>
		/// <param name="iGlobalPermissionAssignmentId">Id of global permission</param>
		/// <param name="iGlobalPermission">Global permission</param>
		public void UpdateGlobalPermission(int iGlobalPermissionAssignmentId,int iGlobalPermission)
		{
			UpdateStatement objUpdateSqlStatement = new UpdateStatement();
			objUpdateSqlStatement.SetTableName(GetTableName());
			// Only the permission mask changes; the user or group that owns the row stays fixed.
			objUpdateSqlStatement.SetCondition(GlobalPermissionAccess.GlobalPermissionAssignmentId + " = " + iGlobalPermissionAssignmentId);
			objUpdateSqlStatement.AddDbParameter(new DbParameter(GlobalPermissionAccess.GlobalPermission, iGlobalPermission));
			m_objDbProvider.Update(objUpdateSqlStatement);
		}

		/// <summary>
		/// Delete global permission by global permission id
		/// </summary>
		/// <param name="iGlobalPermissionAssignmentId">Id of global permission</param>
		public void Delete(int iGlobalPermissionAssignmentId)
		{
			DeleteStatement objDeleteSqlStatement = new DeleteStatement();
			objDeleteSqlStatement.SetTableName(GetTableName());
			objDeleteSqlStatement.SetCondition(GlobalPermissionAccess.GlobalPermissionAssignmentId + " = " + iGlobalPermissionAssignmentId);
			m_objDbProvider.Delete(objDeleteSqlStatement);
		}

		/// <summary>
		/// Delete global permission by user id
		/// </summary>
		/// <param name="iUserId">User id</param>
		public void DeleteUserInGlobalPermission(int iUserId)
		{
			DeleteStatement objDeleteSqlStatement = new DeleteStatement();
			objDeleteSqlStatement.SetTableName(GetTableName());
			// IsUser in the condition keeps a group with the same numeric id from losing its
			// permissions.
			objDeleteSqlStatement.SetCondition( 
				IsUser + " = 1  And " + UserOrGroupId + " = " + iUserId);
			m_objDbProvider.Delete(objDeleteSqlStatement);
		}

		/// <summary>
		/// Delete global permission by group id
		/// </summary>
		/// <param name="iGroupId">Group id</param>
		public void DeleteGroupInGlobalPermission(int iGroupId)
		{
			DeleteStatement objDeleteSqlStatement = new DeleteStatement();
			objDeleteSqlStatement.SetTableName(GetTableName());
			// IsUser = 0 keeps a user with the same numeric id untouched.
			objDeleteSqlStatement.SetCondition( 
				IsUser + " = 0  And " + UserOrGroupId + " = " + iGroupId);						
			m_objDbProvider.Delete(objDeleteSqlStatement);
		}

		/// <summary>
		/// Get Table name
		/// </summary>
		/// <returns></returns>
		private static string GetTableName()
		{
			return "ITA_GlobalPermissionAssignment";
		}

		/// <summary>
		/// According to parameter, get the match select SQL
		/// </summary>
		/// <param name="sqlJoinFilter">parameter</param>
		/// <returns>SELECT SQLstring</returns>
		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			StringBuilder sql = new StringBuilder("SELECT ");
			sql.AppendFormat("{0}.{1} AS {1},", GetTableName(), GlobalPermissionAssignmentId);
			sql.AppendFormat("{0}.{1} AS {1},", GetTableName(), GlobalPermission);
			sql.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsUser);
			sql.AppendFormat("{0}.{1} AS {1}", GetTableName(), UserOrGroupId);
			
			
			sql.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);			

			SqlStatement sqlstatement = new SqlStatement(sql);
			
			return sqlstatement;
		}		
		
		/// <summary>
		/// According to parameter, get the match check SQL
		/// </summary>
		/// <param name="iGlobalPermission">global permission</param>
		/// <param name="sqlJoinFilter">parameter</param>
		/// <returns>CHECK SQLstring</returns>
		private SqlStatement GetCheckStatement(int iGlobalPermission, string sqlJoinFilter)
		{
			StringBuilder sql = new StringBuilder("SELECT ");
			// The permission value is placed in the SQL as a number; with iGlobalPermission 4 and
			// a stored mask 6 the column reads 4, with mask 3 it reads 0.
			sql.AppendFormat("{0} & {1}.{2} AS {2} ",iGlobalPermission, GetTableName(), GlobalPermission);			
			sql.AppendFormat(" FROM {0} {1} ", GetTableName(), sqlJoinFilter);

			SqlStatement sqlstatement = new SqlStatement(sql);
			
			return sqlstatement;
		}
	}
}
