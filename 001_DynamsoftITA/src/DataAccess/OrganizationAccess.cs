/*
 * Reads and writes organization records by joining tbOrganization with tbITAOrganization, and
 * queues outgoing mail rows in tbIssueEmailLog. Each instance holds the DbProvider given to its
 * constructor and sends every statement through it. The three select methods share GetSELECT,
 * which ends after the join condition so each one can append its own WHERE clause. The static
 * string fields hold column names, used both as DbParameter names and inside hand-built
 * conditions.
 */
using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    public class OrganizationAccess
    {
        /// <summary>
        /// Column names from the two joined organization tables, used as parameter names and in SQL
        /// conditions.
        /// </summary>
        public static string OrganizationId = "OrganizationID";
        public static string Email = "Email";
        public static string CompanyName = "CompanyName";
        public static string IsActive = "IsActive";
        public static string IsDBDelete = "IsDBDelete";
        public static string LastAttemptedLoginTime = "LastAttemptedLoginTime";
        public static string DBServerIP = "DBServerIP";

        /// <summary>
        /// Column names of tbIssueEmailLog, all filled by AddEmail.
        /// </summary>
        public static string EmailLogId = "EmailLogId";
        public static string ToAddresses = "ToAddresses";
        public static string CCAddresses = "CCAddresses";
        public static string Subject = "Subject";
        public static string Body = "Body";
        public static string BodyFormat = "BodyFormat";
        public static string Priority = "Priority";
        public static string FailTimes = "FailTimes";
        public static string Status = "Status";
        public static string Type = "Type";
        public static string CreateDate = "CreateDate";
        public static string AttachmentType = "AttachmentType";
        public static string AttachmentContent = "AttachmentContent";
        public static string OrganizationID = "OrganizationID";
        public static string ProductID = "ProductID";
        public static string EventID = "EventID";

        private DbProvider m_objDbProvider;

        #region "公共方法"
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        public OrganizationAccess(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }

        public DataResultTable SelectOrganizationByEmail(string strEmail)
        {
            // The email is passed as a DbParameter with the {0} marker in the text, while the id
            // lookup below writes its long value straight into the SQL.
            string strSELECT = GetSELECT() + " WHERE Email = {0}";
            SqlStatement objST = new SqlStatement(strSELECT);
            objST.AddDbParameter(new DbParameter(Email, strEmail));
            DataResultTable dt = m_objDbProvider.SelectTable(objST);
            return dt;
        }

        public DataResultTable SelectOrganizationById(long lOrganizationId)
        {
            // The column is qualified with tbITAOrganization because both joined tables have an
            // OrganizationID column.
            string strSELECT = GetSELECT() + " WHERE tbITAOrganization.OrganizationId = " + lOrganizationId;
            SqlStatement objST = new SqlStatement(strSELECT);
            DataResultTable dt = m_objDbProvider.SelectTable(objST);
            return dt;
        }

        public DataResultTable SelectOrganizationNeedSendEmail()
        {
            // Keeps active, not deleted organizations whose last attempted login is at or after
            // local midnight at the start of the day seven days back. A run at 15:30 therefore
            // reaches back seven days and fifteen and a half hours. Rows with a null time are left
            // out.
            string strSELECT = GetSELECT() + " WHERE tbITAOrganization.IsActive = 1 and tbITAOrganization.IsDBDelete = 0 and LastAttemptedLoginTime is not null and LastAttemptedLoginTime >='" + DateTime.Now.AddDays(-7).Date.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            SqlStatement objST = new SqlStatement(strSELECT);
            DataResultTable dt = m_objDbProvider.SelectTable(objST);
            return dt;
        }

        public string GetSELECT()
        {
            // This is an inner join, so an organization without a tbITAOrganization row never
            // appears. The string ends with a space so a WHERE clause can be appended directly.
            string strSELECT = "Select tbOrganization.OrganizationID, tbOrganization.Email AS Email, tbOrganization.CompanyName,  tbITAOrganization.IsActive, tbITAOrganization.IsDBDelete, tbITAOrganization.DBServerIP,  tbITAOrganization.LastAttemptedLoginTime"
            + " FROM tbOrganization JOIN tbITAOrganization "
            + " ON tbOrganization.OrganizationID = tbITAOrganization.OrganizationID ";
            return strSELECT;
        }

        public void UpdateLastAttemptedLoginTime(long lOrganizationID, DateTime dtLastAttemptedLoginTime)
        {
            UpdateStatement objST = new UpdateStatement();
            objST.SetTableName("tbITAOrganization");
            // Only tbITAOrganization rows with this id are changed, and the set list holds just
            // the one timestamp column.
            objST.SetCondition(OrganizationId + " = " + lOrganizationID);
            objST.AddDbParameter(new DbParameter(LastAttemptedLoginTime, DBTYPE.DateTime, 8, dtLastAttemptedLoginTime));
            m_objDbProvider.Update(objST);
        }

        /// <summary>
        /// Inserts one row into tbIssueEmailLog and returns the id that AddReturnId reports. Only
        /// the recipient, subject, body, creation date and organization come from the caller.
        /// BodyFormat is true; Priority, FailTimes, Status, Type, EventID and AttachmentType start
        /// at 0; ProductID is fixed at 2; the attachment content is blank.
        /// </summary>
        public long AddEmail(String strToAddresses, String strSubject, String strBody, DateTime dtCreateDate, long lOrganizationID)
        {
            AddStatement objST = new AddStatement();
            objST.SetTableName("tbIssueEmailLog");
            objST.AddDbParameter(new DbParameter(ToAddresses, DBTYPE.NVarChar, 64, strToAddresses));
            objST.AddDbParameter(new DbParameter(Subject, DBTYPE.NVarChar, 3000, strSubject));
            objST.AddDbParameter(new DbParameter(Body, DBTYPE.NText, 0, strBody));
            objST.AddDbParameter(new DbParameter(BodyFormat, true));
            objST.AddDbParameter(new DbParameter(Priority, 0));
            objST.AddDbParameter(new DbParameter(FailTimes, 0));
            objST.AddDbParameter(new DbParameter(Status, 0));
            objST.AddDbParameter(new DbParameter(Type, 0));
            objST.AddDbParameter(new DbParameter(CreateDate, dtCreateDate));
            objST.AddDbParameter(new DbParameter(OrganizationID, lOrganizationID));
            objST.AddDbParameter(new DbParameter(ProductID, 2));
            objST.AddDbParameter(new DbParameter(EventID, 0));
            objST.AddDbParameter(new DbParameter(AttachmentType, 0));
            objST.AddDbParameter(new DbParameter(AttachmentContent, DBTYPE.NText, 0, ""));
            return m_objDbProvider.AddReturnId(objST);
        }

        #endregion
        #region "私有方法"

        /// <summary>
        /// Names the base table of the join, though the methods above write their table names
        /// inline rather than calling this.
        /// </summary>
        public static string GetTableName()
        {
            return "tbOrganization";
        }
        #endregion

    }
}
