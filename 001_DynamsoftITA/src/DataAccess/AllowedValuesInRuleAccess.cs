/*
 * Loads one rule's allowed values from the database and returns them as string lists sorted by
 * value. The constructor reads the rule's row once, checks that it is an allowed-value rule, and
 * caches its value type and its expand-group and show-group flags. GetValues then picks a source
 * by value type: a plain value table, or a view of users and groups in which groups may be
 * expanded into their member users. IsExistUsersOrGroups only reflects a GetValues call made for
 * the users-and-groups type; until then it stays false.
 */
using Dynamsoft.ITA.Framework;
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
	public class AllowedValuesInRuleAccess
	{
		/// <summary>
		/// Column names in the view named by GetViewName. GetUsers compares IsUser with 1 and
		/// GetGroups compares it with 0.
		/// </summary>
		public static string AllowedValue = "AllowedValue";

		public static string RuleId = "RuleId";

		public static string IsUser = "IsUser";

		private int m_iRuleId;

		private int m_iValueType;

		private bool m_isExpandGroup;

		private bool m_isShowGroup;

		/// <summary>
		/// Only GetAllowedUsersAndGroups sets this, so it reads false until GetValues has run with
		/// value type 42.
		/// </summary>
		private bool m_isExistUsersOrGroups;

		private DbProvider m_objDbProvider;

		public static string GetViewName()
		{
			return "ITA_V_AllowedUsersAndGroups";
		}

		/// <summary>
		/// Fails fast. A missing row for the id throws ITAException, while more than one row, a
		/// rule type other than 4 or a value type other than 41 or 42 trips an assertion. The
		/// integer id is formatted straight into the SQL text.
		/// </summary>
		public AllowedValuesInRuleAccess(int iRuleId, DbProvider objDbProvider)
		{
			AssertHelper.AssertNotNull(objDbProvider, "DbProvider");
			m_iRuleId = iRuleId;
			m_objDbProvider = objDbProvider;
			StringBuilder stringBuilder = new StringBuilder("SELECT ");
			stringBuilder.AppendFormat("{0},", RuleAccess.RuleType);
			stringBuilder.AppendFormat("{0},", RuleAccess.ValueType);
			stringBuilder.AppendFormat("{0},", RuleAccess.IsExpand);
			stringBuilder.AppendFormat("{0}", RuleAccess.IsShowGroup);
			stringBuilder.AppendFormat(" FROM {0}", RuleAccess.GetTableName());
			stringBuilder.AppendFormat(" WHERE {0}={1}", RuleAccess.RuleId, m_iRuleId);
			SqlStatement sqlStatement = new SqlStatement(stringBuilder.ToString());
			DataResultTable dataResultTable = m_objDbProvider.SelectTable(sqlStatement);
			if (dataResultTable.GetRows().Count <= 0)
			{
				throw new ITAException(EnumITAException.enumRuleNotExist);
			}
			AssertHelper.Assert(dataResultTable.GetRows().Count == 1, "Rule Id should be unique.");
			DataResultRow row = dataResultTable.GetRow(0);
			int @int = row.GetInt32(RuleAccess.RuleType);
			AssertHelper.Assert(@int == 4, "Rule type must be allowed value.");
			m_iValueType = row.GetInt32(RuleAccess.ValueType);
			AssertHelper.Assert(m_iValueType == 41 || m_iValueType == 42, "Allowed rule value type must be from enumAllowedValue or enumAllowedValueUser.");
			m_isExpandGroup = row.GetBoolean(RuleAccess.IsExpand);
			m_isShowGroup = row.GetBoolean(RuleAccess.IsShowGroup);
			m_isExistUsersOrGroups = false;
		}

		public EnumAllowedValueFrom GetAllowedValueFrom()
		{
			return (EnumAllowedValueFrom)m_iValueType;
		}

		public bool IsExpandGroup()
		{
			return m_isExpandGroup;
		}

		public bool IsShowGroup()
		{
			return m_isShowGroup;
		}

		public bool IsExistUsersOrGroups()
		{
			return m_isExistUsersOrGroups;
		}

		/// <summary>
		/// Value type 41 reads plain stored values and 42 reads users and groups. The constructor's
		/// assertion already rejects every other type, so the fallback only returns an empty list.
		/// </summary>
		public StringArray GetValues()
		{
			if (m_iValueType == 41)
			{
				return GetAllowedValues();
			}
			if (m_iValueType == 42)
			{
				return GetAllowedUsersAndGroups();
			}
			AssertHelper.Assert(condition: false, "Allowed rule value type must be from enumAllowedValue or enumAllowedValueUser.");
			return new StringArray();
		}

		/// <summary>
		/// Walks from the rule to its issue type to reach the owning project; exactly one row is
		/// expected.
		/// </summary>
		public int GetProjectId()
		{
			string sql = $@"SELECT ProjectId FROM ITA_IssueType
INNER JOIN ITA_Rule ON ITA_Rule.IssueTypeId=ITA_IssueType.IssueTypeId
WHERE RuleId={m_iRuleId}";
			SqlStatement sqlStatement = new SqlStatement(sql);
			DataResultTable dataResultTable = m_objDbProvider.SelectTable(sqlStatement);
			AssertHelper.Assert(dataResultTable.GetRows().Count == 1, "Project should be unique.");
			DataResultRow row = dataResultTable.GetRow(0);
			return row.GetInt32("ProjectId");
		}

		private StringArray GetAllowedValues()
		{
			AssertHelper.AssertNotNull(m_objDbProvider, "DbProvider");
			StringArray stringArray = new StringArray();
			StringBuilder stringBuilder = new StringBuilder("SELECT ");
			stringBuilder.AppendFormat("{0}", RuleAllowedValueAccess.AllowedValue);
			stringBuilder.AppendFormat(" FROM {0}", RuleAllowedValueAccess.GetTableName());
			stringBuilder.AppendFormat(" WHERE {0}={1}", RuleAllowedValueAccess.RuleId, m_iRuleId);
			stringBuilder.AppendFormat(" ORDER BY {0}", RuleAllowedValueAccess.AllowedValue);
			SqlStatement sqlStatement = new SqlStatement(stringBuilder.ToString());
			DataResultTable dataResultTable = m_objDbProvider.SelectTable(sqlStatement);
			foreach (DataResultRow row in dataResultTable.GetRows())
			{
				string @string = row.GetString(RuleAllowedValueAccess.AllowedValue);
				stringArray.Add(@string);
			}
			return stringArray;
		}

		/// <summary>
		/// Groups are always queried, even when they are not shown, because their count feeds
		/// m_isExistUsersOrGroups and the literal "Everyone" group switches expansion to all users.
		/// Example: users u1 and u2 plus group Dev with show-group on yield u1, u2, Dev. With
		/// show-group off the result is u1, u2, and the flag is still true.
		/// </summary>
		private StringArray GetAllowedUsersAndGroups()
		{
			AssertHelper.AssertNotNull(m_objDbProvider, "DbProvider");
			bool flag = false;
			StringArray groups = GetGroups();
			if (groups.Exists("Everyone"))
			{
				flag = true;
			}
			StringArray stringArray;
			if (m_isExpandGroup)
			{
				stringArray = GetExpandUsers(flag);
			}
			else
			{
				stringArray = GetUsers();
			}
			// The flag is computed before groups are appended, so a rule that lists only groups
			// still reports true even when show-group is off.
			m_isExistUsersOrGroups = (stringArray.Count != 0 || groups.Count != 0);
			if (m_isShowGroup)
			{
				// Groups are appended after users, so each part is sorted but the combined list is
				// not.
				foreach (string item in groups)
				{
					stringArray.Add(item);
				}
				return stringArray;
			}
			return stringArray;
		}

		private StringArray GetUsers()
		{
			StringArray stringArray = new StringArray();
			StringBuilder stringBuilder = new StringBuilder("SELECT ");
			stringBuilder.AppendFormat("{0}", AllowedValue);
			stringBuilder.AppendFormat(" FROM {0}", GetViewName());
			stringBuilder.AppendFormat(" WHERE {0}={1}", RuleId, m_iRuleId);
			stringBuilder.AppendFormat(" AND {0}=1", IsUser);
			stringBuilder.AppendFormat(" ORDER BY {0}", AllowedValue);
			SqlStatement sqlStatement = new SqlStatement(stringBuilder.ToString());
			DataResultTable dataResultTable = m_objDbProvider.SelectTable(sqlStatement);
			foreach (DataResultRow row in dataResultTable.GetRows())
			{
				string @string = row.GetString(AllowedValue);
				stringArray.Add(@string);
			}
			return stringArray;
		}

		private StringArray GetGroups()
		{
			StringArray stringArray = new StringArray();
			StringBuilder stringBuilder = new StringBuilder("SELECT ");
			stringBuilder.AppendFormat("{0}", AllowedValue);
			stringBuilder.AppendFormat(" FROM {0}", GetViewName());
			stringBuilder.AppendFormat(" WHERE {0}={1}", RuleId, m_iRuleId);
			stringBuilder.AppendFormat(" AND {0}=0", IsUser);
			stringBuilder.AppendFormat(" ORDER BY {0}", AllowedValue);
			SqlStatement sqlStatement = new SqlStatement(stringBuilder.ToString());
			DataResultTable dataResultTable = m_objDbProvider.SelectTable(sqlStatement);
			foreach (DataResultRow row in dataResultTable.GetRows())
			{
				string @string = row.GetString(AllowedValue);
				stringArray.Add(@string);
			}
			return stringArray;
		}

		/// <summary>
		/// With an "Everyone" group, every user from UserAccess.GetList is returned in that list's
		/// order, and the rule's own entries are not queried. That branch returns before the
		/// expand-group assertion.
		/// </summary>
		private StringArray GetExpandUsers(bool hasEveryOneGroup)
		{
			if (hasEveryOneGroup)
			{
				StringArray stringArray = new StringArray();
				UserAccess userAccess = new UserAccess(m_objDbProvider);
				DataResultTable list = userAccess.GetList();
				foreach (DataResultRow row in list.GetRows())
				{
					string @string = row.GetString(UserAccess.UserName);
					stringArray.Add(@string);
				}
				return stringArray;
			}
			AssertHelper.Assert(m_isExpandGroup, "Use this function when is expand group.");
			StringArray stringArray2 = new StringArray();
			StringBuilder stringBuilder = new StringBuilder("");
			// The first join attaches a group row only to group entries. The second adds that
			// group's direct user members, not members of nested groups. The inner join then keeps
			// a user who matches either a group member or a directly listed user. DISTINCT drops a
			// user reached both ways or through two groups, and entries that match no user vanish.
			stringBuilder.AppendFormat(@"SELECT distinct UserName FROM ITA_Rule_AllowedValue_User
LEFT JOIN ITA_Groups ON ITA_Rule_AllowedValue_User.IsUser=0
AND ITA_Groups.GroupId=ITA_Rule_AllowedValue_User.UserOrGroupId

LEFT JOIN ITA_UsersInGroup ON ITA_UsersInGroup.ParentGroupId=ITA_Groups.GroupId
AND ITA_UsersInGroup.IsUser=1

INNER JOIN ITA_Users ON ITA_UsersInGroup.UserOrGroupId=ITA_Users.UserId
OR (ITA_Users.UserId=ITA_Rule_AllowedValue_User.UserOrGroupId 
AND ITA_Rule_AllowedValue_User.IsUser=1)

WHERE RuleId={0} ORDER BY UserName", m_iRuleId);
			SqlStatement sqlStatement = new SqlStatement(stringBuilder.ToString());
			DataResultTable dataResultTable = m_objDbProvider.SelectTable(sqlStatement);
			foreach (DataResultRow row2 in dataResultTable.GetRows())
			{
				string string2 = row2.GetString("UserName");
				stringArray2.Add(string2);
			}
			return stringArray2;
		}
	}
}
