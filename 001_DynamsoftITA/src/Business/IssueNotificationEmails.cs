/*
 * Queues issue notification emails in the database and later turns each pending row into a
 * ready-to-send Email with subject, recipients and an HTML or plain-text body.
 * AddNotificationEmail inserts a row for one notification and issue revision change, but only when
 * the SMTP server is not marked offline. GetEmails reads every pending row through GetAllToBeSent
 * and passes each to GetEmail. GetEmail loads the notification settings, the issue history at the
 * new revision and the issue's watchers, then builds the body as head, optional CSS, an
 * event-specific section and a shared tail. Public methods run in DbProvider transactions that
 * roll back, log and rethrow on failure. The m_isHosted flag and the m_aryUserIdList watcher
 * buffer are instance state used while emails are built.
 */
using System;
using System.Reflection;
using System.Text;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;
using OpenSmtp.Mail;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Summary description for IssueNotificationEmails.
    /// </summary>
    public class IssueNotificationEmails
    {
        /// <summary>
        /// Shared by every access and business object this class creates, so all reads and writes
        /// below go through this one provider and its transaction. The constructor asserts it is
        /// non-null, and nothing here reassigns it.
        /// </summary>
        private DbProvider m_objDbProvider = null;
        /// <summary>
        /// When true, GetEmailBodyTail adds an inline logo image tag to every body it builds. It
        /// defaults to false and is read only while bodies are built, so SetIsHosted must be called
        /// before GetEmails to change the output.
        /// </summary>
        private bool m_isHosted = false;
        /// <summary>
        /// Watcher user ids for the issue that GetEmail is currently rendering. It is reset and
        /// refilled for every queued row, so it holds only the last processed issue's watchers, and
        /// it stays null when that issue has no watchers.
        /// </summary>
        private int[] m_aryUserIdList = null;
        
        public DbProvider GetDbProvider()
        {
            // Returns the same provider instance that was passed to the constructor.
            return m_objDbProvider;
        }
        
        public void SetIsHosted(bool isHosted)
        {
            // Read only by GetEmailBodyTail, so it affects bodies built by later GetEmails calls,
            // not Email objects already returned.
            m_isHosted = isHosted;
        }

        public IssueNotificationEmails(DbProvider objDbProvider)
        {
            // Every other method uses the provider without checking it again, apart from the
            // asserts in GetEmails and the two lookup helpers, so this check guards the whole
            // instance.
            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Queues one notification row for an issue revision change and returns the new row's id,
        /// or 0 when nothing was queued. The row starts with a zero failure count and a false
        /// state, which are the values GetAllToBeSent later reads back.
        /// </summary>
        public long AddNotificationEmail(int iNotificationId, long lIssueId,
            long lOldIssueRev, long lNewIssueRev)
        {
            int iFailTimes = 0;
            bool bState = false;
            long lNotificationEmailId = 0;

            AssertHelper.Assert(iNotificationId > 0, "NotificationId should be a positive number.");
            AssertHelper.Assert(lIssueId > 0, "IssueId should be a positive number.");
            // Unlike the other ids, the old revision may be 0 despite the message text. For
            // example, old rev 0 with new rev 1 passes, but new rev 0 fails the next assert.
            AssertHelper.Assert(lOldIssueRev >= 0, "OldIssueRev should be a positive number.");
            AssertHelper.Assert(lNewIssueRev > 0, "NewIssueRev should be a positive number.");
            try
            {
                // The SMTP state check and the insert share one transaction, so a failure in
                // either rolls back both.
                m_objDbProvider.BeginTransaction();

                SmtpServer objSmtpServer = new SmtpServer(m_objDbProvider);

                //if the smtp server is offline, not save the notification into db
                int iServerInternal = objSmtpServer.GetIServerInternal();
                // When the server is offline the insert is skipped, the transaction still commits
                // with no change, and the method returns 0 instead of a row id.
                if (iServerInternal != (int)EnumSmtpServerState.enumOffline)
                {
                    IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);

                    // A zero failure count and a false state are the starting values for a newly
                    // queued email.
                    lNotificationEmailId = objIssueNotificationEmailAccess.Insert(iNotificationId, lIssueId,
                        lOldIssueRev, lNewIssueRev, iFailTimes, bState);
                }

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException eItaException)
            {
                // Framework errors are rolled back, logged against the current method, and
                // rethrown wrapped with a short description of the operation.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("adding notification email", eItaException);
            }
            catch (SystemException eSystemException)
            {
                // System exceptions are not wrapped. They are rolled back and logged the same way,
                // then rethrown as they are.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }

            // Still 0 when the offline branch skipped the insert.
            return lNotificationEmailId;
        }

        /// <summary>
        /// Removes every queued notification row for the issue in its own transaction. It uses the
        /// same rollback, logging and rethrow handling as AddNotificationEmail.
        /// </summary>
        public void DeleteByIssueId(long lIssueId)
        {
            try
            {
                m_objDbProvider.BeginTransaction();

                IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
                    objIssueNotificationEmailAccess.DeleteByIssueId(lIssueId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException eItaException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("deleting notification email by issueId", eItaException);
            }
            catch (SystemException eSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }

        }

        /// <summary>
        /// Has the same body as the public DeleteByCustomNotificationId below: it removes all
        /// queued rows for one notification definition inside its own transaction.
        /// </summary>
        private void DeleteByNotificationId(int iNotification)
        {
            try
            {
                m_objDbProvider.BeginTransaction();

                IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
                objIssueNotificationEmailAccess.DeleteByNotificationId(iNotification);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException eItaException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("deleting notification email by notificationId", eItaException);
            }
            catch (SystemException eSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }

        }

        /// <summary>
        /// Converts every pending queued row into an Email. All rows are read in one transaction,
        /// and a failure on any single row rolls back and throws, so either the full list is
        /// returned or nothing is.
        /// </summary>
        public EmailArray GetEmails()
        {
            // Repeats the constructor's check before any database work starts.
            AssertHelper.Assert(m_objDbProvider != null, "DbProvider can not be null.");

            EmailArray arrayEmails = new EmailArray();

            try
            {
                // GetAllToBeSent and the body builders start no transaction of their own, except
                // GetEditHistoryDetail and GetCreateDetail, which call BeginTransaction and
                // CommitTransaction again while this one is still open.
                m_objDbProvider.BeginTransaction();

                // When no rows are pending, the loop does not run and an empty EmailArray is
                // returned, not null.
                IssueNotificationEmailArray arrayIssueNotificationEmails = GetAllToBeSent();
                Email objEmail;
                foreach (IssueNotificationEmail objIssueNotificationEmail
                    in arrayIssueNotificationEmails)
                {
                    // Rows are converted in the order SelectAllToBeSent returned them. Each Email
                    // carries its row's notification email id.
                    objEmail = GetEmail(objIssueNotificationEmail);
                    arrayEmails.Add(objEmail);
                }
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException eItaException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("getting emails", eItaException);
            }
            catch (SystemException eSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }

            return arrayEmails;
        }

        /// <summary>
        /// Builds one Email from a queued row. It loads the notification definition (event type,
        /// body format, comment inclusion, receivers), the issue history at the row's new revision
        /// and the issue's watchers, then composes the subject, recipient list and body. The row's
        /// old revision is not read here.
        /// </summary>
        private Email GetEmail(IssueNotificationEmail objIssueNotificationEmail)
        {
            long lNotificationEmailId = objIssueNotificationEmail.GetNotificationEmailId();
            long lIssueId = objIssueNotificationEmail.GetIssueId();
            long lNewIssueRev = objIssueNotificationEmail.GetNewIssueRev();
            int iNotificationId = objIssueNotificationEmail.GetNotificationId();

            Notification objNotification = new Notification(iNotificationId, m_objDbProvider);

            EnumEventType eventType = objNotification.GetEventType();
            string strEventName = objNotification.GetEventName();
            EnumEmailBodyFormat emailBodyFormat = objNotification.GetEmailBodyFormat();
            // Any body format other than HTML is rendered as plain text.
            bool isHTML = (emailBodyFormat == EnumEmailBodyFormat.HTML);
            bool isIncludeComment = objNotification.GetIsIncludeComment();

            NotificationReceivers objNotificationReceivers = objNotification.GetNotificationReceivers();
            NotificationReceiverArray arrayNotificationReceivers = objNotificationReceivers.GetNotificationReceivers();

            // History is read at the new revision, so the email shows the issue as it stood right
            // after the change, not its current state.
            IssueHistory objIssueHistory = new IssueHistory(lIssueId, lNewIssueRev, m_objDbProvider);

            string strAssignee = objIssueHistory.GetAssignee();
            // A null assignee or creator is replaced with an empty string before both are handed
            // to GetAllEmailReceivers.
            if (strAssignee == null)
            {
                strAssignee = "";
            }
            string strCreatedBy = objIssueHistory.GetCreatedBy();
            if (strCreatedBy == null)
            {
                strCreatedBy = "";
            }

            IssueWatches objIssueWatches = new IssueWatches(m_objDbProvider);
            IssueWatchArray arrayIssueWatches = objIssueWatches.GetWatcherListByIssueId(lIssueId);
            // Reset before filling so the previous row's watchers never end up among this email's
            // recipients. An issue without watchers passes null.
            m_aryUserIdList = null;
            if (arrayIssueWatches != null && arrayIssueWatches.Count > 0)
            {
                // The array is sized to the watcher count and filled in enumeration order. For
                // example, watchers with user ids 7 and 12 give [7, 12].
                m_aryUserIdList = new int[arrayIssueWatches.Count];
                int iCounter = 0;
                foreach (IssueWatch objIssueWatch in arrayIssueWatches)
                {
                    m_aryUserIdList[iCounter] = objIssueWatch.GetUserId();
                    iCounter++;
                }
            }


            // Recipients come from the notification's receiver settings, resolved against this
            // issue's assignee, creator and watcher ids.
            EmailAddress[] arrayEmailAddresses = objNotificationReceivers.GetAllEmailReceivers(strAssignee,
                strCreatedBy, m_aryUserIdList);

            // For example, project "Web", event "Issue Changed", issue type "Bug", id 42 and title
            // "Crash" give "Web Issue Changed: Bug 42 - Crash". The values are used as stored, not
            // through GetTextOrHtmlString.
            string strSubject = string.Format("{0} {1}: {2} {3} - {4}",
                objIssueHistory.GetProjectName(), strEventName, objIssueHistory.GetIssueTypeName(),
                objIssueHistory.GetIssueId(), objIssueHistory.GetTitle());
            // Stays empty for any event type that none of the branches below matches.
            string strBody = "";

            if (eventType == EnumEventType.enumIssueCreated)
            {
                strBody = GetEmailBodyWhenCreateIssue(strEventName, objIssueHistory,
                    isIncludeComment, isHTML);
            }
            else if (eventType == EnumEventType.enumIssueChanged ||
                eventType == EnumEventType.enumIssueStateChanged)
            {
                // Field changes and state changes share the same layout, which lists the old and
                // new values of the revision.
                strBody = GetEmailBodyWhenChangeIssue(strEventName, objIssueHistory, isIncludeComment, isHTML);
            }
            else if (eventType == EnumEventType.enumIssueCommented)
            {
                // Comment events show the head and the latest comment, not a field table.
                strBody = GetEmailBodyWhenCommentIssue(strEventName, objIssueHistory, isIncludeComment, isHTML);
            }
            else if (eventType == EnumEventType.enumCustomEvent)
            {
                // A custom event picks its layout by revision. For example, revision 1 is rendered
                // as a creation, while revision 3 uses the change layout with that revision's
                // edits.
                if (lNewIssueRev == 1)
                {
					strBody = GetEmailBodyWhenCreateIssue(strEventName, objIssueHistory, isIncludeComment, isHTML);
                }
                else
                {
					strBody = GetEmailBodyWhenChangeIssue(strEventName, objIssueHistory, isIncludeComment, isHTML);
                }
            }
            // HTML mode is passed on so the Email knows how to treat the body built above.
            Email objEmail = new Email(lNotificationEmailId, strSubject, strBody,
                isHTML, arrayEmailAddresses);

            return objEmail;
        }

        /// <summary>
        /// Null becomes an empty string. In HTML mode the text goes through
        /// Common.FilterHtmlAndScript, and in plain-text mode it is returned unchanged.
        /// </summary>
        private string GetTextOrHtmlString(string strSrc, bool isHTML)
        {
            if (strSrc == null) return "";
            if (isHTML)
            {
                return Common.FilterHtmlAndScript(strSrc);
            }
            else
            {
                return strSrc;
            }
        }
        
        /// <summary>
        /// Builds the header block shared by all three body layouts: one summary line, then one
        /// labelled line per field, each ending with strEnter. The field values arrive already
        /// prepared by GetTextOrHtmlString. strEventName is used as given and must not be null,
        /// because ToUpper is called on it.
        /// </summary>
        private string GetEmailBodyHead(string strEventName, long lIssueId, string strProject, 
            string strIssueType, string strTitle, string strState, string strAssignee, string strDescription,
            string strEnter)
        {
            StringBuilder stringBuilderEmailBodyHead = new StringBuilder();

            // For example, event "Issue Changed", type "Bug", id 42 and title "Crash" give "ISSUE
            // CHANGED: Bug 42 - Crash".
            stringBuilderEmailBodyHead.AppendFormat("{0}: {1} {2} - {3}",
                strEventName.ToUpper(), strIssueType, lIssueId, strTitle);
            stringBuilderEmailBodyHead.Append(strEnter);
            stringBuilderEmailBodyHead.AppendFormat("Project: {0}", strProject);
            stringBuilderEmailBodyHead.Append(strEnter);

            stringBuilderEmailBodyHead.AppendFormat("Issue type: {0}", strIssueType);
            stringBuilderEmailBodyHead.Append(strEnter);

            stringBuilderEmailBodyHead.AppendFormat("Title: {0}", strTitle);
            stringBuilderEmailBodyHead.Append(strEnter);

            stringBuilderEmailBodyHead.AppendFormat("State: {0}", strState);
            stringBuilderEmailBodyHead.Append(strEnter);

            stringBuilderEmailBodyHead.AppendFormat("Assigned to: {0}", strAssignee);
            stringBuilderEmailBodyHead.Append(strEnter);

            stringBuilderEmailBodyHead.AppendFormat("Description: {0}", strDescription);
            stringBuilderEmailBodyHead.Append(strEnter);

            return stringBuilderEmailBodyHead.ToString();
        }

        /// <summary>
        /// Body for a comment event: the shared head, the CSS in HTML mode, then the text, author
        /// and date of the latest comment, then the shared tail.
        /// </summary>
        private string GetEmailBodyWhenCommentIssue(string strEventName, IssueHistory objIssueHistory,
            bool isIncludeComment, bool isHTML)
        {
            // "<BR>" ends lines in HTML and CRLF ends them in plain text. Every body builder, and
            // the tail, makes this same choice.
            string strEnter;
            if(isHTML)
            {
            	strEnter = "<BR>";
            }
            else
            {
            	strEnter = "\r\n";
            }
            
            long lIssueId = objIssueHistory.GetIssueId();
            string strProject = GetTextOrHtmlString(objIssueHistory.GetProjectName(), isHTML);
            string strIssueType = GetTextOrHtmlString(objIssueHistory.GetIssueTypeName(), isHTML);
            string strTitle = GetTextOrHtmlString(objIssueHistory.GetTitle(), isHTML);
            string strState = GetTextOrHtmlString(objIssueHistory.GetState(), isHTML);
            string strAssignee = GetTextOrHtmlString(objIssueHistory.GetAssignee(), isHTML);
            string strDescription = GetTextOrHtmlString(objIssueHistory.GetDescription(), isHTML);
            
            StringBuilder stringBuilderEmailBody = new StringBuilder(
                GetEmailBodyHead(strEventName, lIssueId, strProject,
                    strIssueType, strTitle, strState, strAssignee, strDescription, strEnter));

            if (isHTML)
            {
                // The style block goes after the header text and before the sections that use its
                // table classes.
                stringBuilderEmailBody.Append(GetCss());
            }

            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            // If this revision has no changed date, no comment block is written, and the body goes
            // straight from the head to the tail.
            object objChangedDate = objIssueHistory.GetChangedDate();
            if (objChangedDate != null)
            {
                DateTime changedDate = (DateTime)objChangedDate;

                IssueComments issueComments = new IssueComments(lIssueId, m_objDbProvider);
                // The lookup is keyed by the revision's changed date in ticks. A null result also
                // skips the comment block.
                IssueComment lastComment = issueComments.GetLastComment(changedDate.Ticks);

                if (lastComment != null)
                {
                    string strComment = GetTextOrHtmlString(lastComment.GetComment(), isHTML);
                    stringBuilderEmailBody.AppendFormat("Comment detail: {0}", strComment);
                    stringBuilderEmailBody.Append(strEnter);

                    string strCommentCreatedBy = GetTextOrHtmlString(lastComment.GetCreatedBy(), isHTML);

                    stringBuilderEmailBody.AppendFormat("Comment by: {0}", strCommentCreatedBy);
                    stringBuilderEmailBody.Append(strEnter);

                    object objCommentCreatedDate = lastComment.GetCreatedDate();
                    string strCommentCreatedDate = null;

                    // A missing comment date prints as an empty value.
                    if (objCommentCreatedDate == null)
                    {
                        strCommentCreatedDate = "";
                    }
                    else
                    {
                        // A value that is not a DateTime, or that fails conversion to local time,
                        // throws inside this try and prints as an empty date. The email is still
                        // built.
                        try
                        {
                            DateTime date = (DateTime)objCommentCreatedDate;
                            DateTime localTime = dateTimeHelper.ToLocalDateTime(date);

                            strCommentCreatedDate = dateTimeHelper.ToDateTimeString(localTime);
                        }
                        catch (Exception)
                        {
                            strCommentCreatedDate = "";
                        }
                    }

                    stringBuilderEmailBody.AppendFormat("Comment date: {0}", strCommentCreatedDate);
                    stringBuilderEmailBody.Append(strEnter);
                }
            }

            // The tail needs the issue id to load comments and the prepared project name for its
            // notes.
            stringBuilderEmailBody.Append(GetEmailBodyTail(lIssueId, strProject,
                isIncludeComment, isHTML));

            return stringBuilderEmailBody.ToString();
        }

        /// <summary>
        /// Body for change and state-change events: the shared head, the CSS in HTML mode, who made
        /// the change and when, a list of field changes for this revision, then the shared tail.
        /// </summary>
        private string GetEmailBodyWhenChangeIssue(string strEventName, IssueHistory objIssueHistory,
            bool isIncludeComment, bool isHTML)
        {
            string strEnter;
            if(isHTML)
            {
            	strEnter = "<BR>";
            }
            else
            {
            	strEnter = "\r\n";
            }
            
            long lIssueId = objIssueHistory.GetIssueId();
            string strProject = GetTextOrHtmlString(objIssueHistory.GetProjectName(), isHTML);
            string strIssueType = GetTextOrHtmlString(objIssueHistory.GetIssueTypeName(), isHTML);
            string strTitle = GetTextOrHtmlString(objIssueHistory.GetTitle(), isHTML);
            string strState = GetTextOrHtmlString(objIssueHistory.GetState(), isHTML);
            string strAssignee = GetTextOrHtmlString(objIssueHistory.GetAssignee(), isHTML);
            string strDescription = GetTextOrHtmlString(objIssueHistory.GetDescription(), isHTML);
            StringBuilder stringBuilderEmailBody = new StringBuilder(
                GetEmailBodyHead(strEventName, lIssueId, strProject,
                    strIssueType, strTitle, strState, strAssignee, strDescription, strEnter));

            if (isHTML)
            {
                stringBuilderEmailBody.Append(GetCss());
            }
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            // The changer's name is prepared the same way as the head fields, so a null name
            // prints as empty.
            string strChangedBy = GetTextOrHtmlString(objIssueHistory.GetChangedBy(), isHTML);
            stringBuilderEmailBody.AppendFormat("Changed by: {0}", strChangedBy);
            stringBuilderEmailBody.Append(strEnter);
            object objChangedDate = objIssueHistory.GetChangedDate();
            string strChangedDate = null;
            if (objChangedDate == null)
            {
                strChangedDate = "";
            }
            else
            {
                // As with comment dates, a bad or non-DateTime value prints as an empty changed
                // date instead of throwing.
                try
                {
                    DateTime date = (DateTime)objChangedDate;
                    DateTime localTime = dateTimeHelper.ToLocalDateTime(date);

                    strChangedDate = dateTimeHelper.ToDateTimeString(localTime);
                }
                catch (Exception)
                {
                    strChangedDate = "";
                }
            }

            stringBuilderEmailBody.AppendFormat("Changed date: {0}", strChangedDate);
            stringBuilderEmailBody.Append(strEnter);

            // The history object was loaded at the row's new revision, so this is the revision
            // whose edits are listed.
            long lRev = objIssueHistory.GetRev();
            // Rows come back already turned into display strings, and filtered in HTML mode, by
            // GetEditHistoryDetail, so they are appended below without further escaping.
            DataResultTable dtEditDetails = GetEditHistoryDetail(lIssueId, lRev, isHTML);
            
            if(isHTML)
            {
		        stringBuilderEmailBody.Append(strEnter);
		        stringBuilderEmailBody.Append("Changed Details:");
		        stringBuilderEmailBody.Append(strEnter);
		        
                stringBuilderEmailBody.Append("<table class=\"EmailTable\" cellspacing=\"1\" style=\"width: 100%\">");
                stringBuilderEmailBody.Append("<tr class=\"EmailTableHeader\">");
                stringBuilderEmailBody.Append("<td align=\"center\" style=\"width: 20%\">Field</td>");
                stringBuilderEmailBody.Append("<td align=\"center\" style=\"width: 40%\">Old Value</td>");
                stringBuilderEmailBody.Append("<td align=\"center\" style=\"width: 40%\">New Value</td>");
                stringBuilderEmailBody.Append("</tr>");

                // Row classes alternate by index: 0 gets EmailTableRow, 1 gets
                // EmailTableAlternateRow, 2 gets EmailTableRow again.
                int count = dtEditDetails.GetRows().Count;
                for (int i = 0; i < count; i++)
                {
                    string strCssClassName = (i % 2 == 0) ? "EmailTableRow" : "EmailTableAlternateRow";
                    DataResultRow detailRow = dtEditDetails.GetRow(i);
                    stringBuilderEmailBody.AppendFormat("<tr class=\"{0}\">", strCssClassName);
                    stringBuilderEmailBody.AppendFormat("<td class=\"EmailTableCell_Title\" align=\"right\" style=\"width: 20%\">{0}</td>",
                        detailRow.GetString("ChangedField"));
                    stringBuilderEmailBody.AppendFormat("<td align=\"left\" style=\"width: 40%\">{0}</td>",
                        detailRow.GetString("OldValue"));
                    stringBuilderEmailBody.AppendFormat("<td align=\"left\" style=\"width: 40%\">{0}</td>",
                        detailRow.GetString("NewValue"));
                    stringBuilderEmailBody.Append("</tr>");
                }
                stringBuilderEmailBody.Append("</table>");
                stringBuilderEmailBody.Append(strEnter);
            }
            else
            {
                // Plain-text layout: a banner line, a blank line, then three labelled lines for
                // each changed field.
                stringBuilderEmailBody.Append("-------------------------------- CHANGED DETAILS -------------------------------------");
                stringBuilderEmailBody.Append(strEnter);
                stringBuilderEmailBody.Append(strEnter);
                // A revision with no detail rows still prints the banner and the blank lines.
                int count = dtEditDetails.GetRows().Count;
                for (int i = 0; i < count; i++)
                {
                    DataResultRow detailRow = dtEditDetails.GetRow(i);
                    stringBuilderEmailBody.AppendFormat("Field: {0}", detailRow.GetString("ChangedField"));
                    stringBuilderEmailBody.Append(strEnter);
                    stringBuilderEmailBody.AppendFormat("Old value: {0}", detailRow.GetString("OldValue"));
                    stringBuilderEmailBody.Append(strEnter);
                    stringBuilderEmailBody.AppendFormat("New value: {0}", detailRow.GetString("NewValue"));
                    stringBuilderEmailBody.Append(strEnter);
                }
                stringBuilderEmailBody.Append(strEnter);
            }

            stringBuilderEmailBody.Append(GetEmailBodyTail(lIssueId, strProject,
                isIncludeComment, isHTML));

            return stringBuilderEmailBody.ToString();
        }

        /// <summary>
        /// Body for a creation: the shared head, the CSS in HTML mode, the creator and creation
        /// date, a two-column list of every field set at creation, then the shared tail.
        /// </summary>
        private string GetEmailBodyWhenCreateIssue(string strEventName, IssueHistory objIssueHistory,
            bool isIncludeComment, bool isHTML)
        {
            string strEnter;
            if(isHTML)
            {
            	strEnter = "<BR>";
            }
            else
            {
            	strEnter = "\r\n";
            }

            long lIssueId = objIssueHistory.GetIssueId();
            string strProject = GetTextOrHtmlString(objIssueHistory.GetProjectName(), isHTML);
            string strIssueType = GetTextOrHtmlString(objIssueHistory.GetIssueTypeName(), isHTML);
            string strTitle = GetTextOrHtmlString(objIssueHistory.GetTitle(), isHTML);
            string strState = GetTextOrHtmlString(objIssueHistory.GetState(), isHTML);
            string strAssignee = GetTextOrHtmlString(objIssueHistory.GetAssignee(), isHTML);
            string strDescription = GetTextOrHtmlString(objIssueHistory.GetDescription(), isHTML);
            
            StringBuilder stringBuilderEmailBody = new StringBuilder(
                GetEmailBodyHead(strEventName, lIssueId, strProject,
                    strIssueType, strTitle, strState, strAssignee, strDescription, strEnter));
            if (isHTML)
            {
                stringBuilderEmailBody.Append(GetCss());
            }
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            string strCreatedBy = GetTextOrHtmlString(objIssueHistory.GetCreatedBy(), isHTML);

            stringBuilderEmailBody.AppendFormat("Created by: {0}", strCreatedBy);
            stringBuilderEmailBody.Append(strEnter);
            object objCreatedDate = objIssueHistory.GetCreatedDate();
            
            string strCreatedDate = null;
            // A missing creation date prints as empty. A conversion failure in the try below also
            // leaves it empty.
            if (objCreatedDate == null)
            {
                strCreatedDate = "";
            }
            else
            {
                try
                {
                    DateTime date = (DateTime)objCreatedDate;
                    DateTime localTime = dateTimeHelper.ToLocalDateTime(date);

                    strCreatedDate = dateTimeHelper.ToDateTimeString(localTime);
                }
                catch (Exception)
                {
                    strCreatedDate = "";
                }
            }

            stringBuilderEmailBody.AppendFormat("Created date: {0}", strCreatedDate);
            stringBuilderEmailBody.Append(strEnter);

            // Creation details are read for the whole issue, not for a revision. Values come back
            // already formatted and escaped by GetCreateDetail.
            DataResultTable dtDetail = GetCreateDetail(lIssueId, isHTML);
            
            if (isHTML)
            {
                stringBuilderEmailBody.Append(strEnter);
                stringBuilderEmailBody.Append("Created details:");
                stringBuilderEmailBody.Append(strEnter);
                stringBuilderEmailBody.Append("<table class=\"EmailTable\" cellspacing=\"1\" style=\"width: 100%\">");
                stringBuilderEmailBody.Append("<tr class=\"EmailTableHeader\">");
                stringBuilderEmailBody.Append("<td align=\"center\" style=\"width: 40%\">Field</td>");
                stringBuilderEmailBody.Append("<td align=\"center\" style=\"width: 60%\">New Value</td>");
                stringBuilderEmailBody.Append("</tr>");

                int count = dtDetail.GetRows().Count;
                for (int i = 0; i < count; i++)
                {
                    // Same alternating row classes as the change table.
                    string strCssClassName = (i % 2 == 0) ? "EmailTableRow" : "EmailTableAlternateRow";
                    DataResultRow detailRow = dtDetail.GetRow(i);
                    stringBuilderEmailBody.AppendFormat("<tr class=\"{0}\">", strCssClassName);
                    // With no format arguments, AppendFormat writes this tag literally.
                    stringBuilderEmailBody.AppendFormat("<td class=\"EmailTableCell_Title\" align=\"right\" style=\"width: 40%\">");
                    stringBuilderEmailBody.Append(detailRow.GetString("CreatedField"));
                    stringBuilderEmailBody.Append("</td>");
                    stringBuilderEmailBody.Append("<td align=\"left\" style=\"width: 60%\">");
                    stringBuilderEmailBody.Append(detailRow.GetString("CreateNewValue"));
                    stringBuilderEmailBody.Append("</td>");
                    stringBuilderEmailBody.Append("</tr>");
                }
                stringBuilderEmailBody.Append("</table>");
                stringBuilderEmailBody.Append(strEnter);
            }
            else
            {
                // Plain-text layout: a banner line, then a field line and a value line for each
                // created field.
                stringBuilderEmailBody.Append("-------------------------------- CREATED DETAILS -------------------------------------");
                stringBuilderEmailBody.Append(strEnter);
                stringBuilderEmailBody.Append(strEnter);
                int count = dtDetail.GetRows().Count;
                for (int i = 0; i < count; i++)
                {
                    DataResultRow detailRow = dtDetail.GetRow(i);
                    stringBuilderEmailBody.AppendFormat("Field: {0}", detailRow.GetString("CreatedField"));
                    stringBuilderEmailBody.Append(strEnter);
                    stringBuilderEmailBody.AppendFormat("New value: {0}", detailRow.GetString("CreateNewValue"));
                    stringBuilderEmailBody.Append(strEnter);
                }
                stringBuilderEmailBody.Append(strEnter);
            }

            stringBuilderEmailBody.Append(GetEmailBodyTail(lIssueId, strProject,
                isIncludeComment, isHTML));

            return stringBuilderEmailBody.ToString();
        }

        /// <summary>
        /// Builds the closing block: up to five comments when the notification asks for them, then
        /// notes with the configured time zone and the project name, a fixed attribution line, and
        /// an optional logo tag, each line ended with strEnter.
        /// </summary>
        private string GetEmailBodyTail(long lIssueId, string strProject,
            bool isIncludeComment, bool isHTML)
        {
            string strEnter;
            if(isHTML)
            {
            	strEnter = "<BR>";
            }
            else
            {
            	strEnter = "\r\n";
            }
            
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            StringBuilder stringBuilderEmailBodyTail = new StringBuilder();

            if (isIncludeComment)
            {
                // The maximum number of comments copied into the email.
                int iNumber = 5;

                IssueComments issueComments = new IssueComments(lIssueId, m_objDbProvider);
                // Loads the issue's full comment list. Only the first iNumber entries are used
                // below.
                CommentArray arrayComments = issueComments.GetCommentList();

                // Takes the smaller of the list size and the limit. For example, 3 comments give 3
                // and 8 comments give 5, taken from the front of GetCommentList's order.
                int iCounter = arrayComments.Count >= iNumber ? iNumber : arrayComments.Count;
                // When the issue has no comments, no section is written, not even its heading.
                if (iCounter > 0)
                {
                    if (isHTML)
                    {
                    	stringBuilderEmailBodyTail.Append(strEnter);
                    	stringBuilderEmailBodyTail.Append("Comments:");
                    	stringBuilderEmailBodyTail.Append(strEnter);
                        stringBuilderEmailBodyTail.Append("<table class=\"EmailTable\" cellspacing=\"1\" style=\"width: 100%\">");

                        for (int i = 0; i < iCounter; i++)
                        {
                            IssueComment objIssueComment = arrayComments.Get(i);
                            string strCommentCreatedBy = GetTextOrHtmlString(objIssueComment.GetCreatedBy(), isHTML);

                            object objCommentCreatedDate = objIssueComment.GetCreatedDate();
                            string strCommentCreatedDate = null;
                            if (objCommentCreatedDate == null)
                            {
                                strCommentCreatedDate = "";
                            }
                            else
                            {
                                try
                                {
                                    DateTime date = (DateTime)objCommentCreatedDate;
                                    DateTime localTime = dateTimeHelper.ToLocalDateTime(date);

                                    strCommentCreatedDate = dateTimeHelper.ToDateTimeString(localTime);
                                }
                                catch (Exception)
                                {
                                    strCommentCreatedDate = "";
                                }
                            }
                            // Each comment becomes a header row with the author and the date in
                            // brackets, followed by a row holding the comment text.
                            stringBuilderEmailBodyTail.Append("<tr class=\"EmailTableHeader\">");
                            stringBuilderEmailBodyTail.AppendFormat("<td align=\"left\">{0} [{1}]</td>", 
                                strCommentCreatedBy, strCommentCreatedDate);
                            stringBuilderEmailBodyTail.Append("</tr>");

                            string strComment = GetTextOrHtmlString(objIssueComment.GetComment(), isHTML);
                            stringBuilderEmailBodyTail.Append("<tr class=\"EmailTableRow\">");
                            stringBuilderEmailBodyTail.AppendFormat("<td align=\"left\">{0}</td>", strComment);
                            stringBuilderEmailBodyTail.Append("</tr>");
                        }
                        stringBuilderEmailBodyTail.Append("</table>");
                        stringBuilderEmailBodyTail.Append(strEnter);
                    }
                    else
                    {
                        // The plain-text form lists the text, author and date of each comment,
                        // with a blank line between comments.
                        stringBuilderEmailBodyTail.Append(strEnter);
                        stringBuilderEmailBodyTail.Append("-------------------------------- COMMENTS -------------------------------------");
                        stringBuilderEmailBodyTail.Append(strEnter);
                        stringBuilderEmailBodyTail.Append(strEnter);
                        for (int i = 0; i < iCounter; i++)
                        {
                            IssueComment objIssueComment = arrayComments.Get(i);
                            // Read directly rather than through GetTextOrHtmlString. This branch
                            // is plain text, where that helper would only turn null into an empty
                            // string.
                            string strComment = objIssueComment.GetComment();
                            stringBuilderEmailBodyTail.AppendFormat("Comment detail: {0}", strComment);
                            stringBuilderEmailBodyTail.Append(strEnter);

                            string strCommentCreatedBy = GetTextOrHtmlString(objIssueComment.GetCreatedBy(), isHTML);

                            stringBuilderEmailBodyTail.AppendFormat("Comment by: {0}", strCommentCreatedBy);
                            stringBuilderEmailBodyTail.Append(strEnter);

                            object objCommentCreatedDate = objIssueComment.GetCreatedDate();
                            string strCommentCreatedDate = null;
                            if (objCommentCreatedDate == null)
                            {
                                strCommentCreatedDate = "";
                            }
                            else
                            {
                                try
                                {
                                    DateTime date = (DateTime)objCommentCreatedDate;
                                    DateTime localTime = dateTimeHelper.ToLocalDateTime(date);

                                    strCommentCreatedDate = dateTimeHelper.ToDateTimeString(localTime);
                                }
                                catch (Exception)
                                {
                                    strCommentCreatedDate = "";
                                }
                            }

                            stringBuilderEmailBodyTail.AppendFormat("Comment date: {0}", strCommentCreatedDate);
                            stringBuilderEmailBodyTail.Append(strEnter);
                            stringBuilderEmailBodyTail.Append(strEnter);
                        }
                        stringBuilderEmailBodyTail.Append(strEnter);
                    }
                }
            }

            // The notes heading differs by format, but the note lines below are the same for both.
            if (isHTML)
            {
                stringBuilderEmailBodyTail.Append(strEnter);
                stringBuilderEmailBodyTail.Append("Note:");
                stringBuilderEmailBodyTail.Append(strEnter);
            }
            else
            {
                stringBuilderEmailBodyTail.Append(strEnter);
                stringBuilderEmailBodyTail.Append("---------------------------------  NOTES -----------------------------------------");
                stringBuilderEmailBodyTail.Append(strEnter);
            }
            // The time zone is read from the general configuration each time a tail is built, so a
            // changed setting applies to the next email built.
            GeneralConfiguration objGeneralConfiguration = new GeneralConfiguration(m_objDbProvider);

            stringBuilderEmailBodyTail.AppendFormat("-All dates and times are shown in {0}",
                objGeneralConfiguration.GetTimeZone());
            stringBuilderEmailBodyTail.Append(strEnter);

            // The subscription note names the prepared project string, which is HTML-filtered in
            // HTML mode.
            stringBuilderEmailBodyTail.AppendFormat("-You are receiving this notification because of a subscription created by {0}",
                strProject);
            stringBuilderEmailBodyTail.Append(strEnter);

            stringBuilderEmailBodyTail.Append("Provided by Dynamsoft Issue Tracking Anywhere");
            stringBuilderEmailBodyTail.Append(strEnter);

            // The tag is added whenever hosted, in plain-text bodies as well as HTML ones.
            // "cid:logo" refers to an inline MIME part with Content-ID "logo", so it shows an
            // image only if the sent message carries such a part.
            if (m_isHosted)
            {
                stringBuilderEmailBodyTail.Append("<img src=\"cid:logo\">");
            }

            stringBuilderEmailBodyTail.Append(strEnter);

            return stringBuilderEmailBodyTail.ToString();
        }

        /// <summary>
        /// Style rules for the table class names used by the detail and comment tables. The body
        /// builders add them only in HTML mode.
        /// </summary>
        private string GetCss()
        {
            StringBuilder stringBuilderCss = new StringBuilder();

            stringBuilderCss.Append("<style>");

            stringBuilderCss.Append(".EmailTable{background-color:#E0DEDE;border-width:0px;table-layout:auto;}");
            stringBuilderCss.Append(".EmailTable td{padding:2px 4px 2px 4px;}");
            stringBuilderCss.Append(".EmailTableHeader{ background-color: #F7EFE9; }");
            stringBuilderCss.Append(".EmailTableCell_Title{ padding:2px 4px 2px 4px; background-color: #FFFBF7; }");
            stringBuilderCss.Append(".EmailTableRow{background-color:#FFFFFF}");
            stringBuilderCss.Append(".EmailTableAlternateRow{background-color:#FFFFFF}");
            
            stringBuilderCss.Append("</style>");
            
            return stringBuilderCss.ToString();
        }

        /// <summary>
        /// Returns the issue's edit history list, with each ChangedDate replaced in place by a
        /// local date-time string. A date that is missing or cannot be converted becomes an empty
        /// string. Runs in its own transaction, with the same rollback and rethrow handling.
        /// </summary>
        public DataResultTable GetEditHistoryInfo(long lIssueId)
        {
            DataResultTable dtEditHistoryInfo = null;
            try
            {
                m_objDbProvider.BeginTransaction();

                IssueHistorys objIssueHistorys = new IssueHistorys(lIssueId, m_objDbProvider);
                dtEditHistoryInfo = objIssueHistorys.GetEditInfo();

                DateTimeHelper dateTimeHelper = new DateTimeHelper();

                // Rows are changed in place, so afterwards this column holds strings, not DateTime
                // values.
                foreach (DataResultRow dataResultRow in dtEditHistoryInfo.GetRows())
                {
                    object objChangedDate = dataResultRow.GetValue("ChangedDate");
                    string strChangedDate = null;

                    if (objChangedDate == null)
                    {
                        strChangedDate = "";
                    }
                    else
                    {
                        try
                        {
                            DateTime date = (DateTime)objChangedDate;
                            DateTime localTime = dateTimeHelper.ToLocalDateTime(date);

                            strChangedDate = dateTimeHelper.ToDateTimeString(localTime);
                        }
                        catch (Exception)
                        {
                            strChangedDate = "";
                        }
                    }

                    dataResultRow.SetValue("ChangedDate", strChangedDate);
                }

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException eItaException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("getting history", eItaException);
            }
            catch (SystemException eSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }

            return dtEditHistoryInfo;
        }

        /// <summary>
        /// Loads the field changes of one revision and rewrites ChangedField, OldValue and NewValue
        /// in each row as display strings, escaping them when isHtmlView is set.
        /// GetEmailBodyWhenChangeIssue appends these values unchanged, so this is where email
        /// escaping for change rows happens.
        /// </summary>
        public DataResultTable GetEditHistoryDetail(long lIssueId, long lRev,
            bool isHtmlView)
        {
            DataResultTable dtDetail = null;
            try
            {
                m_objDbProvider.BeginTransaction();

                IssueHistorys objIssueHistorys = new IssueHistorys(lIssueId, m_objDbProvider);
                dtDetail = objIssueHistorys.GetEditDetail(lRev);

                DateTimeHelper dateTimeHelper = new DateTimeHelper();

                foreach (DataResultRow dataResultRow in dtDetail.GetRows())
                {
                    string strChangedField = dataResultRow.GetString("ChangedField");
                    if (isHtmlView)
                    {
                        // In HTML mode the field name is filtered and its spaces are replaced
                        // through Common.ReplaceSpaces before it goes back into the row.
                        strChangedField = Common.FilterHtmlAndScript(strChangedField);
                        strChangedField = Common.ReplaceSpaces(strChangedField);
                    }
                    dataResultRow.SetValue("ChangedField", strChangedField);

                    // FieldDataType chooses the formatting. Date types are converted to local
                    // time. String and user values are filtered in HTML mode. Plain text goes
                    // through Common.DisplayMultiLineString in HTML mode. Any other type is just
                    // converted with ToString.
                    EnumFieldDataType eFieldType = (EnumFieldDataType)dataResultRow.GetInt32("FieldDataType");
                    bool isDateTimeType = (eFieldType == EnumFieldDataType.enumDate ||
                        eFieldType == EnumFieldDataType.enumDateTime);

                    if (isDateTimeType)
                    {
                        object objOldDate = dataResultRow.GetValue("OldValue");
                        object objNewDate = dataResultRow.GetValue("NewValue");

                        string strOldDate = null;
                        if (objOldDate == null)
                        {
                            strOldDate = "";
                        }
                        else
                        {
                            try
                            {
                                DateTime oldDateTime = (DateTime)objOldDate;
                                DateTime oldLocalTime = dateTimeHelper.ToLocalDateTime(oldDateTime);

                                // Date-only fields drop the time through ToDateString, while
                                // date-time fields keep it through ToDateTimeString.
                                if (eFieldType == EnumFieldDataType.enumDate)
                                {
                                    strOldDate = dateTimeHelper.ToDateString(oldLocalTime);
                                }
                                else if (eFieldType == EnumFieldDataType.enumDateTime)
                                {
                                    strOldDate = dateTimeHelper.ToDateTimeString(oldLocalTime);
                                }
                                else
                                {
                                    strOldDate = "";
                                }
                            }
                            catch (Exception)
                            {
                                // A stored value that is not a DateTime makes the cast throw, and
                                // it then shows as empty.
                                strOldDate = "";
                            }
                        }

                        string strNewDate = null;
                        if (objNewDate == null)
                        {
                            strNewDate = "";
                        }
                        else
                        {
                            try
                            {
                                DateTime newDateTime = (DateTime)objNewDate;
                                DateTime newLocalTime = dateTimeHelper.ToLocalDateTime(newDateTime);

                                if (eFieldType == EnumFieldDataType.enumDate)
                                {
                                    strNewDate = dateTimeHelper.ToDateString(newLocalTime);
                                }
                                else if (eFieldType == EnumFieldDataType.enumDateTime)
                                {
                                    strNewDate = dateTimeHelper.ToDateTimeString(newLocalTime);
                                }
                                else
                                {
                                    strNewDate = "";
                                }
                            }
                            catch (Exception)
                            {
                                strNewDate = "";
                            }
                        }

                        // Both values are written back as strings, even when empty, so later
                        // GetString reads see text.
                        dataResultRow.SetValue("OldValue", strOldDate);
                        dataResultRow.SetValue("NewValue", strNewDate);
                    }
                    else
                    {
                        object objOldValue = dataResultRow.GetValue("OldValue");
                        string strOldValue = null;
                        if (objOldValue == null)
                        {
                            strOldValue = "";
                        }
                        else
                        {
                            // Non-date values use ToString. For example, a stored integer 5
                            // becomes "5".
                            strOldValue = objOldValue.ToString();
                        }

                        object objNewValue = dataResultRow.GetValue("NewValue");
                        string strNewValue = null;
                        if (objNewValue == null)
                        {
                            strNewValue = "";
                        }
                        else
                        {
                            strNewValue = objNewValue.ToString();
                        }

                        // Outside HTML mode, string and user values keep their ToString text
                        // unchanged.
                        if (eFieldType == EnumFieldDataType.enumString || eFieldType == EnumFieldDataType.enumUser)
                        {
                            if (isHtmlView)
                            {
                                strOldValue = Common.FilterHtmlAndScript(strOldValue);
                                strNewValue = Common.FilterHtmlAndScript(strNewValue);
                            }
                        }
                        else if (eFieldType == EnumFieldDataType.enumPlainText)
                        {
                            if (isHtmlView)
                            {
                                strOldValue = Common.DisplayMultiLineString(strOldValue);
                                strNewValue = Common.DisplayMultiLineString(strNewValue);
                            }
                        }

                        dataResultRow.SetValue("OldValue", strOldValue);
                        dataResultRow.SetValue("NewValue", strNewValue);
                    }
                }
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException eItaException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("getting history", eItaException);
            }
            catch (SystemException eSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }

            return dtDetail;
        }

        /// <summary>
        /// Loads the values set when the issue was created and rewrites each row in place,
        /// following GetEditHistoryDetail's rules but for a single CreateNewValue column. Runs in
        /// its own transaction.
        /// </summary>
        public DataResultTable GetCreateDetail(long lIssueId, bool isHTML)
        {
            DataResultTable dtDetail = null;
            try
            {
                m_objDbProvider.BeginTransaction();

                IssueHistorys objIssueHistorys = new IssueHistorys(lIssueId, m_objDbProvider);
                dtDetail = objIssueHistorys.GetCreateDetail();

                DateTimeHelper dateTimeHelper = new DateTimeHelper();

                foreach (DataResultRow dataResultRow in dtDetail.GetRows())
                {
                    string strCreatedField = dataResultRow.GetString("CreatedField");
                    if (isHTML)
                    {
                        strCreatedField = Common.FilterHtmlAndScript(strCreatedField);
                        strCreatedField = Common.ReplaceSpaces(strCreatedField);
                    }
                    dataResultRow.SetValue("CreatedField", strCreatedField);

                    EnumFieldDataType eFieldType = (EnumFieldDataType)dataResultRow.GetInt32("FieldDataType");
                    object objNewValue = dataResultRow.GetValue("CreateNewValue");

                    // A null value becomes an empty string for every field type.
                    if (objNewValue == null)
                    {
                        dataResultRow.SetValue("CreateNewValue", "");
                    }
                    else
                    {
                        bool isDateTimeType = (eFieldType == EnumFieldDataType.enumDate
                            || eFieldType == EnumFieldDataType.enumDateTime);
                        if (isDateTimeType)
                        {
                            string strNewDate = null;
                            try
                            {
                                // Same conversion as the change detail: the value is made local
                                // and formatted by field type, and any cast or conversion failure
                                // gives an empty string.
                                DateTime newDateTime = (DateTime)objNewValue;
                                DateTime newLocalTime = dateTimeHelper.ToLocalDateTime(newDateTime);

                                if (eFieldType == EnumFieldDataType.enumDate)
                                {
                                    strNewDate = dateTimeHelper.ToDateString(newLocalTime);
                                }
                                else if (eFieldType == EnumFieldDataType.enumDateTime)
                                {
                                    strNewDate = dateTimeHelper.ToDateTimeString(newLocalTime);
                                }
                                else
                                {
                                    strNewDate = "";
                                }
                            }
                            catch (Exception)
                            {
                                strNewDate = "";
                            }
                            dataResultRow.SetValue("CreateNewValue", strNewDate);
                        }


                        else if (eFieldType == EnumFieldDataType.enumString || eFieldType == EnumFieldDataType.enumUser)
                        {
                            // In plain-text mode, and for types not listed in these branches, the
                            // row keeps its original value object, which callers later read
                            // through GetString.
                            if (isHTML)
                            {
                                string strNewValue = objNewValue.ToString();
                                dataResultRow.SetValue("CreateNewValue",
                                    Common.FilterHtmlAndScript(strNewValue));
                            }
                        }
                        else if (eFieldType == EnumFieldDataType.enumPlainText)
                        {
                            if (isHTML)
                            {
                                string strNewValue = objNewValue.ToString();
                                dataResultRow.SetValue("CreateNewValue",
                                    Common.DisplayMultiLineString(strNewValue));
                            }
                        }
                    }
                }
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException eItaException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("getting history", eItaException);
            }
            catch (SystemException eSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }

            return dtDetail;
        }

        /// <summary>
        /// Reads every pending row from SelectAllToBeSent and wraps each one in an
        /// IssueNotificationEmail bound to the same provider. It starts no transaction and relies
        /// on the one opened by GetEmails.
        /// </summary>
        private IssueNotificationEmailArray GetAllToBeSent()
        {
            IssueNotificationEmailArray arrayIssueNotificationEmails = new IssueNotificationEmailArray();

            IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
            DataResultTable dtNotificationEmails = objIssueNotificationEmailAccess.SelectAllToBeSent();

            foreach (DataResultRow dataResultRow in dtNotificationEmails.GetRows())
            {
                long lNotificationEmailId = dataResultRow.GetInt64(IssueNotificationEmailAccess.NotificationEmailId);
                int iNotificationId = dataResultRow.GetInt32(IssueNotificationEmailAccess.NotificationId);
                long lIssueId = dataResultRow.GetInt64(IssueNotificationEmailAccess.IssueId);
                long lOldIssueRev = dataResultRow.GetInt64(IssueNotificationEmailAccess.OldIssueRev);
                long lNewIssueRev = dataResultRow.GetInt64(IssueNotificationEmailAccess.NewIssueRev);
                int iFailTimes = dataResultRow.GetInt32(IssueNotificationEmailAccess.FailTimes);
                // Column names come from constants on IssueNotificationEmailAccess, so these reads
                // follow its schema.
                bool bState = dataResultRow.GetBoolean(IssueNotificationEmailAccess.State);

                IssueNotificationEmail objIssueNotificationEmail = new IssueNotificationEmail(
                    lNotificationEmailId, iNotificationId, lIssueId, lOldIssueRev,
                    lNewIssueRev, iFailTimes, bState, m_objDbProvider);

                arrayIssueNotificationEmails.Add(objIssueNotificationEmail);
            }

            return arrayIssueNotificationEmails;
        }

        /// <summary>
        /// Returns the queued rows for one issue after asserting a positive id and a non-null
        /// result. Unlike the public methods, it starts no transaction, and its error path only
        /// logs and rethrows.
        /// </summary>
        private DataResultTable GetNotificationEmailsByIssueId(long lIssueId)
        {
            DataResultTable dtNotificationEmails = null;
            try
            {
                AssertHelper.Assert(lIssueId > 0, "No notification!");
                AssertHelper.Assert(m_objDbProvider != null, "DbProvider can not be null.");

                IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
                dtNotificationEmails = objIssueNotificationEmailAccess.SelectByIssueId(lIssueId);

                AssertHelper.AssertNotNull(dtNotificationEmails, "DataResultTable dtNotificationEmails");

            }
            catch (ITAException eItaException)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("getting notification email by issueId", eItaException);
            }
            catch (SystemException eSystemException)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }

            return dtNotificationEmails;
        }

        /// <summary>
        /// Same as GetNotificationEmailsByIssueId, but filtered by the notification definition id.
        /// </summary>
        private DataResultTable GetNotificationEmailsByNotificationId(int iNotificationId)
        {
            DataResultTable dtNotificationEmails = null;
            try
            {
                AssertHelper.Assert(iNotificationId > 0, "No notification!");
                AssertHelper.Assert(m_objDbProvider != null, "DbProvider can not be null.");


                IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
                dtNotificationEmails = objIssueNotificationEmailAccess.SelectByNotificationId(iNotificationId);

                AssertHelper.AssertNotNull(dtNotificationEmails, "DataResultTable dtNotificationEmails");

            }
            catch (ITAException eItaException)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("getting notification email by notificationId", eItaException);
            }
            catch (SystemException eSystemException)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }

            return dtNotificationEmails;
        }

        /// <summary>
        /// Removes every queued row for one notification definition in its own transaction, with
        /// the same rollback, logging and rethrow handling as the other delete methods.
        /// </summary>
        public void DeleteByCustomNotificationId(int iNotification)
        {
            try
            {
                m_objDbProvider.BeginTransaction();

                IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
                objIssueNotificationEmailAccess.DeleteByNotificationId(iNotification);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException eItaException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eItaException.Message);
                throw new ITAException("deleting notification email by notificationId", eItaException);
            }
            catch (SystemException eSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(),
                    eSystemException.Message);
                throw eSystemException;
            }
        }
    }
}
