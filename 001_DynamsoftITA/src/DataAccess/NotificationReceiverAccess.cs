/*
 * Reads, inserts and deletes ITA_NotificationReceiver rows, each linking a notification to one
 * receiver, identified by a receiver type and either a user or group id or an email address. Every
 * select builds the same five-column SELECT through GetSelectStatement, appends its own WHERE
 * clause, and runs it on the DbProvider passed to the constructor. Inserts take their id from
 * SequenceAccess before writing, and all statements use the column names held in the static fields
 * at the end.
 */
using System.Text;

using Dynamsoft.ITA.Framework;


namespace Dynamsoft.ITA.DataAccess
{
	public class NotificationReceiverAccess
	{
		/// <summary>
		/// Set once by the constructor; every select, insert and delete in the class runs through
		/// this provider.
		/// </summary>
		private DbProvider m_objDbProvider;

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public NotificationReceiverAccess(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;

		}


		public DataResultTable SelectByNotificationReceiverId(int iNotificationReceiverId)
		{
			// The integer id is concatenated into the WHERE text, so the query carries no
			// parameters.
			string whereClause = " WHERE " + NotificationReceiverId + " = " +iNotificationReceiverId;
			SqlStatement sqlSelect = GetSelectStatement(whereClause);
			return m_objDbProvider.SelectTable(sqlSelect);
		}

		public DataResultTable SelectByNotificationId(int iNotificationId)
		{
			string whereClause = " WHERE " + NotificationId + " = " +iNotificationId;
			SqlStatement sqlSelect = GetSelectStatement(whereClause);
			return m_objDbProvider.SelectTable(sqlSelect);
		}

		public DataResultTable SelectByUserOrGroupId(int iNotificationId, int iUserOrGroupId, bool isUser)
		{
			// The same number can name a user or a group, so ReceiverType is added to the filter
			// to tell them apart; for example isUser false, notification 7 and id 3 gives WHERE
			// NotificationId = 7 AND UserOrGroupId = 3 AND ReceiverType = the integer value of
			// enumGroup.
			EnumNotificationReceiverType enumReceiverType;
			if(isUser)
				enumReceiverType = EnumNotificationReceiverType.enumUser;
			else
				enumReceiverType = EnumNotificationReceiverType.enumGroup;

			string whereClause = " WHERE " + NotificationId + " = " +iNotificationId
				+" AND " + UserOrGroupId + " = " + iUserOrGroupId 
				+ " AND " + ReceiverType + " = " + (int)enumReceiverType; 
			SqlStatement sqlSelect = GetSelectStatement(whereClause);
			return m_objDbProvider.SelectTable(sqlSelect);
		}

		public DataResultTable SelectAssignedToReceiver(int iNotificationId)
		{
			// This and the two selects after it differ only in the receiver type they require, so
			// each returns the receivers of one kind for the notification.
			string whereClause = " WHERE " + NotificationId + " = " +iNotificationId
				+" AND " + ReceiverType + " = " + (int)EnumNotificationReceiverType.enumAssignedTo ;
			SqlStatement sqlSelect = GetSelectStatement(whereClause);
			return m_objDbProvider.SelectTable(sqlSelect);
		}

		public DataResultTable SelectCreatedByReceiver(int iNotificationId)
		{
			string whereClause = " WHERE " + NotificationId + " = " +iNotificationId
				+" AND " + ReceiverType + " = " + (int)EnumNotificationReceiverType.enumCreatedBy ;
			SqlStatement sqlSelect = GetSelectStatement(whereClause);
			return m_objDbProvider.SelectTable(sqlSelect);
		}

		public DataResultTable SelectWatcherReceiver(int iNotificationId)
		{
			string whereClause = " WHERE " + NotificationId + " = " +iNotificationId
				+" AND " + ReceiverType + " = " + (int)EnumNotificationReceiverType.enumWatcher;
			SqlStatement sqlSelect = GetSelectStatement(whereClause);
			return m_objDbProvider.SelectTable(sqlSelect);
		}

		public DataResultTable SelectByEmailAddress(int iNotificationId, string strEmailAddress)
		{
			// Unlike the other selects, this filter uses numbered placeholders and passes its
			// values as DbParameter objects, keeping the email text out of the SQL string; the
			// parameters are added below in placeholder order.
			string whereClause = " WHERE " + NotificationId + "={0} " 
				+ " AND " + EmailAddress + "={1} "
				+ " AND " + ReceiverType + "={2} ";
			SqlStatement sqlSelect = GetSelectStatement(whereClause);

			sqlSelect.AddDbParameter(new DbParameter(NotificationId, iNotificationId));
			sqlSelect.AddDbParameter(new DbParameter(EmailAddress, strEmailAddress));
			sqlSelect.AddDbParameter(new DbParameter(ReceiverType, (int)EnumNotificationReceiverType.enumEmailAddress));

			return m_objDbProvider.SelectTable(sqlSelect);
		}
		
		//Perform the insert operation. 
		public int Insert(int iNotificationId, EnumNotificationReceiverType enumReceiverType, 
			int iUserOrGroupId, string strEmailAddress)
		{
			// The new id comes from SequenceAccess before the row is written, so it can be
			// returned without reading the row back.
			int iNotificationReceiverId = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);;
			AddStatement sqlAdd = new AddStatement();
			sqlAdd.SetTableName(GetTableName());
			sqlAdd.AddDbParameter(new DbParameter(NotificationReceiverId, iNotificationReceiverId));
			// The email is sent as NVarChar of size 256 and is written for every receiver type,
			// not only email receivers.
			sqlAdd.AddDbParameter(new DbParameter(EmailAddress, DBTYPE.NVarChar,256,strEmailAddress));
			sqlAdd.AddDbParameter(new DbParameter(NotificationId, iNotificationId));
			sqlAdd.AddDbParameter(new DbParameter(ReceiverType, (int)enumReceiverType));
			sqlAdd.AddDbParameter(new DbParameter(UserOrGroupId, iUserOrGroupId));
			m_objDbProvider.Add(sqlAdd);
			return iNotificationReceiverId;
		}
		//Perform the delete operation by specified receiver id. 
		public void Delete(int iNotificationReceiverId)
		{
			DeleteStatement sqlDelete = new DeleteStatement();
			sqlDelete.SetTableName(GetTableName());
			sqlDelete.SetCondition(NotificationReceiverId + " = " + iNotificationReceiverId);
			m_objDbProvider.Delete(sqlDelete);
		}

		public void DeleteTheUserOrGroupInTheNotification(int iUserOrGroupId,bool isUser,int iNotificationId)
		{
			DeleteStatement sqlDelete = new DeleteStatement();
			// Uses the same three-part condition as SelectByUserOrGroupId, so it removes the rows
			// that select would return for these arguments.
			EnumNotificationReceiverType enumUserOrGroup = (isUser?EnumNotificationReceiverType.enumUser:EnumNotificationReceiverType.enumGroup);

			sqlDelete.SetTableName(GetTableName());
			sqlDelete.SetCondition(NotificationId + " = " + iNotificationId
				+" AND " + UserOrGroupId + " = " + iUserOrGroupId 
				+ " AND " + ReceiverType + " = " + (int)enumUserOrGroup); 

			m_objDbProvider.Delete(sqlDelete);
		}
		public static string GetTableName()
		{
			return "ITA_NotificationReceiver";
		}
		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			StringBuilder sqlSelectBuilder = new StringBuilder("SELECT ");
			sqlSelectBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), NotificationReceiverId);
			sqlSelectBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), NotificationId);
			sqlSelectBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), ReceiverType);
			sqlSelectBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserOrGroupId);
			// The last column ends with a space instead of a comma, so the column list closes
			// cleanly before FROM.
			sqlSelectBuilder.AppendFormat("{0}.{1} AS {1} ", GetTableName(), EmailAddress);
			// The filter text goes right after the table name, so callers may pass a WHERE clause,
			// a JOIN followed by WHERE, or an empty string for all rows.
			sqlSelectBuilder.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);//must have a blank before word 'FROM'

			SqlStatement sqlNotificationReceiverSelect;
			sqlNotificationReceiverSelect = new SqlStatement(sqlSelectBuilder);
			return sqlNotificationReceiverSelect;
		}


		/// <summary>
		/// These names are used both inside the SQL text and as the names of the DbParameter
		/// values.
		/// </summary>
		public static string NotificationReceiverId = "NotificationReceiverId";
		public static string NotificationId = "NotificationId";
		public static string ReceiverType = "ReceiverType";
		public static string UserOrGroupId = "UserOrGroupId";
		public static string EmailAddress = "EmailAddress";

	}
}
