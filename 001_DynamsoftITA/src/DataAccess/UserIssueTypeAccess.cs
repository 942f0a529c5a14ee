/*
 * Maps a user and project pair to three issue type ids in the ITA_UserIssueType table, through a
 * DbProvider passed to the constructor. Insert reserves the row id from SequenceAccess and returns
 * it. Update finds rows by the user and project pair rather than by that id. Both selects share
 * GetSelectStatement, which appends the caller's filter text after the FROM clause.
 */
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class UserIssueTypeAccess
	{
		public static string UserIssueTypeId = "UserIssueTypeId";

		public static string UserId = "UserId";

		public static string ProjectId = "ProjectId";

		public static string IssueTypeId1 = "IssueTypeId1";

		public static string IssueTypeId2 = "IssueTypeId2";

		public static string IssueTypeId3 = "IssueTypeId3";

		private DbProvider m_objDbProvider;

		#region "公共方法"

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public UserIssueTypeAccess(DbProvider objDbProvider)
		{
			this.m_objDbProvider = objDbProvider;
		}

		public DataResultTable SelectByUserIssueTypeId(int iUserIssueTypeId)
		{
			// The filter text lands right after the table name, so it has to begin with a keyword
			// such as WHERE.
			SqlStatement objStatement = GetSelectStatement(" WHERE UserIssueTypeId = " + iUserIssueTypeId);
			return m_objDbProvider.SelectTable(objStatement);
		}

		public DataResultTable SelectByUserIdAndProjectId(int iUserId, int iProjectId)
		{
			// Returns every row with this user and project pair, or no rows.
			SqlStatement objStatement = GetSelectStatement(" WHERE UserId = " + iUserId + " AND ProjectId = " + iProjectId);
			return m_objDbProvider.SelectTable(objStatement);
		}

		public int Insert(int iUserId, int iProjectId, int iIssueTypeId1, int iIssueTypeId2, int iIssueTypeId3)
		{
			int iUserIssueTypeId = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);
			AddStatement objST = new AddStatement();
			objST.SetTableName(GetTableName());
			objST.AddDbParameter(new DbParameter(UserIssueTypeId, iUserIssueTypeId));
			objST.AddDbParameter(new DbParameter(UserId, iUserId));
			objST.AddDbParameter(new DbParameter(ProjectId, iProjectId));
			objST.AddDbParameter(new DbParameter(IssueTypeId1, iIssueTypeId1));
			objST.AddDbParameter(new DbParameter(IssueTypeId2, iIssueTypeId2));
			objST.AddDbParameter(new DbParameter(IssueTypeId3, iIssueTypeId3));
			m_objDbProvider.Add(objST);
			return iUserIssueTypeId;
		}

		/// <summary>
		/// Changes only the three issue type columns of each row with this UserId and ProjectId.
		/// UserIssueTypeId and the pair itself are kept as they are.
		/// </summary>
		public void Update(int iUserId, int iProjectId, int iIssueTypeId1, int iIssueTypeId2, int iIssueTypeId3)
		{
			UpdateStatement objST = new UpdateStatement();
			objST.SetTableName(GetTableName());
			objST.SetCondition(UserId + " = " + iUserId + " AND " + ProjectId + " = " + iProjectId);
			objST.AddDbParameter(new DbParameter(IssueTypeId1, iIssueTypeId1));
			objST.AddDbParameter(new DbParameter(IssueTypeId2, iIssueTypeId2));
			objST.AddDbParameter(new DbParameter(IssueTypeId3, iIssueTypeId3));
			m_objDbProvider.Update(objST);
		}
		#endregion

		#region 私有方法
		private static string GetTableName()
		{
			return "ITA_UserIssueType";
		}

		/// <summary>
		/// sqlJoinFilter is inserted into the SQL as given, after FROM, the table name and a space,
		/// so it can hold a JOIN or a WHERE clause.
		/// </summary>
		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			StringBuilder objSB = new StringBuilder("SELECT ");
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserIssueTypeId);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserId);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), ProjectId);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueTypeId1);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueTypeId2);
			objSB.AppendFormat("{0}.{1} AS {1}", GetTableName(), IssueTypeId3);
			objSB.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
			SqlStatement objST = new SqlStatement(objSB);
			return objST;
		}

		#endregion
	}
}
