/*
 * Stores field values belonging to notifications in ITA_Notification_Detail through a DbProvider.
 * Insert takes its key from SequenceAccess.GetNextId for this table, writes it explicitly and
 * returns it, so callers get the new id without reading it back. Selects share GetSelectStatement
 * with a WHERE tail built from an id. Update and Delete build their conditions the same way.
 * Details can be removed one at a time by detail id or all together by notification id.
 */
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
	public class NotificationDetailAccess
	{
		public static string Notification_DetailId = "Notification_DetailId";
		public static string NotificationId = "NotificationId";
		public static string FieldValue = "FieldValue";

		/// <summary>
		/// Set once by the constructor, which stores it as given.
		/// </summary>
		private Dynamsoft.ITA.Framework.DbProvider m_objDbProvider;

		public Dynamsoft.ITA.Framework.DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public NotificationDetailAccess(Dynamsoft.ITA.Framework.DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
        /// <summary>
        /// Filters on the detail key, concatenated into the WHERE text.
        /// </summary>
        public Dynamsoft.ITA.Framework.DataResultTable SelectByNotification_DetailId(int iNotification_DetailId)
		{
			string sqlJoinFilter = " WHERE " + NotificationDetailAccess.Notification_DetailId + " = " + iNotification_DetailId;
			Dynamsoft.ITA.Framework.SqlStatement sqlResult = this.GetSelectStatement(sqlJoinFilter);

			return m_objDbProvider.SelectTable (sqlResult);
  		}

        /// <summary>
        /// Returns all details of one notification; the statement has no ORDER BY, so their order
        /// is not fixed.
        /// </summary>
        public Dynamsoft.ITA.Framework.DataResultTable SelectByNotificationId(int iNotificationId)
		{
			string sqlJoinFilter = " WHERE " + NotificationDetailAccess.NotificationId + " = " + iNotificationId;
			Dynamsoft.ITA.Framework.SqlStatement sqlResult = this.GetSelectStatement(sqlJoinFilter);

			return m_objDbProvider.SelectTable (sqlResult);
  		}

		public int Insert(  int iNotificationId,
                            string strFieldValue)
		{
            // The key is drawn from the sequence before the insert and passed as
            // Notification_DetailId, because the insert does not ask the database for an id.
            int iNextId = Dynamsoft.ITA.Framework.SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);
			Dynamsoft.ITA.Framework.AddStatement sqlAdd = new Dynamsoft.ITA.Framework.AddStatement();

			sqlAdd.SetTableName(GetTableName());
            sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(NotificationDetailAccess.Notification_DetailId, iNextId));
			sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(NotificationDetailAccess.NotificationId, iNotificationId));
			// FieldValue is passed here without an explicit type or size, while Update sends it as
			// NVarChar(512).
			sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(NotificationDetailAccess.FieldValue, strFieldValue));

			m_objDbProvider.Add(sqlAdd);

			return iNextId;
		}
		
		/// <summary>
		/// Rewrites both NotificationId and FieldValue, so an update can also move a detail to
		/// another notification.
		/// </summary>
		public void Update(int iNotification_DetailId, int iNotificationId, string strFieldValue)
		{
			Dynamsoft.ITA.Framework.UpdateStatement objSqlUpdate = new Dynamsoft.ITA.Framework.UpdateStatement();
			
			objSqlUpdate.SetTableName(GetTableName());
			objSqlUpdate.SetCondition(NotificationDetailAccess.Notification_DetailId + " = " + iNotification_DetailId);

			objSqlUpdate.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(NotificationDetailAccess.NotificationId, iNotificationId));
			objSqlUpdate.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(NotificationDetailAccess.FieldValue, Dynamsoft.ITA.Framework.DBTYPE.NVarChar, 512, strFieldValue));

			m_objDbProvider.Update(objSqlUpdate);
		}
        /// <summary>
        /// Removes only the row with this detail key.
        /// </summary>
        public void Delete(int iNotification_DetailId)
		{
			Dynamsoft.ITA.Framework.DeleteStatement objSqlDelete = new Dynamsoft.ITA.Framework.DeleteStatement();

			objSqlDelete.SetTableName(GetTableName());
			objSqlDelete.SetCondition(NotificationDetailAccess.Notification_DetailId + " = " + iNotification_DetailId);

			m_objDbProvider.Delete(objSqlDelete);
		}

        /// <summary>
        /// Removes every detail row of the notification in one statement.
        /// </summary>
        public void DeleteByNotificationId(int iNotificationId)
        {
            Dynamsoft.ITA.Framework.DeleteStatement objSqlDelete = new Dynamsoft.ITA.Framework.DeleteStatement();

            objSqlDelete.SetTableName(GetTableName());
            objSqlDelete.SetCondition(NotificationDetailAccess.NotificationId + " = " + iNotificationId);

            m_objDbProvider.Delete(objSqlDelete);
        }

		public static string GetTableName()
		{
			return "ITA_Notification_Detail";
		}

        /// <summary>
        /// Selects the three columns aliased to their own names; sqlJoinFilter follows the table
        /// name as it is, so an empty string returns every row.
        /// </summary>
        private Dynamsoft.ITA.Framework.SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            System.Text.StringBuilder sbdSQL = new System.Text.StringBuilder("SELECT ");

            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), NotificationDetailAccess.Notification_DetailId);
            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), NotificationDetailAccess.NotificationId);
            sbdSQL.AppendFormat("{0}.{1} AS {1} ", GetTableName(), NotificationDetailAccess.FieldValue);
            sbdSQL.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            Dynamsoft.ITA.Framework.SqlStatement sqlResult = new Dynamsoft.ITA.Framework.SqlStatement(sbdSQL);
            return sqlResult;
        }

    }
}
