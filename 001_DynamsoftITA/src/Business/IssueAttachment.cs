using System;
using System.Reflection;
using System.Text;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// This class defines a issue attachment.
    /// </summary>
    public class IssueAttachment
    {
        private long m_lAttachmentId;
        private long m_lIssueId;

        private string m_strFileName;
        private string m_strFileType;
        private long m_iFileLength;
        private byte[] m_arrFileContent;
        private string m_strDescription;
        private DateTime m_dtCreatedDate;

        private DbProvider m_objDbProvider;

        /// <summary>
        /// Gets the current attachment identification in the ITA database.
        /// </summary>
        /// <returns>The Attachment Id of the current attachment.</returns>
        public long GetAttachmentId()
        {
            return m_lAttachmentId;
        }

        /// <summary>
        /// Gets the Issue identification in the ITA database.
        /// </summary>
        /// <returns>The Issue Id of current attachment lives.</returns>
        public long GetIssueId()
        {
            return m_lIssueId;
        }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        /// <returns>The file name of current attachment.</returns>
        public string GetFileName()
        {
            return m_strFileName;
        }

        /// <summary>
        /// Gets the file type.
        /// </summary>
        /// <returns>The file type of current attachment.</returns>
        public string GetFileType()
        {
            return m_strFileType;
        }

        /// <summary>
        /// Gets the file length.
        /// </summary>
        /// <returns>The file length of current attachment.</returns>
        public long GetFileLength()
        {
            return m_iFileLength;
        }

        /// <summary>
        /// Gets the file content.
        /// </summary>
        /// <returns>The file content of current attachment.</returns>
        public byte[] GetFileContent()
        {
            return  m_arrFileContent;  
        }

        /// <summary>
        /// Gets the description of current attachment 
        /// </summary>
        /// <returns>The description of current attachment.</returns>
        public string GetDescription()
        {
            return m_strDescription;
        }

        /// <summary>
        /// Gets the created date of current attachment added.
        /// </summary>
        /// <returns>The recorded date when the attachment is added.</returns>
        public DateTime GetCreatedDate()
        {
            return m_dtCreatedDate;
        }

        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        /// <summary>
        /// Loads the full row, including the file content bytes, at construction time.
        /// </summary>
        public IssueAttachment(long lAttachmentId, DbProvider objDbProvider)
        {
            try
            {
                AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
                AssertHelper.Assert(lAttachmentId > 0, "AttachmentId should be a positive number.");

                AttachmentAccess objAttachmentAccess = new AttachmentAccess(objDbProvider);
                DataResultTable dtAttachment = objAttachmentAccess.SelectByAttachmentId(lAttachmentId);
                AssertHelper.AssertNotNull(dtAttachment, "DataResultTable dtAttachment");
                // This assertion already requires exactly one row, so the zero-row check below is
                // reached only if Assert does not throw.
                AssertHelper.Assert(dtAttachment.GetRows().Count == 1, "AttachmentId should be unique.");
                
                if (dtAttachment.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumAttachmentNotExist);
                }

                DataResultRow drAttachment = dtAttachment.GetRow(0);
                m_lAttachmentId = drAttachment.GetInt64(AttachmentAccess.AttachmentId);
                m_lIssueId = drAttachment.GetInt64(AttachmentAccess.IssueId);
                m_strFileName = drAttachment.GetString(AttachmentAccess.FileName);
                m_strFileType = drAttachment.GetString(AttachmentAccess.FileType);
                m_iFileLength = drAttachment.GetInt64(AttachmentAccess.FileLength);
                // A direct cast, so a DBNull file content throws InvalidCastException.
                m_arrFileContent = (byte[])drAttachment.GetValue(AttachmentAccess.FileContent);
                m_strDescription = drAttachment.GetString(AttachmentAccess.Description);
                // The created date is stored as an Int64 and converted with DateTimeHelper.ToDate.
                long lCreatedDate = drAttachment.GetInt64(AttachmentAccess.CreatedDate);
                m_dtCreatedDate = DateTimeHelper.ToDate(lCreatedDate);
                m_objDbProvider = objDbProvider;
            }
            catch (ITAException e)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("constructing attachment", e);
            }
            catch (SystemException e)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }
    }
}
