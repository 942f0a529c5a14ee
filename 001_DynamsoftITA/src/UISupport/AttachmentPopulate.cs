/*
 * Builds a four-column display table of attachments that combines an issue's stored attachments
 * with extra attachment ids passed by the caller. Stored rows come first, in the order
 * GetAttachmentsOrderByName returns them, and the extra ids follow in array order. Both paths pass
 * the file name through Common.FilterHtmlAndScript and the description through
 * Common.DisplayMultiLineString. Both also convert the creation time to local time and then to a
 * display string, leaving the date empty when that conversion throws.
 */
using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// Summary description for AttachmentPopulate.
    /// </summary>
    public class AttachmentPopulate
    {
        private DbProvider m_objDbProvider;

        public AttachmentPopulate(DbProvider objDbProvider )
        {
            m_objDbProvider = objDbProvider;
        }

        #region GetAttachments
        /// <summary>
        /// An issue id of zero or less skips the stored attachments, so only the inserted ids are
        /// listed. aryInsertedAttachmentId must not be null because its Length is read. Any id in
        /// it that is zero or less is skipped.
        /// </summary>
        public DataResultTable GetAttachments( long lIssueId, long[] aryInsertedAttachmentId)
        {
            DataResultTable returnTable = new DataResultTable();
            returnTable.GetColumns().AddColumn( "AttachmentId");
            returnTable.GetColumns().AddColumn( "FileName" );
            returnTable.GetColumns().AddColumn( "Description" );
            returnTable.GetColumns().AddColumn( "CreatedDate" );

            DateTimeHelper objDateTimeHelper = new DateTimeHelper();

            if ( lIssueId > 0 )
            {
                IssueAttachments objIssueAttachments = new IssueAttachments(lIssueId, m_objDbProvider );
                DataResultTable resultTable = objIssueAttachments.GetAttachmentsOrderByName();
                foreach( DataResultRow row in resultTable.GetRows() )
                {
                    DataResultRow newRow = returnTable.NewRow();
                    newRow.SetValue( "AttachmentId", row.GetInt64("AttachmentId"));

                    string strName = row.GetString("FileName");
                    newRow.SetValue( "FileName", Common.FilterHtmlAndScript( strName ) );

                    string strDesc = row.GetString("Description");
                    newRow.SetValue( "Description", Common.DisplayMultiLineString( strDesc ) );

                    // Stored rows read the time from the "CreateTime" column, but it is written to
                    // the output column "CreatedDate".
                    object objTime = row.GetValue( "CreateTime" );
                    string strTime = null;
                    if( objTime == null )
                        strTime = "";
                    else
                    {
                        // The cast throws when the stored value is not a DateTime. Any exception
                        // in this conversion leaves the date blank instead of dropping the row.
                        try
                        {
                            DateTime dt = (DateTime)objTime;
                            DateTime dt2 = objDateTimeHelper.ToLocalDateTime(dt);
                            strTime = objDateTimeHelper.ToDateTimeString(dt2);
                        }
                        catch(Exception)
                        {
                            strTime = "";
                        }
                    }

                    newRow.SetValue( "CreatedDate", strTime );
                    returnTable.GetRows().Add( newRow );
                }
            }

            for ( int i = 0; i <  aryInsertedAttachmentId.Length; i++ )
            {
                long lAttachmentId = aryInsertedAttachmentId[i];
                if ( lAttachmentId > 0 )
                {
                    // Nothing removes ids that also appear among the issue's stored attachments,
                    // so such an id yields a second row.
                    IssueAttachment objIssueAttachment = new IssueAttachment(lAttachmentId, m_objDbProvider );
                    DataResultRow newRow = returnTable.NewRow();
                    newRow.SetValue( "AttachmentId", objIssueAttachment.GetAttachmentId() );

                    string strName = objIssueAttachment.GetFileName();
                    newRow.SetValue( "FileName", Common.FilterHtmlAndScript( strName ) );

                    string strDesc = objIssueAttachment.GetDescription();
                    newRow.SetValue( "Description", Common.DisplayMultiLineString( strDesc ) );

                    string strTime = null;
                    try
                    {
                        DateTime dt = objIssueAttachment.GetCreatedDate();
                        DateTime dt2 = objDateTimeHelper.ToLocalDateTime(dt);
                        strTime = objDateTimeHelper.ToDateTimeString(dt2);
                    }
                    catch(Exception)
                    {
                        strTime = "";
                    }
                    newRow.SetValue( "CreatedDate", strTime );

                    returnTable.GetRows().Add( newRow );
                }
            }

            return returnTable;
        }
        #endregion
    }
}
