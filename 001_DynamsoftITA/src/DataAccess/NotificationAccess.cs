using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// Reads and writes the ITA_Notification rows that hold, per issue type, which event sends
    /// e-mail and in what format. It uses the caller's DbProvider, so its work joins the caller's
    /// transaction.
    /// </summary>
    public class NotificationAccess
    {
        //ITA_Notification
        #region public const string fieldName
        /// declare the constant of the fields.
        public static string NotificationId = "NotificationId";
        /// <summary>
        /// These names are used both as column names and as parameter names.
        /// </summary>
        public static string IssueTypeId = "IssueTypeId";
        public static string EventName = "EventName";
        public static string EventType = "EventType";
        public static string EventFieldId = "EventFieldId";
        public static string FieldValue = "FieldValue";
        public static string IsHTML = "IsHTML";
        public static string IsIncludeComment = "IsIncludeComment";
        #endregion
        private DbProvider m_objDbProvider;

        #region public DbProvider GetDbProvider()
        /// <summary>
        /// Gets the DbProvider.
        /// </summary>
        /// <returns>The DbProvider.</returns>
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        } 
        #endregion

        #region public NotificationAccess( DbProvider objDbProvider)
        public NotificationAccess(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        } 
        #endregion

        #region public DataResultTable SelectByNotificationId( int iNotificationId )
        public DataResultTable SelectByNotificationId(int iNotificationId)
        {
            // The id is an int, so the concatenated filter holds only digits.
            string strJoinFilter = " WHERE " + NotificationId + " = " + iNotificationId;
            SqlStatement objSqlStatement = this.GetSelectStatement(strJoinFilter);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
        #endregion

        public DataResultTable SelectByIssueTypeIdAndEventType(int iIssueTypeId, EnumEventType enumEventType)
        {
            // The event type is stored as its integer enum value, matching Insert.
            string strJoinFilter = " WHERE " + IssueTypeId + " = " + iIssueTypeId + " AND EventType = " + (int)enumEventType;
            SqlStatement objSqlStatement = this.GetSelectStatement(strJoinFilter);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectByIssueTypeId(int iIssueTypeId)
        {
            // The filter string also carries the ORDER BY, because GetSelectStatement appends it
            // after FROM.
            string strJoinFilter = " WHERE " + IssueTypeId + " = " + iIssueTypeId + " ORDER BY " + EventName;
            SqlStatement objSqlStatement = this.GetSelectStatement(strJoinFilter);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        #region public DataResultTable SelectByFieldId(int iEventFieldId)
        /// <summary>
        /// gets the information of the notifications by given event fieldId
        /// </summary>
        /// <param name="iEventFieldId">the event fieldId</param>
        /// <returns></returns>
        public DataResultTable SelectByFieldId(int iEventFieldId)
        {
            string strJoinFilter = " WHERE " + EventFieldId + " = " + iEventFieldId;
            SqlStatement objSqlStatement = this.GetSelectStatement(strJoinFilter);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
        #endregion
        #region public DataResultTable SelectByIssueTypeIdAndFieldId(int iIssueTypeId,int iEventFieldId)
        /// <summary>
        /// gets the information of the notification by given event fieldId and issuetypeId.
        /// </summary>
        /// <param name="iIssueTypeId">the issue type id</param>
        /// <param name="iEventFieldId">the event field id</param>
        /// <returns>the information of the notification</returns>
        public DataResultTable SelectByIssueTypeIdAndFieldId(int iIssueTypeId, int iEventFieldId)
        {
            string strJoinFilter = " WHERE " + EventFieldId + " = " + iEventFieldId + " and " + IssueTypeId + " = " + iIssueTypeId;
            SqlStatement objSqlStatement = this.GetSelectStatement(strJoinFilter);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
        #endregion

        #region public DataResultTable SelectByEventNameInTheIssueType(int iIssueTypeId, string strEventName)
        /// <summary>
        /// gets the information of the notification by given event and issue id.
        /// </summary>
        /// <param name="iIssueTypeId">the issue type id</param>
        /// <param name="strEventName">the event name</param>
        /// <returns>the information of the notification</returns>
        public DataResultTable SelectByEventNameInTheIssueType(int iIssueTypeId, string strEventName)
        {
            // {0} and {1} correspond to the two parameters added below. Keep their order in step
            // with the placeholders.
            string strJoinFilter = " WHERE " + IssueTypeId + "={0} AND " + EventName + "={1} ORDER BY " + EventName;
            SqlStatement objSqlStatement = this.GetSelectStatement(strJoinFilter);
            objSqlStatement.AddDbParameter(new DbParameter(IssueTypeId, iIssueTypeId));
            objSqlStatement.AddDbParameter(new DbParameter(EventName, strEventName));
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
        #endregion
        #region public int Insert( int iIssueTypeId, EnumEventType enumEventType, string strEventName, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment )
        /// <summary>
        /// insert a record into table 'ITA_Notification'
        /// </summary>
        /// <param name="iIssueTypeId">the issuetype id</param>
        /// <param name="enumEventType">the event type</param>
        /// <param name="strEventName">the event name</param>
        /// <param name="enumEmailBodyFormat">the email body format</param>
        /// <param name="isIncludeComment">is include comment</param>
        /// <returns>the notification id</returns>
        public int Insert(int iIssueTypeId, EnumEventType enumEventType, string strEventName, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment)
        {
            // The id comes from SequenceAccess before the insert and is returned to the caller.
            // The result of Add is not checked.
            int iNotificationId = SequenceAccess.GetNextId(GetTableName(), this.m_objDbProvider);

            AddStatement objSqlStatement = new AddStatement();
            objSqlStatement.SetTableName(GetTableName());
            objSqlStatement.AddDbParameter(new DbParameter(NotificationId, iNotificationId));
            objSqlStatement.AddDbParameter(new DbParameter(IssueTypeId, iIssueTypeId));
            objSqlStatement.AddDbParameter(new DbParameter(EventType, (int)enumEventType));
            // The event name is passed as NVarChar with length 256.
            objSqlStatement.AddDbParameter(new DbParameter(EventName, DBTYPE.NVarChar, 256, strEventName));
            // Every format other than HTML is stored as false.
            bool isHTML = (enumEmailBodyFormat == EnumEmailBodyFormat.HTML) ? true : false;
            objSqlStatement.AddDbParameter(new DbParameter(IsHTML, isHTML));
            objSqlStatement.AddDbParameter(new DbParameter(IsIncludeComment, isIncludeComment));
            m_objDbProvider.Add(objSqlStatement);
            return iNotificationId;
        }
        #endregion

        #region public int Insert( int iIssueTypeId, EnumEventType enumEventType, string strEventName, int iEventFieldId, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment )
        /// <summary>
        /// insert a record into table ITA_Notification
        /// </summary>
        /// <param name="iIssueTypeId">the issuetype id</param>
        /// <param name="enumEventType">the eventType</param>
        /// <param name="strEventName">the eventName</param>
        /// <param name="iEventFieldId">the eventFieldId</param>
        /// <param name="enumEmailBodyFormat">the enum of email body format</param>
        /// <param name="isIncludeComment">whether include comment in email</param>
        /// <returns>the notification id</returns>
        public int Insert(int iIssueTypeId, EnumEventType enumEventType, string strEventName, int iEventFieldId, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment)
        {
            int iNotificationId = SequenceAccess.GetNextId(GetTableName(), this.m_objDbProvider);

            AddStatement objSqlStatement = new AddStatement();
            objSqlStatement.SetTableName(GetTableName());
            objSqlStatement.AddDbParameter(new DbParameter(NotificationId, iNotificationId));
            objSqlStatement.AddDbParameter(new DbParameter(IssueTypeId, iIssueTypeId));
            objSqlStatement.AddDbParameter(new DbParameter(EventType, (int)enumEventType));
            objSqlStatement.AddDbParameter(new DbParameter(EventName, DBTYPE.NVarChar, 256, strEventName));
            objSqlStatement.AddDbParameter(new DbParameter(EventFieldId, iEventFieldId));
            bool isHTML = (enumEmailBodyFormat == EnumEmailBodyFormat.HTML) ? true : false;
            objSqlStatement.AddDbParameter(new DbParameter(IsHTML, isHTML));
            objSqlStatement.AddDbParameter(new DbParameter(IsIncludeComment, isIncludeComment));

            m_objDbProvider.Add(objSqlStatement);
            return iNotificationId;
        }
        #endregion
        #region public void Update( int iNotificationId, string strEventName, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment )
        /// <summary>
        /// update the record in table ITA_Notification
        /// </summary>
        /// <param name="iNotificationId">the notification id</param>
        /// <param name="strEventName">the event name</param>
        /// <param name="enumEmailBodyFormat">the email body format</param>
        /// <param name="isIncludeComment">whether include comment in email</param>
        public void Update(int iNotificationId, string strEventName, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment)
        {
            UpdateStatement objSqlStatement = new UpdateStatement();
            objSqlStatement.SetTableName(GetTableName());
            // Only the row with this id is updated. IssueTypeId and EventType are not changed.
            objSqlStatement.SetCondition(NotificationId + " = " + iNotificationId);
            objSqlStatement.AddDbParameter(new DbParameter(EventName, DBTYPE.NVarChar, 256, strEventName));
            bool isHTML = (enumEmailBodyFormat == EnumEmailBodyFormat.HTML) ? true : false;
            objSqlStatement.AddDbParameter(new DbParameter(IsHTML, isHTML));
            objSqlStatement.AddDbParameter(new DbParameter(IsIncludeComment, isIncludeComment));
            m_objDbProvider.Update(objSqlStatement);
        }
        #endregion

        #region public void Update( int iNotificationId, string strEventName, int iEventFieldId, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment )
        /// <summary>
        /// update the record in table ITA_Notification
        /// </summary>
        /// <param name="iNotificationId">the notification id</param>
        /// <param name="strEventName">the event name</param>
        /// <param name="iEventFieldId">the event field id</param>
        /// <param name="enumEmailBodyFormat">the email body format</param>
        /// <param name="isIncludeComment">whether include comment in email</param>
        public void Update(int iNotificationId, string strEventName, int iEventFieldId, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment)
        {
            UpdateStatement objSqlStatement = new UpdateStatement();
            objSqlStatement.SetTableName(GetTableName());
            objSqlStatement.SetCondition(NotificationId + " = " + iNotificationId);
            objSqlStatement.AddDbParameter(new DbParameter(EventName, DBTYPE.NVarChar, 256, strEventName));
            bool isHTML = (enumEmailBodyFormat == EnumEmailBodyFormat.HTML) ? true : false;
            // Unlike the other overload, this one also overwrites EventFieldId.
            objSqlStatement.AddDbParameter(new DbParameter(EventFieldId, iEventFieldId));
            objSqlStatement.AddDbParameter(new DbParameter(IsHTML, isHTML));
            objSqlStatement.AddDbParameter(new DbParameter(IsIncludeComment, isIncludeComment));
            m_objDbProvider.Update(objSqlStatement);
        }
        #endregion

        #region public void Delete( int iNotificationId )
        /// <summary>
        /// delete a record from table 'Notificaiton'
        /// </summary>
        /// <param name="iNotificationId">the notification id</param>
        public void Delete(int iNotificationId)
        {
            DeleteStatement objSqlStatement = new DeleteStatement();
            objSqlStatement.SetTableName(GetTableName());
            objSqlStatement.SetCondition(NotificationId + " = " + iNotificationId);
            m_objDbProvider.Delete(objSqlStatement);
        }
        #endregion

        #region public static string GetTableName()
        /// <summary>
        /// gets the name of the talble
        /// </summary>
        /// <returns>the name of the talble</returns>
        public static string GetTableName()
        {
            // The table name also qualifies every column in GetSelectStatement and keys the id
            // sequence.
            return "ITA_Notification";
        }
        #endregion

        #region   private SqlStatement GetSelectStatemnet()
        /// <summary>
        ///  gets the sql statement object by the given join filter
        /// </summary>
        /// <param name="sqlJoinFilter">the given join filter</param>
        /// <returns>the sql statement object</returns>
        private SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            // Each column is aliased to its bare name, so callers read results by these field
            // constants.
            StringBuilder strSQL = new StringBuilder("SELECT ");
            strSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), NotificationId);
            strSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueTypeId);
            strSQL.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), EventFieldId);
            strSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsIncludeComment);
            strSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsHTML);
            strSQL.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), EventType);
            strSQL.AppendFormat("{0}.{1} AS {1} ", GetTableName(), EventName);
            // The filter is appended directly after the table name. It must begin with a space and
            // WHERE or ORDER BY, or be empty.
            strSQL.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
            SqlStatement objSqlStatement = new SqlStatement(strSQL);
            return objSqlStatement;
        }
        #endregion
    }
}
