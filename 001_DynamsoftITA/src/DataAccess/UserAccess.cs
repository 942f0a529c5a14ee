/*
 * Stores and reads user accounts in ITA_Users through the DbProvider passed to the constructor.
 * Queries go through GetSelectStatement with a filter string; most filters add bDeleted = 0 so
 * deleted users drop out, while SelectById and SelectDeletedUsers do not. Writes are AddStatement
 * or UpdateStatement objects handed to the provider, and deletion itself is an update that sets
 * bDeleted, which RecoverDeletedUser clears again. Password timestamps are kept as DateTime tick
 * counts.
 */
using System;
using System.Text;
using System.Web;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// The static strings serve both as column names and as parameter names, and they also name the
    /// result columns. GetSelectStatement returns UserId through IsAdmin and PasswordLastModifiedDate.
    /// bDeleted and bDisabled are written here but never appear in query results.
    /// </summary>
    public class UserAccess
    {
        public static string UserId = "UserId";
        public static string UserName = "UserName";
        public static string Password = "Password";
        public static string Email = "Email";
        public static string Address = "Address";
        public static string Telephone = "Telephone";
        public static string Cellphone = "Cellphone";
        public static string Description = "Description";
        public static string IsActive = "IsActive";
        public static string LastTreePath = "LastTreePath";
        public static string CurrentProjectId = "CurrentProjectId";
        public static string IsAdmin = "IsAdmin";
        public static string bDeleted = "bDeleted";
        public static string bDisabled = "bDisabled";
        public static string PasswordLastModifiedDate = "PasswordLastModifiedDate";
        /// <summary>
        /// Set only in the constructor and used by every method; nothing checks it for null before
        /// use.
        /// </summary>
        private DbProvider m_objDbProvider;

        public DbProvider GetDbProvider()
        {
            return this.m_objDbProvider;
        }

        public UserAccess(DbProvider objDbProvider)
        {
            this.m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Has no bDeleted test, so it still returns the row after Delete; SelectByIdNotDeleted is
        /// the variant that leaves it out.
        /// </summary>
        public DataResultTable SelectById(int iUserId)
        {
            SqlStatement objSqlStatement = this.GetSelectStatement(" Where UserId = " + iUserId);
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectByIdNotDeleted(int iUserId)
        {
            // For iUserId 5 the filter becomes ' Where UserId = 5 and bDeleted = 0'.
            SqlStatement objSqlStatement = this.GetSelectStatement((" Where UserId = " + iUserId + " and " + bDeleted + " = 0"));
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectByUserName(string strUserName)
        {
            // The filter holds a {0} marker instead of the name, and the name is attached as a
            // parameter afterwards; with two markers, as in SelectByUserNameAndPassword,
            // parameters are added in marker order.
            SqlStatement objSqlStatement = this.GetSelectStatement(" Where UserName={0} and bDeleted = 0");
            objSqlStatement.AddDbParameter(new DbParameter(UserName, strUserName));
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectByEmail(string strEmail)
        {
            SqlStatement objSqlStatement = this.GetSelectStatement(" Where Email={0}  and bDeleted = 0");
            objSqlStatement.AddDbParameter(new DbParameter(Email, strEmail));
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectByUserNameAndPassword(string strUserName, string strPassword)
        {
            // Password is compared with the stored text as given, so the caller must pass the same
            // form that UpdateUserPassword or Insert stored; deleted users never match.
            SqlStatement objSqlStatement = this.GetSelectStatement(" Where UserName={0} AND Password={1}  and bDeleted = 0");
            objSqlStatement.AddDbParameter(new DbParameter(UserName, strUserName));
            objSqlStatement.AddDbParameter(new DbParameter(Password, strPassword));
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectDeletedUsers()
        {
            // Returns only deleted users; users that are inactive or disabled but not deleted are
            // not included.
            SqlStatement objSqlStatement = this.GetSelectStatement(" Where bDeleted = 1");
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable GetActiveUserList()
        {
            // ORDER BY sits inside the filter text, which works because GetSelectStatement appends
            // the filter last.
            SqlStatement objSqlStatement = GetSelectStatement("  Where IsActive = 1  and bDeleted = 0 ORDER BY UserName");
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable GetList()
        {
            SqlStatement objSqlStatement = GetSelectStatement(" Where bDeleted = 0 ORDER BY UserName");
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable GetAdminList()
        {
            // Sorted by UserId rather than by name, unlike the other lists.
            SqlStatement objSqlStatement = GetSelectStatement(" WHERE IsAdmin = 1 and bDeleted = 0 ORDER BY UserId ASC");
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable GetUserListNotInTheGroup(int iGoupId)
        {
            // The subquery collects UserOrGroupId from ITA_UsersInGroup rows whose ParentGroupId
            // is the given id, and those users are excluded along with deleted ones. For group 3
            // it reads ' WHERE (UserId NOT IN (SELECT UserOrGroupId AS UserId FROM
            // ITA_UsersInGroup WHERE ParentGroupId = 3)) and bDeleted = 0'.
            SqlStatement objSqlStatement = GetSelectStatement(" WHERE (UserId NOT IN (SELECT UserOrGroupId AS UserId FROM ITA_UsersInGroup WHERE ParentGroupId = " + iGoupId + "))"
             + " and bDeleted = 0");
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// UserId is not passed; the new id comes from AddReturnId. Every new user starts with
        /// bDisabled 1 and bDeleted 0, whatever isActive says.
        /// </summary>
        public int Insert(string strUserName, string strPassword, string strEmail,
            string strAddress, string strTelephone, string strCellphone, string strDescription, bool isActive,
            string strLastTreePath, int iCurrentProjectId, bool isAdmin, DateTime dtPasswordLastModifiedDate)
        {
            AddStatement objAddStatement = new AddStatement();
            objAddStatement.SetTableName(GetTableName());

            // Text columns carry explicit NVarChar sizes, 256 for name, password, email and phones
            // and 512 for address, description and tree path; Update uses the same sizes for the
            // fields it shares.
            objAddStatement.AddDbParameter(new DbParameter(UserName, DBTYPE.NVarChar, 256, strUserName));
            objAddStatement.AddDbParameter(new DbParameter(Password, DBTYPE.NVarChar, 256, strPassword));
            objAddStatement.AddDbParameter(new DbParameter(Email, DBTYPE.NVarChar, 256, strEmail));
            objAddStatement.AddDbParameter(new DbParameter(Address, DBTYPE.NVarChar, 512, strAddress));
            objAddStatement.AddDbParameter(new DbParameter(Telephone, DBTYPE.NVarChar, 256, strTelephone));
            objAddStatement.AddDbParameter(new DbParameter(Cellphone, DBTYPE.NVarChar, 256, strCellphone));
            objAddStatement.AddDbParameter(new DbParameter(Description, DBTYPE.NVarChar, 512, strDescription));
            objAddStatement.AddDbParameter(new DbParameter(IsActive, isActive));
            objAddStatement.AddDbParameter(new DbParameter(LastTreePath, DBTYPE.NVarChar, 512, strLastTreePath));
            objAddStatement.AddDbParameter(new DbParameter(CurrentProjectId, iCurrentProjectId));
            objAddStatement.AddDbParameter(new DbParameter(IsAdmin, isAdmin));
            objAddStatement.AddDbParameter(new DbParameter(bDisabled, 1));
            objAddStatement.AddDbParameter(new DbParameter(bDeleted, 0));
            // Stored as Ticks, the count of 100-nanosecond intervals from the start of DateTime's
            // range, so the column holds a long and reads return a number, not a date.
            objAddStatement.AddDbParameter(new DbParameter(PasswordLastModifiedDate, dtPasswordLastModifiedDate.Ticks));

            // Convert.ToInt32 throws OverflowException if the returned id exceeds int.MaxValue,
            // 2,147,483,647.
            int iId = Convert.ToInt32(this.m_objDbProvider.AddReturnId(objAddStatement));
            return iId;

        }

        /// <summary>
        /// Clears bDeleted but also sets bDisabled 1 and IsActive 0, so a recovered user stays
        /// inactive until UpdateIsActive or Update sets IsActive again.
        /// </summary>
        public void RecoverDeletedUser(int iUserId)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(UserAccess.UserId + " = " + iUserId);
            objUpdateStatement.AddDbParameter(new DbParameter(bDeleted, 0));
            objUpdateStatement.AddDbParameter(new DbParameter(bDisabled, 1));
            objUpdateStatement.AddDbParameter(new DbParameter(IsActive, 0));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary>
        /// Rewrites the profile fields and IsActive together; Password, IsAdmin, LastTreePath,
        /// CurrentProjectId, the timestamp and the deletion flags stay as they are.
        /// </summary>
        public void Update(int iUserId, string strUserName, string strEmail,
            string strAddress, string strTelephone, string strCellphone, string strDescription, bool isActive)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(UserAccess.UserId + " = " + iUserId);
            objUpdateStatement.AddDbParameter(new DbParameter(UserName, DBTYPE.NVarChar, 256, strUserName));
            objUpdateStatement.AddDbParameter(new DbParameter(Email, DBTYPE.NVarChar, 256, strEmail));
            objUpdateStatement.AddDbParameter(new DbParameter(Address, DBTYPE.NVarChar, 512, strAddress));
            objUpdateStatement.AddDbParameter(new DbParameter(Telephone, DBTYPE.NVarChar, 256, strTelephone));
            objUpdateStatement.AddDbParameter(new DbParameter(Cellphone, DBTYPE.NVarChar, 256, strCellphone));
            objUpdateStatement.AddDbParameter(new DbParameter(Description, DBTYPE.NVarChar, 512, strDescription));
            objUpdateStatement.AddDbParameter(new DbParameter(IsActive, isActive));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        public void UpdateIsActive(int iUserId, bool isActive)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(UserAccess.UserId + " = " + iUserId);
            objUpdateStatement.AddDbParameter(new DbParameter(IsActive, isActive));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary>
        /// The password text is stored exactly as passed, and PasswordLastModifiedDate is set in
        /// the same statement from DateTimeHelper.GetSystemNow, so both change together.
        /// </summary>
        public void UpdateUserPassword(int iUserId, string strEcryptedPassword)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(UserAccess.UserId + " = " + iUserId);
            objUpdateStatement.AddDbParameter(new DbParameter(Password, DBTYPE.NVarChar, 256, strEcryptedPassword));
            DateTime dtNow = DateTimeHelper.GetSystemNow();
            objUpdateStatement.AddDbParameter(new DbParameter(PasswordLastModifiedDate, dtNow.Ticks));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary>
        /// Sets only the timestamp, from the caller's value, leaving Password untouched.
        /// </summary>
        public void UpdatePasswordLastModifiedDate(int iUserId, DateTime dtPasswordLastModifiedDate)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(UserAccess.UserId + " = " + iUserId);
            objUpdateStatement.AddDbParameter(new DbParameter(PasswordLastModifiedDate, dtPasswordLastModifiedDate.Ticks));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        public void UpdateLastTreePath(int iUserId, string strLastTreePath)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(UserAccess.UserId + " = " + iUserId);
            objUpdateStatement.AddDbParameter(new DbParameter(LastTreePath, DBTYPE.NVarChar, 512, strLastTreePath));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        public void UpdateCurrentProjectId(int iUserId, int iCurrentProjectId)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(UserAccess.UserId + " = " + iUserId);
            objUpdateStatement.AddDbParameter(new DbParameter(CurrentProjectId, iCurrentProjectId));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        public void Delete(int iUserId)
        {
            // Do a logic delete on the User, since the data need to be backup for history records
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(UserId + " = " + iUserId);
            // With IsActive 0 and bDisabled 1 this leaves the row out of every query that tests
            // bDeleted = 0, including GetActiveUserList.
            objUpdateStatement.AddDbParameter(new DbParameter(bDeleted, true));
            objUpdateStatement.AddDbParameter(new DbParameter(IsActive, 0));
            objUpdateStatement.AddDbParameter(new DbParameter(bDisabled, 1));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        public static string GetTableName()
        {
            return "ITA_Users";
        }

        /// <summary>
        /// Same qualify-and-alias pattern as in IssueNotificationEmailAccess;
        /// PasswordLastModifiedDate is last and has no trailing comma, so a column added after it
        /// needs one.
        /// </summary>
        private SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            StringBuilder sbColumns = new StringBuilder("SELECT ");
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.UserId);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.UserName);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.Password);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.Email);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.Address);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.Telephone);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.Cellphone);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.Description);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.IsActive);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.LastTreePath);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.CurrentProjectId);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserAccess.IsAdmin);
            sbColumns.AppendFormat("{0}.{1} AS {1}", GetTableName(), UserAccess.PasswordLastModifiedDate);
            // The filter is an AppendFormat argument, so its {0} and {1} markers are copied into
            // the SQL unchanged for the parameters to fill.
            sbColumns.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            SqlStatement objSqlStatement = new SqlStatement(sbColumns); return objSqlStatement;
        }
    }
}
