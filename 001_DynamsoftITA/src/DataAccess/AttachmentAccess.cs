using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	///  Data access class "AttachmentAccess", response to access data about one attachment.
	/// </summary>
	public class AttachmentAccess
	{
		/// <summary>
		///  All data field name.
		/// </summary>
		public static string AttachmentId = "AttachmentId";
		public static string IssueId = "IssueId";
		public static string FileName = "FileName";
		/// <summary>
		/// The member is named CreatedDate but the column it names is CreateTime; the string value
		/// is what reaches the SQL.
		/// </summary>
		public static string CreatedDate = "CreateTime";
		public static string FileType = "FileType";
		public static string FileLength = "FileLength";
		public static string FileContent  = "FileContent";
		public static string Description = "Description";
		private DbProvider m_objDbProvider;

		/// <summary>
		///  Get the name of the table.
		/// </summary>
		/// <return>
		///  name string
		/// </return>
		public static string GetTableName()
		{
			return "ITA_Issue_Attachment";
		}

		/// <summary>
		///  Get the DbProvider object.
		/// </summary>
		/// <return>
		///  DbProvider object
		/// </return>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		///  Comstuct a SELECT SqlStatement of table Attachment.
		/// </summary>
		/// <return>
		///  SELECT SqlStatement
		/// </return>
		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			StringBuilder sbSql = new StringBuilder("SELECT ");
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), AttachmentId);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueId);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), FileName);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), CreatedDate);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), FileType);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), FileLength);
			// FileContent is part of this statement, so every row read through it carries the full
			// file bytes.
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), FileContent);
			sbSql.AppendFormat("{0}.{1} AS {1} ", GetTableName(), Description);
			// sqlJoinFilter is appended right after the table name as given, so it must start with
			// a space and hold its own WHERE or JOIN text.
			sbSql.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
			return new SqlStatement(sbSql);
		}

		 
		/// <summary>
		///  Constructor of AttachmentAccess.
		///  Request the DbProvider object.
		/// </summary>
		public AttachmentAccess( DbProvider objDbProvider)
		{
			this.m_objDbProvider = objDbProvider;
		}

		/// <summary>
		///  Insert a new attachment record into table ITA_Issue_Attachment.
		/// </summary>
		/// <param name="strFileName">
		///  The fileName of attachment as "filename.txt".
		/// </param>
		/// <param name="lCreatedDate">
		///  The attachment create date time in millisecond since 1970.
		/// </param>
		/// <param name="strFileType">
		///  the type of the file.like  "TIF"
		/// </param>
		/// <param name="iFileLength">
		///  the length of the file.
		/// </param>
		/// <param name="aryFileContent">
		///  the Content of the file.
		/// </param>
		/// <param name="strDescription">
		///  the description of the file.
		/// </param>
		/// <return>
		///  The new attachment id. 
		/// </return>
		public long Insert(
			string strFileName,long lCreatedDate,
			string strFileType,int iFileLength,byte[] aryFileContent,
			string strDescription )
		{
			AddStatement objAddStatement = new AddStatement();
			objAddStatement.SetTableName(GetTableName());
			objAddStatement.AddDbParameter(new DbParameter(FileName,DBTYPE.NVarChar,256,strFileName));
			objAddStatement.AddDbParameter(new DbParameter(CreatedDate,lCreatedDate));
			objAddStatement.AddDbParameter(new DbParameter(FileType,DBTYPE.NVarChar,256,strFileType));
			objAddStatement.AddDbParameter(new DbParameter(FileLength,iFileLength));
			// The Image parameter is sized by iFileLength, so that value should match the length
			// of aryFileContent.
			objAddStatement.AddDbParameter(new DbParameter(FileContent,DBTYPE.Image,iFileLength,aryFileContent));
			objAddStatement.AddDbParameter(new DbParameter(Description,DBTYPE.NVarChar,512,strDescription));
			// Returns the id generated for the new row. IssueId is not set here; attachments are
			// tied to an issue later through UpdateIssueId.
			return m_objDbProvider.AddReturnId(objAddStatement);
		}

		/// <summary>
		///  Query attachment from the table by specifying  issue id.
		/// </summary>
		/// <param name="lIssueId">
		///  The issue id to query.
		/// </param>
		/// <return>
		///  a attachment ,  DataResultTable list,list count  maybe  >=0。
		/// </return>
		public DataResultTable SelectAttachmentInfoByIssueId( long lIssueId )
		{
			StringBuilder sbSql = new StringBuilder("SELECT ");
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), AttachmentId);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueId);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), FileName);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), CreatedDate);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), FileType);
			sbSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), FileLength);
			// Unlike GetSelectStatement, this column list leaves out FileContent, so listing an
			// issue's attachments does not load the file bytes.
			sbSql.AppendFormat("{0}.{1} AS {1} ", GetTableName(), Description);
			sbSql.AppendFormat(" FROM {0} ", GetTableName());
			// Rows come back ordered by file name.
			sbSql.AppendFormat(" Where IssueId={0} ORDER BY {1}", lIssueId, FileName);

			SqlStatement objSqlStatement = new SqlStatement(sbSql);
			return m_objDbProvider.SelectTable(objSqlStatement);
		}

		/// <summary>
		///  Query attachment from the table by specifying  attachment id.
		/// </summary>
		/// <param name="lAttachmentId">
		///  The attachment id to query.
		/// </param>
		/// <return>
		///  a attachment , a DataResultTable list. 
		/// </return>
		public DataResultTable SelectByAttachmentId(long lAttachmentId)
		{
			SqlStatement objSqlStatement = this.GetSelectStatement(" Where AttachmentId = " +lAttachmentId) ;
			return m_objDbProvider.SelectTable(objSqlStatement);
		}


 
		/// <summary>
		///  Update IssueId to the attachment in table ITA_Issue_Attachment.
		/// </summary>
		/// <param name="aryAttachmentId">
		///  The attachment ids need to update IssueId.
		/// </param>
		/// <param name="lIssueId">
		///  The new issue id to update. 
		/// </param>
		public void UpdateIssueId(long[] aryAttachmentId,long lIssueId)
		{
			// A null or empty array returns at once, so no UPDATE statement is built or sent.
			if( aryAttachmentId == null  )
				return;

			if( aryAttachmentId.Length ==0 )
				return ;

			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName(GetTableName());
			string strCondition = " AttachmentId in (";  
  			foreach(long lAttachmentIdTemp in aryAttachmentId){ 
				// Ids of zero or below are left out of the IN list, so only positive ids are
				// relinked.
				if( lAttachmentIdTemp > 0 )
					strCondition +=lAttachmentIdTemp +",";
			}
			// Drops the trailing comma left by the loop, e.g. " AttachmentId in (5,7," becomes "
			// AttachmentId in (5,7" before the closing parenthesis is added.
			if( !strCondition.EndsWith(",") )
				return;
			strCondition = strCondition.Substring( 0,(strCondition.Length-1 ) );
			strCondition +=")";
			objUpdateStatement.SetCondition(strCondition);
			objUpdateStatement.AddDbParameter(new DbParameter(IssueId,lIssueId));

			m_objDbProvider.Update(objUpdateStatement);
		}

		/// <summary>
		///  Delete the attachment by specifying issue id.
		/// </summary>
		/// <param name="lIssueId">
		///  The issue id to delete. 
		/// </param>
		public void Delete( long lIssueId )
		{
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());
			// Removes every attachment of the issue in one statement.
			objDeleteStatement.SetCondition(" IssueId = " + lIssueId);
			m_objDbProvider.Delete(objDeleteStatement);
		}

		/// <summary>
		///  Delete the attachment by specifying attachment id array.
		/// </summary>
		/// <param name="aryAttachmentId">
		///  The attachment id array to delete.     
		/// </param>
		public void Delete( long[] aryAttachmentId )
		{
			// A null or empty array returns at once, so no DELETE statement is built or sent.
			if( aryAttachmentId == null  )
				return;

			if( aryAttachmentId.Length ==0 )
				return ;

			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());
			string strCondition = " AttachmentId in (";
			foreach(long lAttachmentIdTemp in aryAttachmentId){ 
				// Ids of zero or below are left out of the IN list, so only positive ids are
				// deleted.
				if( lAttachmentIdTemp > 0 )
					strCondition +=lAttachmentIdTemp +",";
			}
			// Drops the trailing comma left by the loop, e.g. " AttachmentId in (3,9," becomes "
			// AttachmentId in (3,9" before the closing parenthesis is added.
			if( !strCondition.EndsWith(",") )
				return;
			strCondition = strCondition.Substring( 0,(strCondition.Length-1 ) );
			strCondition +=")";
			objDeleteStatement.SetCondition(strCondition);

			m_objDbProvider.Delete(objDeleteStatement);
		}

		/// <summary>
		///  Get count of attachment by issue id.
		/// </summary>
		/// <param name="lIssueId">
		///  the issue id to search.
		/// </param>
		/// <return>
		///  the count of attachment in the issue.
		/// </return>
		public int GetAttachmentCountByIssueId(long lIssueId)
		{
			StringBuilder sbSql = new StringBuilder("SELECT ");
			// Only the id column is read, because just the row count is used.
			sbSql.AppendFormat("{0}.{1} AS {1} ", GetTableName(), AttachmentId);
			sbSql.AppendFormat(" FROM {0} ", GetTableName());
			sbSql.AppendFormat(" Where IssueId={0}", lIssueId);
			SqlStatement objSqlStatement = new SqlStatement(sbSql);
			DataResultTable objDataResultTable = m_objDbProvider.SelectTable(objSqlStatement);
			int iRetCount = 0;
			// A null result table counts as zero attachments.
			if(objDataResultTable!=null)
				iRetCount = objDataResultTable.GetRows().Count;
			return iRetCount;
		}
	}
}
