/*
 * Business objects here load their state from database rows, write changes back, and expose typed
 * collections and a field-configuration node. Organization, NotificationDetails and IssueComment
 * each keep the DbProvider they were built with and create a fresh data-access object for every
 * call that reads or writes. Write methods begin a transaction on that shared provider, commit
 * when the data-access calls return, and on an exception roll back, log through LogHelper with the
 * current method, then rethrow. The two array classes are thin typed wrappers over a list, and
 * FieldNode gathers one field's settings with a growing list of rule nodes.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Holds one organization row as plain fields; the loading constructors fill every field from a
    /// single database row, and the setter-free design means state changes only through the update
    /// method below.
    /// </summary>
    public class Organization
    {
        // member variables need to be saved
        private long m_lOrganizationId;
		private string m_strEmail;
		private string m_strCompanyName;
		private bool m_isActive;
		private bool m_isDBDelete;
		private string m_strDBServerIP;
        private DateTime m_dtLastAttemptedLoginTime;

        /// <summary>
        /// Kept for later calls such as the login-time update and the password email, which reuse
        /// this provider and its transactions instead of opening their own.
        /// </summary>
        private DbProvider m_objDbProvider;

        public long GetOrganizationId()
        {
            return m_lOrganizationId;
        }
        public string GetEmail()
        {
            return m_strEmail;
        }
        public string GetCompanyName()
        {
            return m_strCompanyName;
        }
        public bool GetIsActive()
        {
            return m_isActive;
        }
        public bool GetIsDBDelete()
        {
            return m_isDBDelete;
        }
        public DateTime GetLastAttemptedLoginTime()
        {
            return m_dtLastAttemptedLoginTime;
        }
        public string GetDBServerIP()
        {
            return m_strDBServerIP;
        }
        
        /// <summary>
        /// Loads by primary key; a missing provider fails the assertion, and an empty result raises
        /// ITAException with the organization-not-exist code instead of leaving the fields at their
        /// defaults.
        /// </summary>
        public Organization(long lOrganizationId, DbProvider objDbProvider)
        {
            try
            {
                AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;

                DataAccess.OrganizationAccess daOrganization = new DataAccess.OrganizationAccess(m_objDbProvider);
                DataResultTable drtOrganization = daOrganization.SelectOrganizationById(lOrganizationId);
                AssertHelper.AssertNotNull(drtOrganization, "DataResultTable drtOrganization");
                // More than one row for the key breaks the assertion; when the check passes, the
                // count is 0 or 1, so GetRow(0) below runs only when exactly one row came back.
                AssertHelper.Assert(drtOrganization.GetRows().Count < 2, "organization ID should be unique.");
                if (drtOrganization.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumOrganizationNotExist);
                }
                DataResultRow drOrganization = drtOrganization.GetRow(0);
                // The id is taken from the argument, not from the row, so it matches what the
                // caller asked for.
                m_lOrganizationId = lOrganizationId;
                m_strEmail = drOrganization.GetString(DataAccess.OrganizationAccess.Email);
                m_strCompanyName = drOrganization.GetString(DataAccess.OrganizationAccess.CompanyName);
                m_isActive = drOrganization.GetBoolean(DataAccess.OrganizationAccess.IsActive);
                m_isDBDelete = drOrganization.GetBoolean(DataAccess.OrganizationAccess.IsDBDelete);
                m_dtLastAttemptedLoginTime = drOrganization.GetDateTime(DataAccess.OrganizationAccess.LastAttemptedLoginTime);
                m_strDBServerIP = drOrganization.GetString(DataAccess.OrganizationAccess.DBServerIP);
            }
            catch (SystemException sex)
            {
                // Only SystemException is caught here; it is logged with this constructor as the
                // method and then rethrown to the caller.
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
                throw sex;
            }
        }

        /// <summary>
        /// Looks the organization up by email instead of id and follows the same zero-row and
        /// many-row rules as the id constructor.
        /// </summary>
        public Organization(string strEmail, DbProvider objDbProvider)
        {
            try
            {
                AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;

                DataAccess.OrganizationAccess daOrganization = new DataAccess.OrganizationAccess(m_objDbProvider);
                DataResultTable drtOrganization = daOrganization.SelectOrganizationByEmail(strEmail);
                AssertHelper.AssertNotNull(drtOrganization, "DataResultTable drtOrganization");
                AssertHelper.Assert(drtOrganization.GetRows().Count < 2, "organization ID should be unique.");
                if (drtOrganization.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumOrganizationNotExist);
                }
                DataResultRow drOrganization = drtOrganization.GetRow(0);
                // Unlike the id constructor, the id must come from the row because the caller
                // supplied only the email; it is read as Int32 and widened into the long field.
                m_lOrganizationId = drOrganization.GetInt32(DataAccess.OrganizationAccess.OrganizationId);
                m_strEmail = drOrganization.GetString(DataAccess.OrganizationAccess.Email);
                m_strCompanyName = drOrganization.GetString(DataAccess.OrganizationAccess.CompanyName);
                m_isActive = drOrganization.GetBoolean(DataAccess.OrganizationAccess.IsActive);
                m_isDBDelete = drOrganization.GetBoolean(DataAccess.OrganizationAccess.IsDBDelete);
                m_dtLastAttemptedLoginTime = drOrganization.GetDateTime(DataAccess.OrganizationAccess.LastAttemptedLoginTime);
                m_strDBServerIP = drOrganization.GetString(DataAccess.OrganizationAccess.DBServerIP);
            }
            catch (SystemException sex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
                throw sex;
            }
        }

        /// <summary>
        /// Builds the object from values the caller already has, with no database read and no
        /// assertions, so a null provider is accepted here and only fails once a write method uses
        /// it.
        /// </summary>
        public Organization(long lOrganizationId, string strEmail, string strCompanyName, bool isActive, bool isDBDelete, DateTime dtLastAttemptedLoginTime, string strDBServerIP, DbProvider objDbProvider)
        {
            m_lOrganizationId = lOrganizationId;
            m_strEmail = strEmail;
            m_strCompanyName = strCompanyName;
            m_isActive = isActive;
            m_isDBDelete = isDBDelete;
            m_dtLastAttemptedLoginTime = dtLastAttemptedLoginTime;
            m_strDBServerIP = strDBServerIP;
            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Stamps the organization's last attempted login with the system time, using
        /// RepeatableRead isolation for the single update.
        /// </summary>
        public void UpdateLastAttemptedLoginTime()
        {
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                DateTime dtNow = DateTimeHelper.GetSystemNow();
                DataAccess.OrganizationAccess daOrg = new DataAccess.OrganizationAccess(m_objDbProvider);
                daOrg.UpdateLastAttemptedLoginTime(GetOrganizationId(), dtNow);

                m_objDbProvider.CommitTransaction();

                // The cached field is changed only after the commit succeeds, so when the update
                // or commit throws, the object still holds the earlier time and stays in step with
                // the rolled-back row.
                m_dtLastAttemptedLoginTime = dtNow;
            }
            catch (ITAException itaex)
            {
                // Both catch branches roll back the open transaction before logging, so a failed
                // update leaves no pending change on the shared provider.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaex.Message);
                throw itaex;
            }
            catch (SystemException sex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
                throw sex;
            }
        }

        /// <summary>
        /// Builds a password-reset email and stores it through AddEmail for the given address; the
        /// reset link carries the caller's code and this organization's id, not iUserID.
        /// </summary>
        public void ForgotPassword(int iUserID,string strEmail, string strName,string strCode)
        {
            try
            {

                // The link is the application's base path plus the set-password page, with the
                // code and organization id as query parameters; for code abc and organization 7
                // the query ends in ?code=abc&id=7.
                string strurl = UrlHelper.GetFullApplicationPath() + "/UserManage/UserSetPassword.aspx?code="+strCode+"&id="+m_lOrganizationId;
                string strsubject="Please reset your password of Dynamsoft Issue Tracking Anywhere Hosted account!";
                // The HTML body embeds the recipient name and the link twice, once as the href and
                // once as visible text; the expiry period it states is only wording here, since
                // nothing in this method records or checks an expiry.
                string strContent = "Dear "+strName+",<BR><BR>Thank you for using Dynamsoft Issue Tracking Anywhere Hosted.<BR><BR>Please click the following link to reset your password:<BR><a href='"+strurl+"' target='_blank'>"+strurl+"</a><BR>This link expires 72 hours after the receipt of this message. To reset your password, you must click the link before it expires.<BR><BR>Regards,<BR><strong><font size=3 color=\"#F99D31\" >Issue Tracking Anywhere Hosted support team</font> </strong><br><font  size=3 >Dynamsoft Corporation | The leading developer of Version Control and Issue Tracking software<br>ph: 1.555.010.0100 | toll: 1.800.555.0100 | e: <A href=mailto:itasupport@vendor.example>itasupport@vendor.example</A></font><br><font size=3  ><A href=http://www.vendor.example>www.vendor.example</A></font><BR><font  size=2>We pride ourselves on great service! If you cannot get the system work or need any assistance, please choose one of the following options to contact us: <A href=mailto:support@vendor.example>email </A> | call | <A href=http://www.vendor.example/support/livehelp.aspx>live help</A> | <A href=http://www.vendor.example/support/onlinemeeting.aspx>schedule a go to meeting </A>.</font>";
                DateTime now = DateTimeHelper.GetSystemNow();


                // This transaction uses the provider's default isolation, unlike the other writes
                // in this file, which pass an explicit level; the email is recorded with the time
                // taken just above.
                m_objDbProvider.BeginTransaction();
                
                DataAccess.OrganizationAccess daOrganization = new DataAccess.OrganizationAccess(m_objDbProvider);
                daOrganization.AddEmail(strEmail,strsubject,strContent,now,m_lOrganizationId);

                m_objDbProvider.CommitTransaction();

            }
            catch (ITAException itaex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaex.Message);
                throw itaex;
            }
            catch (SystemException sex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
                throw sex;
            }
        }

    }
    /// <summary>
    /// Manages the detail rows that belong to one notification id, reading them on demand through
    /// the provider instead of caching them.
    /// </summary>
    public class NotificationDetails
    {
        /// <summary>
        /// Fixed at construction; every method except Delete works on this id.
        /// </summary>
        private int m_iNotificationId;
        // NotificationDetail objects will be dynamically retrieved if corresponding method is called.
        private DbProvider m_objDbProvider;

        public NotificationDetails(int iNotificationId, DbProvider objDbProvider)
        {
            m_iNotificationId = iNotificationId;

            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Stores a field value as the notification's single detail row and returns that row's id;
        /// Serializable isolation keeps the row count read below consistent with the write that
        /// follows it.
        /// </summary>
        public int AddNotificationDetail(string strFieldValue)
        {
            int iNotification_DetailId = 0;
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                Notification objNotification = new Notification(m_iNotificationId, m_objDbProvider);

                DataAccess.NotificationDetailAccess daNotificationDetail = new Dynamsoft.ITA.DataAccess.NotificationDetailAccess(m_objDbProvider);
                DataResultTable drtNotificationDetail = daNotificationDetail.SelectByNotificationId(m_iNotificationId);
                int iRowNum = drtNotificationDetail.GetRows().Count;
                // Several rows are collapsed into one: all are deleted and a new row is inserted,
                // so with 3 existing rows the result is 1 row with a newly assigned id.
                if (iRowNum > 1)
                {
                    daNotificationDetail.DeleteByNotificationId(m_iNotificationId);
                    iNotification_DetailId = daNotificationDetail.Insert(m_iNotificationId, strFieldValue);
                }
                else if (iRowNum == 1)
                {
                    // With exactly one row, that row is updated in place, so its existing id is
                    // what the method returns.
                    DataResultRow drNotificationDetail = drtNotificationDetail.GetRow(0);
                    iNotification_DetailId = drNotificationDetail.GetInt32(DataAccess.NotificationDetailAccess.Notification_DetailId);
                    daNotificationDetail.Update(iNotification_DetailId, m_iNotificationId, strFieldValue);
                }
                else if (iRowNum == 0)
                {
                    // With no rows, a new one is inserted; the three branches cover every count,
                    // so the returned id is always the inserted or the existing one unless an
                    // exception is thrown.
                    iNotification_DetailId = daNotificationDetail.Insert(m_iNotificationId, strFieldValue);
                }
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException itaex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaex.Message);
                throw itaex;
            }
            catch (SystemException sex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
                throw sex;
            }
            return iNotification_DetailId;
        }
        
        /// <summary>
        /// Same one-row rule as AddNotificationDetail, with the same Serializable transaction, but
        /// the row id is discarded and nothing is returned.
        /// </summary>
        public void SetNotificationDetail(string strFieldValue)
        {
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                Notification objNotification = new Notification(m_iNotificationId, m_objDbProvider);

                DataAccess.NotificationDetailAccess daNotificationDetail = new Dynamsoft.ITA.DataAccess.NotificationDetailAccess(m_objDbProvider);
                DataResultTable drtNotificationDetail = daNotificationDetail.SelectByNotificationId(m_iNotificationId);
                int iRowNum = drtNotificationDetail.GetRows().Count;
                if (iRowNum > 1)
                {
                    daNotificationDetail.DeleteByNotificationId(m_iNotificationId);
                    daNotificationDetail.Insert(m_iNotificationId, strFieldValue);
                }
                else if (iRowNum == 1)
                {
                    DataResultRow drNotificationDetail = drtNotificationDetail.GetRow(0);
                    int iNotification_DetailId = drNotificationDetail.GetInt32(DataAccess.NotificationDetailAccess.Notification_DetailId);
                    daNotificationDetail.Update(iNotification_DetailId, m_iNotificationId, strFieldValue);
                }
                else if (iRowNum == 0)
                {
                    daNotificationDetail.Insert(m_iNotificationId, strFieldValue);
                }
                m_objDbProvider.CommitTransaction();

            }
            catch (ITAException itaex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaex.Message);
                throw itaex;
            }
            catch (SystemException sex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
                throw sex;
            }
        }

        /// <summary>
        /// Reads every detail row for the notification without a transaction and wraps each one in
        /// a NotificationDetail that shares this provider; with no rows the result is an empty
        /// array, not null.
        /// </summary>
        public NotificationDetailArray GetNotificationDetails()
        {
            NotificationDetailArray aryNotificationDetails = null;
            try
            {
                aryNotificationDetails = new NotificationDetailArray();

                DataAccess.NotificationDetailAccess daNotificationDetail = new Dynamsoft.ITA.DataAccess.NotificationDetailAccess(m_objDbProvider);
                DataResultTable drtNotificationDetail = daNotificationDetail.SelectByNotificationId(m_iNotificationId);
                NotificationDetail objNotificationDetail;
                foreach (DataResultRow drNotificationDetail in drtNotificationDetail.GetRows())
                {
                    objNotificationDetail = new NotificationDetail(
                        drNotificationDetail.GetInt32(DataAccess.NotificationDetailAccess.Notification_DetailId),
                        drNotificationDetail.GetInt32(DataAccess.NotificationDetailAccess.NotificationId),
                        drNotificationDetail.GetString(DataAccess.NotificationDetailAccess.FieldValue),
                        m_objDbProvider);
                    aryNotificationDetails.Add(objNotificationDetail);
                }
            }
            catch (ITAException itaex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaex.Message);
                throw itaex;
            }
            catch (SystemException sex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
                throw sex;
            }
            return aryNotificationDetails;
        }

        /// <summary>
        /// Deletes the detail rows of the id passed in, which need not be this object's own
        /// notification id.
        /// </summary>
        public void Delete(int iNotificationId)
        {
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                DataAccess.NotificationDetailAccess daNotificationDetail = new DataAccess.NotificationDetailAccess(m_objDbProvider);
                daNotificationDetail.DeleteByNotificationId(iNotificationId);
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException itaex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaex.Message);
                // An ITAException is rolled back, logged and rethrown wrapped in a new
                // ITAException with a delete message, keeping the original as the inner exception.
                throw new ITAException("notification detail can not be deleted", itaex);
            }
            catch (SystemException sex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
                throw sex;
            }
        }

        /// <summary>
        /// Copies values from another notification's details inside an outer Serializable
        /// transaction; each AddNotificationDetail call also begins and commits its own transaction
        /// on the same provider.
        /// </summary>
        public void CopyFromNotificationDetails(NotificationDetails objSourceNotificationDetails)
        {
            try 
	        {	        
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                foreach (NotificationDetail objNotificationDetail in objSourceNotificationDetails.GetNotificationDetails())
                {
                    // Because AddNotificationDetail keeps a single row, each value replaces the
                    // previous one: copying source values A, B and C leaves one target row holding
                    // C.
                    this.AddNotificationDetail(objNotificationDetail.GetFieldValue());
                }
                m_objDbProvider.CommitTransaction();
	        }
	        catch (ITAException itaex)
	        {
        		m_objDbProvider.RollbackTransaction();
		        LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaex.Message);
		        throw itaex;
	        }
	        catch (SystemException sex)
	        {
        		m_objDbProvider.RollbackTransaction();
		        LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
		        throw sex;
	        }
        }

    }

    /// <summary>
    /// Typed list of NotificationDetail built on CollectionBase; Add rejects null with
    /// ArgumentNullException, and Get casts the stored item back.
    /// </summary>
    public class NotificationDetailArray : System.Collections.CollectionBase
    {
        public NotificationDetailArray()
        {
        }

        public void Add(NotificationDetail objNotificationDetail)
        {
            if (objNotificationDetail == null)
            {
                throw new System.ArgumentNullException("objNotificationDetail", "'objNotificationDetail' argument cannot be null.");
            }
            this.List.Add(objNotificationDetail);
        }

        public NotificationDetail Get(int index)
        {
            return ((NotificationDetail)List[index]);
        }

        /// <summary>
        /// An index outside 0 to Count-1 is ignored without error, while Get with such an index
        /// throws from the underlying list.
        /// </summary>
        public void Set(int index, NotificationDetail objNotificationDetail)
        {
            if ((index >= 0) && (index < this.Count))
            {
                this.List[index] = objNotificationDetail;
            }
        }

    }

    /// <summary>
    /// Typed list of Notification with the same Add, Get and Set rules as NotificationDetailArray,
    /// stored through the base class's List.
    /// </summary>
    public class NotificationArray : CBase
    {
        public NotificationArray()
        {
        }

        public void Add(Notification objNotification)
        {
            if (objNotification == null)
            {
                throw new System.ArgumentNullException("objNotification", "'objNotification' argument cannot be null.");
            }
            this.List.Add(objNotification);
        }

        public Notification Get(int index)
        {
            return ((Notification)List[index]);
        }

        public void Set(int index, Notification objNotification)
        {
            if ((index >= 0) && (index < this.Count))
            {
                this.List[index] = objNotification;
            }
        }
    }

    /// <summary>
    /// Holds one comment on an issue; the string fields start empty and the ids and date stay at
    /// their defaults until a constructor fills them.
    /// </summary>
    public class IssueComment
    {
        private long m_lCommentId;
        public long GetCommentId()
        {
            return m_lCommentId;
        }
        private long m_lIssueId;
        public long GetIssueId()
        {
            return m_lIssueId;
        }
        private string m_strComment = "";
        public string GetComment()
        {
            return m_strComment;
        }
        private string m_strCreatedBy = "";
        public string GetCreatedBy()
        {
            return m_strCreatedBy;
        }
        
        private DateTime m_dtCreatedDate;
        public DateTime GetCreatedDate()
        {
            return m_dtCreatedDate;
        }

        private DbProvider m_objDbProvider;
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        /// <summary>
        /// Loads a comment by id after asserting a provider and a positive id; the loaded row
        /// supplies every field, including the id itself.
        /// </summary>
        public IssueComment(long lCommentId, DbProvider objDbProvider)
        {
            try
            {
                AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
                AssertHelper.Assert(lCommentId > 0, "CommentId should be a positive number.");
                DataAccess.CommentAccess daComment = new DataAccess.CommentAccess(objDbProvider);
                DataResultTable drtComment = daComment.SelectByCommentId(lCommentId);
                AssertHelper.AssertNotNull(drtComment, "DataResultTable dtComment");
                // The result is asserted to hold exactly one row; the zero-row check after it
                // raises the comment-not-exist ITAException.
                AssertHelper.Assert(drtComment.GetRows().Count == 1, "CommentId should be unique.");
                if (drtComment.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumCommentNotExist);
                }
                DataResultRow drComment = drtComment.GetRow(0);
                m_lCommentId = drComment.GetInt64(DataAccess.CommentAccess.CommentId);
                m_lIssueId = drComment.GetInt64(DataAccess.CommentAccess.IssueId);
                m_strComment = drComment.GetString(DataAccess.CommentAccess.Comment);
                m_strCreatedBy = drComment.GetString(DataAccess.CommentAccess.CreatedBy);
                // The created date is stored as a 64-bit number and turned into a DateTime by
                // DateTimeHelper.ToDate.
                long lCreatedDate = drComment.GetInt64(DataAccess.CommentAccess.CreatedDate);
                m_dtCreatedDate = DateTimeHelper.ToDate(lCreatedDate);
                m_objDbProvider = objDbProvider;
            }
            catch (ITAException itaex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaex.Message);
                // ITAException from the lookup, including the not-exist case, is logged and
                // rethrown wrapped with a constructing-comment message and the original as inner
                // exception.
                throw new ITAException("constructing comment", itaex);
            }
            catch (SystemException sex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), sex.Message);
                throw sex;
            }
        }

        /// <summary>
        /// Builds a comment from values the caller already has, asserting a provider and positive
        /// comment and issue ids, with no database read.
        /// </summary>
        public IssueComment(long lCommentId,
            long lIssueId,
            string strCreatedBy,
            string strComment,
            DateTime dtCreatedDate,
            DbProvider objDbProvider)
        {
            AssertHelper.Assert(objDbProvider != null, "DbProvider can not be null.");
            AssertHelper.Assert(lCommentId > 0, "CommentId should be a positive number.");
            AssertHelper.Assert(lIssueId > 0, "IssueId should be a positive number.");
            m_lCommentId = lCommentId;
            m_lIssueId = lIssueId;
            m_strComment = strComment;
            m_strCreatedBy = strCreatedBy;
            m_dtCreatedDate = dtCreatedDate;
            m_objDbProvider = objDbProvider;
        }
    }

    /// <summary>
    /// Describes one configurable field: its id, source type, name, data type, digit count, whether
    /// rules may be added, and the rule nodes attached to it.
    /// </summary>
    public class FieldNode
    {
        private int m_iFieldId;
        private string m_strFieldName;
        private EnumFieldDataType m_enumFieldDataType;
        private int m_iDigitNum;
        private bool m_isCanAddRules;
        private EnumFieldsConfigurationFromType m_enumFieldNodeFrom;
        private FieldRuleNodeArray m_aryFieldRuleNodes;


        public FieldNode(int iFieldId, EnumFieldsConfigurationFromType enumFieldNodeFrom, string strFieldName, EnumFieldDataType enumFieldDataType, int iDigitNum, bool isCanAddRules)
        {
            m_iFieldId = iFieldId;
            m_enumFieldNodeFrom = enumFieldNodeFrom;
            m_strFieldName = strFieldName;
            m_enumFieldDataType = enumFieldDataType;
            m_iDigitNum = iDigitNum;
            m_isCanAddRules = isCanAddRules;
            // The rule array is created empty here, so it is never null and AddFieldRuleNode can
            // append straight away.
            m_aryFieldRuleNodes = new FieldRuleNodeArray();
        }

        public void AddFieldRuleNode(FieldRuleNode objFieldRuleNode)
        {
            m_aryFieldRuleNodes.Add(objFieldRuleNode);
        }

        public int GetFieldId()
        {
            return m_iFieldId;
        }

        public string GetFieldName()
        {
            return m_strFieldName;
        }

        public EnumFieldDataType GetFieldDataType()
        {
            return m_enumFieldDataType;
        }

        public int GetDigitNum()
        {
            return m_iDigitNum;
        }

        public bool IsCanAddRules()
        {
            return m_isCanAddRules;
        }

        /// <summary>
        /// Returns the node's own array instance, so rules added through it by a caller also appear
        /// on this node.
        /// </summary>
        public FieldRuleNodeArray GetFieldRuleNodeArray()
        {
            return m_aryFieldRuleNodes;
        }
    }
}
