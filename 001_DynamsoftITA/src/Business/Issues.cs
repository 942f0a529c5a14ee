/*
 * Manages issue records on a single DbProvider: it creates and copies issues, renames users or
 * groups across stored data, moves issues between issue types, deletes by issue type, finds
 * neighbouring issue ids and checks issue permissions. Most methods follow the same order: begin a
 * transaction on the provider, build data-access and domain objects from that same provider,
 * validate, write, then commit. On failure they roll back, log, and rethrow; ITAExceptions are
 * usually wrapped with the issue or type id for context. The permission checks all resolve issue
 * to issue type to project, reject inactive projects and then ask the project's permissions. The
 * previous and next id lookups only read and open no transaction.
 */
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;
using System;
using System.Data;
using System.Reflection;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Every helper object created in the methods below is built from the stored provider, so its
    /// reads and writes run inside whatever transaction the calling method has begun on that
    /// provider.
    /// </summary>
    public class Issues
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor and never reassigned here; every method begins, commits and
        /// rolls back its transactions on this one provider.
        /// </summary>
        private DbProvider m_objDbProvider;
        #endregion

        #region Methods

        #region Public Methods

        /*
         * Function: GetDbProvider()
         * Description: get dbprovider from memory
         * Parameters: 
         * Returns: dbprovider
         * 
         */
        public DbProvider GetDbProvider()
        {
            // Returns the exact provider passed to the constructor, so a caller can run further
            // work on the same provider these methods use.
            return m_objDbProvider;
        }

        #endregion

        #endregion

        #region Constructor

        /*
         * Function: Issues
         * Description: initilize issues
         * Parameters: objDbProvider: dbProvider
         * Returns: 
         * 
         */
        public Issues(DbProvider objDbProvider)
        {
            // Stored as given with no null check, so a null provider only fails once a method
            // first uses it.
            m_objDbProvider = objDbProvider;
        }

        #endregion

        #region Methods

        #region Public Methods

        /*
         * Function: AddIssue
         * Description: add issue
         * Parameters: 
         *    iOperatorId : operator id
         *    isAddLink : if or not add link
         *    lLinkingIssueId : linking issue id
         *    strLinkDescription : description
         *    isAddComment : whether add comment
         *    strComment: comment
         *    arrAttachmentIdList :attachmentIdList
         *    arrFieldIdList : field idList
         *    arFieldValueList: field value list
         * Returns: 
         * 
         */
        public long AddIssue(int iOperatorId, int iProjectId, int iIssueTypeId, bool isAddLink, long lLinkingIssueId, string strLinkDescription, bool isAddComment, string strComment, long[] arrAttachmentIdList, int[] arrFieldIdList, object[] arrFieldValueList)
        {
            // The new issue is built in a fixed order: plan limit, project state and edit
            // permission, the required state field, issue type membership, the insert itself, then
            // the optional link and comment, attachment assignment, a history record and queued
            // notification emails. It returns the id of the inserted row. All of this runs inside
            // one transaction, so a failure at any step leaves no partial issue.
            try
            {
                // The transaction starts before any check, so the insert and every follow-up row
                // below commit together or are all rolled back in the catch blocks.
                m_objDbProvider.BeginTransaction();
                #region Check Max Issue Count in Hosted Free Plan

                // The limit applies only in hosted mode. It compares the highest existing issue
                // id, not a row count, against the limit. For example, with a limit of 100, a
                // highest id of 100 throws, while a highest id of 99 lets the issue be created.
                if (CommonHosted.CheckIsHosted())
                {
                    GeneralConfiguration objGeneralConfiguration = new GeneralConfiguration(m_objDbProvider);
                    long lMaxIssueNum = objGeneralConfiguration.GetFreePlanIssueCountLimit();

                    //0 means unlimited
                    if (lMaxIssueNum > 0)
                    {
                        IssueAccess objMaxIssueAccess = new IssueAccess(m_objDbProvider);
                        long lMaxIssueId = objMaxIssueAccess.GetMaxIssueId();
                        if (lMaxIssueId >= lMaxIssueNum)
                        {
                            throw new ITAException(EnumITAException.enumExceedMaxIssueCountLimitWhenCreateIssue);
                        }
                    }
                }
                #endregion

                // An inactive project is rejected before permissions are looked at. A missing edit
                // permission makes CheckProjectPermission throw an ITAException, which the catch
                // below rolls back and wraps.
                Project objProject = new Project(iProjectId, m_objDbProvider);
                if (!objProject.GetIsActive())
                {
                    throw new ITAException(EnumITAException.enumProjectIsInactiveWhenCreateIssue);
                }
                objProject.GetProjectPermissions().CheckProjectPermission(iOperatorId, EnumProjectPermissionType.enumEditIssues);

                #region Check State Is Empty

                // Field id 4 must appear in the caller's list with a non-empty string value.
                // Because of the "as string" cast, a non-string value also counts as empty. For
                // example, ids [7,4] with values ["x",""] throw, and ids [7] alone reach the check
                // after the loop and throw there.
                bool isContainsStateField = false;
                for (int i = 0; i < arrFieldIdList.Length; i++)
                {
                    int iFieldId = arrFieldIdList[i];
                    if (iFieldId == 4)
                    {
                        string strState = arrFieldValueList[i] as string;
                        if (strState == null || strState == "")
                        {
                            throw new ITAException(EnumITAException.enumStateEmpty);
                        }
                        isContainsStateField = true;
                        break;
                    }
                }
                if (!isContainsStateField)
                {
                    throw new ITAException(EnumITAException.enumStateEmpty);
                }
                #endregion

                // The type counts as missing when the loaded object reports a different id than
                // the one requested. It is also rejected when it belongs to another project, so
                // the permission check above really covers the type being used.
                IssueType objIssueType = new IssueType(iIssueTypeId, m_objDbProvider);
                if (objIssueType.GetIssueTypeId() != iIssueTypeId)
                {
                    throw new ITAException(EnumITAException.enumIssueTypeNotExist);
                }
                // The issue type must belong to the project whose permissions were checked above.
                if (objIssueType.GetProjectOrTemplateId() != iProjectId)
                {
                    throw new ITAException(EnumITAException.enumIssueTypeNotExist);
                }

                #region AddStatement

                //add
                AddStatement objAddStatement = new AddStatement();
                // The insert is built up as a list of column/value parameters for ITA_Issue.
                // Caller fields come first, then the columns this method fills itself.
                objAddStatement.SetTableName("ITA_Issue");

                // The issue type's field definitions supply each caller field's data type, which
                // decides how its value is converted below.
                FieldNodeArray objCustomIssueFields = new FieldNodeArray(iIssueTypeId, m_objDbProvider);

                //get field ID which is controled by system
                IntArray objIntSystemControlFieldIds = Dynamsoft.ITA.Framework.StringHelper.GetFieldIdsControledBySystem();

                for (int i = 0; i < arrFieldIdList.Length; i++)
                {
                    int iFieldId = arrFieldIdList[i];
                    if (!objIntSystemControlFieldIds.Exists(iFieldId))//if not fieldId controled by system can add
                    {
                        // The column name comes from the field id. The field must also be defined
                        // for this issue type, or the assertion below fires.
                        string strColumnName = Dynamsoft.ITA.Framework.StringHelper.GetFieldColumnById(iFieldId);

                        FieldNode objCustomFieldNode = objCustomIssueFields.GetFieldNodeByFieldId(iFieldId);
                        AssertHelper.Assert(objCustomFieldNode != null, "field cannot be found in issue type when create isssue.");

                        EnumFieldDataType eFieldDataType = objCustomFieldNode.GetFieldDataType();

                        DBTYPE objFieldDBType = Fields.EnumFieldDataTypeToDBTYPE(eFieldDataType);

                        // Null values and values whose ToString() is empty add no parameter, so
                        // the statement writes nothing to that column.
                        if (arrFieldValueList[i] != null && arrFieldValueList[i].ToString() != "")//means not empty
                        {
                            object value = arrFieldValueList[i];

                            // Values are converted with Convert. Text such as "abc" for an Int
                            // field raises a FormatException, which the SystemException catch
                            // rolls back and rethrows. A DBTYPE not listed here adds no parameter.
                            switch (objFieldDBType)
                            {
                                case DBTYPE.Int:
                                    objAddStatement.AddDbParameter(new DbParameter(strColumnName, DBTYPE.Int, 4, Convert.ToInt32(value)));
                                    break;
                                case DBTYPE.BigInt:
                                    objAddStatement.AddDbParameter(new DbParameter(strColumnName, DBTYPE.BigInt, 8, Convert.ToInt64(value)));
                                    break;
                                case DBTYPE.Decimal:
                                    objAddStatement.AddDbParameter(new DbParameter(strColumnName, DBTYPE.Decimal, 9, Convert.ToDecimal(value)));
                                    break;
                                case DBTYPE.NVarChar:
                                    // Field 7, the id CopyIssue treats as the title, gets a
                                    // 512-size text parameter; every other NVarChar field gets
                                    // 256.
                                    if (arrFieldIdList[i] == 7)
                                    {
                                        objAddStatement.AddDbParameter(new DbParameter(strColumnName, DBTYPE.NVarChar, 512, value));
                                    }
                                    else
                                    {
                                        objAddStatement.AddDbParameter(new DbParameter(strColumnName, DBTYPE.NVarChar, 256, value));
                                    }

                                    break;
                                case DBTYPE.NText:
                                    objAddStatement.AddDbParameter(new DbParameter(strColumnName, DBTYPE.NText, 0, value));
                                    break;
                            }
                        }
                    }
                }

                // The operator's user name is written as both creator and modifier. It is reused
                // for the comment author and for matching notification conditions.
                User objUser = new User(iOperatorId, m_objDbProvider);
                String strCreator = objUser.GetUserName();

                // The current time's Ticks are stored as both created and modified date. The
                // converted dtSystemNow is used only when a notification condition compares dates.
                DateTime objDateTimeHelper = DateTimeHelper.GetSystemNow();

                DateTimeHelper objSystemTime = new DateTimeHelper();
                DateTime dtSystemNow = objSystemTime.ToSystemDateTime(objDateTimeHelper);
                long lCreatedDate = objDateTimeHelper.Ticks;
                long lModifiedDate = lCreatedDate;
                // These columns are written after the caller loop: issue type, creator, created
                // date, modifier, modified date and, below, version and the attachments flag.
                objAddStatement.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById(3), DBTYPE.Int, 4, iIssueTypeId));
                objAddStatement.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById(9), DBTYPE.NVarChar, 256, strCreator));
                objAddStatement.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById(10), DBTYPE.BigInt, 8, lCreatedDate));
                objAddStatement.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById(12), DBTYPE.NVarChar, 256, strCreator));
                objAddStatement.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById(13), DBTYPE.BigInt, 8, lCreatedDate));

                // A new issue always starts at version 1. Queued emails later record the change as
                // version 0 to 1.
                int iVersion = 1;
                objAddStatement.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById(11), DBTYPE.BigInt, 8, iVersion));


                bool isHasAttachments = false;
                int iHasAttachmentsInIssue = 0;

                //Deal with HasAttachments
                if (arrAttachmentIdList != null && arrAttachmentIdList.Length != 0)
                {
                    isHasAttachments = true;
                    iHasAttachmentsInIssue = 1;
                    objAddStatement.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById(16), DBTYPE.Int, 4, iHasAttachmentsInIssue));
                }
                else
                {
                    objAddStatement.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById(16), DBTYPE.Int, 4, 0));
                }

                IssueAccess objIssueAccess = new IssueAccess(m_objDbProvider);
                // The id returned by the insert keys every follow-up step: link, comment,
                // attachments, history and emails.
                long lInsertedIssueId = objIssueAccess.Add(objAddStatement);
                #endregion

                #region Add Link
                // The link from the new issue to lLinkingIssueId is only created when isAddLink is
                // set. Otherwise lLinkingIssueId and strLinkDescription are ignored.
                if (isAddLink)
                {
                    IssueLinks objIssueLinks = new IssueLinks(lInsertedIssueId, m_objDbProvider);
                    objIssueLinks.AddLink(iOperatorId, lLinkingIssueId, strLinkDescription);
                }
                #endregion

                #region add comment

                if (isAddComment)
                {
                    IssueComments objIssueComments = new IssueComments(lInsertedIssueId, m_objDbProvider);
                    // The comment takes the creator's name and the same Ticks value stored as the
                    // modified date.
                    objIssueComments.AddComment(strComment, objUser.GetUserName(), lModifiedDate);
                }

                #endregion

                #region set AttachmentIdList

                if (isHasAttachments)
                {
                    IssueAttachments objIssueAttachments = new IssueAttachments(lInsertedIssueId, m_objDbProvider);
                    // The given attachment ids are assigned to the newly inserted issue id inside
                    // the same transaction.
                    objIssueAttachments.SetIssueId(arrAttachmentIdList);
                }

                #endregion

                #region Add Issue Histroy

                // A history entry is recorded for the new issue before notifications are queued.
                IssueHistorys objIssueHistory = new IssueHistorys(lInsertedIssueId, m_objDbProvider);
                objIssueHistory.AddIssueHistory();

                #endregion

                #region send email
                // Each notification defined for the issue type is checked in turn, and an email
                // row is queued for every one whose event matches this creation.
                IssueNotificationEmails objIssueNotificationEmails = new IssueNotificationEmails(m_objDbProvider);
                Notifications objNotifications = new Notifications(iIssueTypeId, m_objDbProvider);
                NotificationArray arrNotificationsNeedToSend = objNotifications.GetAllNotifications();
                foreach (Notification objNotifcation in arrNotificationsNeedToSend)
                {
                    bool isNeedToSend = false;
                    EnumEventType eEventType = objNotifcation.GetEventType();
                    // Created events always send. Changed and state-changed events never send
                    // here. Commented events send only when a comment was added. Custom events
                    // compare a field value, and any other event type is skipped with continue.
                    switch (eEventType)
                    {
                        case EnumEventType.enumIssueCreated:
                            isNeedToSend = true;
                            break;
                        case EnumEventType.enumIssueChanged:
                            break;
                        case EnumEventType.enumIssueStateChanged:
                            break;
                        case EnumEventType.enumIssueCommented:
                            if (isAddComment)
                            {
                                isNeedToSend = true;
                            }
                            break;
                        case EnumEventType.enumCustomEvent:
                            int iConditionEventFieldId = objNotifcation.GetEventFieldId();
                            NotificationDetails objNotificationDetails = new NotificationDetails(objNotifcation.GetNotificationId(), m_objDbProvider);
                            // The expected value is read as a string from the notification's first
                            // detail entry.
                            string strExpectedValueInEvent = objNotificationDetails.GetNotificationDetails().Get(0).GetFieldValue();

                            int iMatchedIndex = -1;
                            // The loop has no break, so if the event field id appears more than
                            // once in the caller's list, the last occurrence is the one compared.
                            for (int i = 0; i < arrFieldIdList.Length; i++)
                            {
                                if (arrFieldIdList[i] == iConditionEventFieldId)
                                {
                                    iMatchedIndex = i;
                                }
                            }

                            //not null condition event field id defined in notification
                            string strActualValueInEvent = null;
                            object objValue = null;
                            if (iMatchedIndex != -1 && arrFieldValueList[iMatchedIndex] != null)
                            {
                                objValue = arrFieldValueList[iMatchedIndex];
                            }
                            // The comparison uses ToString on the caller's value. For example, an
                            // int 3 matches an expected "3", and a null or missing value never
                            // matches.
                            if (objValue != null && objValue.ToString() == strExpectedValueInEvent)
                            {
                                isNeedToSend = true;
                            }
                            //check system fields
                            if (iConditionEventFieldId == 1)
                            {
                                strActualValueInEvent = lInsertedIssueId.ToString();
                            }
                            else if (iConditionEventFieldId == 2)
                            {
                                strActualValueInEvent = objProject.GetName();
                            }
                            else if (iConditionEventFieldId == 3)
                            {
                                strActualValueInEvent = objIssueType.GetName();
                            }
                            else if (iConditionEventFieldId == 9 || iConditionEventFieldId == 12)//creator and modifier
                            {
                                strActualValueInEvent = strCreator;
                            }
                            else if (iConditionEventFieldId == 10 || iConditionEventFieldId == 13)//createdate and modifydate
                            {
                                // Only the date is formatted, with the pattern "yyyy-MM-dd", so
                                // the expected value must use that form and the time of day never
                                // affects the match.
                                DateTimeHelper objDateTimeHelperForGreenwich = new DateTimeHelper("yyyy-MM-dd", "HH:mm:ss", 0);
                                strActualValueInEvent = objDateTimeHelperForGreenwich.ToDateString(dtSystemNow);
                            }
                            else if (iConditionEventFieldId == 11)//version
                            {
                                strActualValueInEvent = iVersion.ToString();
                            }
                            else if (iConditionEventFieldId == 16)//HasAttachments
                            {
                                strActualValueInEvent = iHasAttachmentsInIssue.ToString();
                            }
                            else if (isAddComment && iConditionEventFieldId == 14)
                            {
                                strActualValueInEvent = strComment;
                            }
                            if (strActualValueInEvent != null && strActualValueInEvent == strExpectedValueInEvent)
                            {
                                isNeedToSend = true;
                            }

                            break;
                        default:
                            continue;
                    }
                    if (isNeedToSend)
                    {
                        int iNotificationId = objNotifcation.GetNotificationId();
                        // The email is queued against the new issue with versions 0 and 1, derived
                        // from iVersion.
                        objIssueNotificationEmails.AddNotificationEmail(iNotificationId, lInsertedIssueId, iVersion - 1, iVersion);
                    }
                }
                #endregion

                // The commit happens only after the insert and every follow-up write have
                // succeeded, and only then is the id returned.
                m_objDbProvider.CommitTransaction();

                return lInsertedIssueId;
            }
            catch (ITAException objException)
            {
                // The rollback undoes the insert and any rows already added. The ITAException is
                // then wrapped with "adding issue" context, while other SystemExceptions are
                // rethrown after logging.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);

                throw new ITAException("adding issue", objException);
            }
            catch (SystemException systemEx)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }


        /*
         * Function: CopyIssue
         * Description: copy issue with a new title
         * Parameters: 
         * Returns: 
         * 
         */
        public long CopyIssue(long lSourceIssueId, string strNewTitle, int iCurrentUserId)
        {
            // The copy is made by reading the source issue's project, type, field ids and values,
            // swapping in the new title and passing everything to AddIssue. AddIssue is called
            // with no link, comment or attachments. The current user becomes creator and must have
            // edit permission on the source project.
            try
            {
                m_objDbProvider.BeginTransaction();

                // A title that fails the length check stops the copy before the source issue is
                // even read.
                if (!Common.CheckLenIsNotLargerThan256(strNewTitle))
                {
                    throw new ITAException(EnumITAException.enumIssueTitleLengthError);
                }
                Issue objSourceIssue = new Issue(lSourceIssueId, m_objDbProvider);
                int iProjectId = objSourceIssue.GetProjectId();
                int iIssueTypeId = objSourceIssue.GetIssueTypeId();
                int[] arrFieldId = objSourceIssue.GetFieldIdList();
                object[] arrFieldValue = objSourceIssue.GetFieldValueList();

                //modify title
                int iTitleFieldId = 7;
                // Only the first field with id 7 is replaced. If the source has no such field, the
                // copy is made with the source values unchanged.
                for (int i = 0; i < arrFieldId.Length; i++)
                {
                    if (arrFieldId[i] == iTitleFieldId)
                    {
                        arrFieldValue[i] = strNewTitle;
                        break;
                    }
                }

                // AddIssue makes its own begin, commit or rollback calls on the same provider
                // between this method's begin and commit. An ITAException from it arrives already
                // wrapped as "adding issue" and is wrapped again below with the source id.
                long newIssueId = AddIssue(iCurrentUserId, iProjectId, iIssueTypeId, false, 0, null, false, null, null, arrFieldId, arrFieldValue);

                m_objDbProvider.CommitTransaction();

                return newIssueId;
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);
                throw new ITAException("issue \"" + lSourceIssueId + "\"", objException);
            }
            catch (SystemException systemEx)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }

        /*
         * Function: SetUserOrGroupName
         * Description: replace a user or group name in issues, histories and comments
         * Parameters: 
         * Returns: 
         * 
         */
        public void SetUserOrGroupName(string strOldName, string strNewName)
        {
            // A user or group name is replaced in every user-typed issue column, in issue
            // histories and in comment creators, all in one transaction.
            try
            {
                m_objDbProvider.BeginTransaction();
                Fields objFields = new Fields(m_objDbProvider);
                // Only fields whose data type is User are updated in the issue table. If there are
                // none, the issue rows are left alone but histories and comments are still
                // renamed.
                FieldArray arrUserFields = objFields.GetFieldsByDataType(EnumFieldDataType.enumUser);
                if (arrUserFields != null && arrUserFields.Count != 0)
                {
                    // Each user field id is turned into its column name, so the update touches
                    // exactly those columns.
                    string[] strColumnNames = new string[arrUserFields.Count];
                    for (int i = 0; i < arrUserFields.Count; i++)
                    {
                        int iFieldId = arrUserFields.Get(i).GetFieldId();
                        strColumnNames[i] = StringHelper.GetFieldColumnById(iFieldId);
                    }

                    IssueAccess objIssueAccess = new IssueAccess(m_objDbProvider);
                    objIssueAccess.UpdateUserOrGroupName(strOldName, strNewName, strColumnNames);

                }

                // Histories and comments are renamed through helpers built with 0 as the issue id.
                IssueHistorys objIssueHistortys = new IssueHistorys(0, m_objDbProvider);
                objIssueHistortys.SetUserOrGroupName(strOldName, strNewName);
                

                IssueComments objIssueComments = new IssueComments(0, m_objDbProvider);
                objIssueComments.ReplaceCreatorByName(strOldName, strNewName);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);
                // Unlike the other methods, the ITAException is rethrown here without an extra
                // context wrapper.
                throw objException;
            }
            catch (SystemException systemEx)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }

        /// <summary>
        /// All issues of the given issue type are removed through IssueAccess in one transaction.
        /// Any ITAException is wrapped with the type id.
        /// </summary>
        public void DeleteByIssueTypeId(int iIssueTypeId)
        {
            try
            {
                m_objDbProvider.BeginTransaction();
                IssueAccess objIssueAccess = new IssueAccess(m_objDbProvider);
                objIssueAccess.DeleteByIssueTypeId(iIssueTypeId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);
                throw new ITAException("issue type \"" + iIssueTypeId + "\"", objException);
            }
            catch (SystemException systemEx)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }


        /// <summary>
        /// The lookup opens no transaction. It returns the IssueId of the row IssueAccess reports
        /// as previous, or 0 when there is none, so callers must treat 0 as "no neighbour".
        /// </summary>
        public long GetPreviousIssueId(long lIssueId)
        {
            try
            {
                IssueAccess objIssueAccess = new IssueAccess(m_objDbProvider);

                DataRow objPreviousIssueInfo = objIssueAccess.GetPreviousByIssueId(lIssueId);
                if (objPreviousIssueInfo != null)
                {
                    // The column value goes through ToString before Convert.ToInt64, so numeric
                    // column types and text are both accepted.
                    return Convert.ToInt64(objPreviousIssueInfo["IssueId"].ToString());
                }
                return 0;
            }
            catch (ITAException objException)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);
                throw new ITAException("issue id \"" + lIssueId + "\"", objException);
            }
            catch (SystemException systemEx)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }
        /// <summary>
        /// Same pattern as the previous lookup, using the row IssueAccess returns as next; 0 again
        /// means there is no such issue.
        /// </summary>
        public long GetNextIssueId(long lIssueId)
        {
            try
            {
                IssueAccess objIssueAccess = new IssueAccess(m_objDbProvider);

                DataRow objPreviousIssueInfo = objIssueAccess.GetNextByIssueId(lIssueId);
                if (objPreviousIssueInfo != null)
                {
                    return Convert.ToInt64(objPreviousIssueInfo["IssueId"].ToString());
                }
                return 0;
            }
            catch (ITAException objException)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);
                throw new ITAException("issue id \"" + lIssueId + "\"", objException);
            }
            catch (SystemException systemEx)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }
        /// <summary>
        /// The issue moves to another issue type after several checks: it must exist and currently
        /// have the source type, the source project must be active with edit and delete permission,
        /// and the destination project must be active with edit permission. The type change and its
        /// history entry share one transaction.
        /// </summary>
        public void MoveIssue(long lIssueId, int iSrcIssueTypeId, int iDestIssueTypeId, int iOperatorId)
        {
            try
            {
                m_objDbProvider.BeginTransaction();
                IssueAccess objIssueAccess = new IssueAccess(m_objDbProvider);

                if (!objIssueAccess.IsIssueExist(lIssueId))
                {
                    throw new ITAException(EnumITAException.enumIssueNotExist);
                }
                int iIssueTypeIdInDb = objIssueAccess.GetIssueTypeIdInIssue(lIssueId);
                // A stale source type is rejected as a missing issue. For example, an issue stored
                // with type 5 and a caller passing 6 throws enumIssueNotExist.
                if (iIssueTypeIdInDb != iSrcIssueTypeId || iIssueTypeIdInDb <= 0)
                {
                    throw new ITAException(EnumITAException.enumIssueNotExist);
                }

                IssueType objIssueType = new IssueType(iSrcIssueTypeId, m_objDbProvider);
                int iProjectId = objIssueType.GetProjectOrTemplateId();
                Project objProject = new Project(iProjectId, m_objDbProvider);
                if (!objProject.GetIsActive())
                {
                    throw new ITAException(EnumITAException.enumProjectIsInactive);
                }

                // Edit is checked before delete, so a user missing both sees only the edit error.
                // Both errors are remapped to "from source" variants so callers can tell which
                // project failed.
                try
                {
                    objProject.GetProjectPermissions().CheckProjectPermission(iOperatorId, EnumProjectPermissionType.enumEditIssues);
                    objProject.GetProjectPermissions().CheckProjectPermission(iOperatorId, EnumProjectPermissionType.enumDeleteIssues);
                }
                catch (ITAException permissionEx)
                {
                    if (permissionEx.GetExceptionEnum() == EnumITAException.enumProjectPermissionEditIssuesNotExist)
                    {
                        throw new ITAException(EnumITAException.enumProjectPermissionEditIssuesNotExistWhenMoveIssueFromSource);
                    }
                    else if (permissionEx.GetExceptionEnum() == EnumITAException.enumProjectPermissionDeleteIssuesNotExist)
                    {
                        throw new ITAException(EnumITAException.enumProjectPermissionDeleteIssuesNotExistWhenMoveIssueFromSource);
                    }
                    // Any other permission error passes through unchanged and is then wrapped with
                    // the issue id by the outer catch.
                    throw permissionEx;

                }

                // The destination project is found through the destination issue type's project
                // id.
                IssueType objDestIssueType = new IssueType(iDestIssueTypeId, m_objDbProvider);
                int iDestProjectId = objDestIssueType.GetProjectOrTemplateId();
                Project objDestProject = new Project(iDestProjectId, m_objDbProvider);

                if (!objDestProject.GetIsActive())
                {
                    throw new ITAException(EnumITAException.enumProjectIsInactive);
                }

                try
                {
                    // Only edit permission is required on the destination, and a missing edit
                    // permission is remapped to its "to destination" variant.
                    objDestProject.GetProjectPermissions().CheckProjectPermission(iOperatorId, EnumProjectPermissionType.enumEditIssues);
                }
                catch (ITAException permissionEx)
                {
                    if (permissionEx.GetExceptionEnum() == EnumITAException.enumProjectPermissionEditIssuesNotExist)
                    {
                        throw new ITAException(EnumITAException.enumProjectPermissionEditIssuesNotExistWhenMoveIssueToDestination);
                    }
                    throw permissionEx;
                }


                // The type is updated before the history entry records the change, and both commit
                // together.
                objIssueAccess.UpdateIssueTypeId(lIssueId, iDestIssueTypeId);

                //issue histroy
                IssueHistorys objIssueHistortys = new IssueHistorys(lIssueId, m_objDbProvider);
                objIssueHistortys.ChangeIssueType(iDestIssueTypeId);


                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);
                throw new ITAException("issue \"" + lIssueId + "\"", objException);
            }
            catch (SystemException systemEx)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }

        /// <summary>
        /// The method returns normally when the user may view the issue and throws otherwise. A
        /// non-positive id is rejected before the transaction begins. The issue must exist and have
        /// a positive type id, and its project must be active.
        /// </summary>
        public void CheckIssueViewPermission(long lIssueId, int iCurrentUserId)
        {
            try
            {
                if (lIssueId <= 0)
                {
                    throw new ITAException(EnumITAException.enumIssueNotExist);
                }
                m_objDbProvider.BeginTransaction();

                IssueAccess objIssueAccess = new IssueAccess(m_objDbProvider);

                if (!objIssueAccess.IsIssueExist(lIssueId))
                {
                    throw new ITAException(EnumITAException.enumIssueNotExist);
                }
                int iIssueTypeId = objIssueAccess.GetIssueTypeIdInIssue(lIssueId);
                if (iIssueTypeId <= 0)
                {
                    throw new ITAException(EnumITAException.enumIssueTypeNotExist);
                }

                IssueType objIssueType = new IssueType(iIssueTypeId, m_objDbProvider);
                int iProjectId = objIssueType.GetProjectOrTemplateId();
                Project objProject = new Project(iProjectId, m_objDbProvider);
                if (!objProject.GetIsActive())
                {
                    throw new ITAException(EnumITAException.enumProjectIsInactive);
                }
                //if has edit permission, the view permission is not checked
                bool isHasEditPermission = false;
                // Edit permission implies view. Only the "edit permission missing" error falls
                // through to the view check, and any other error propagates. For example, a user
                // with view but not edit passes the second check and the method returns.
                try
                {
                    objProject.GetProjectPermissions().CheckProjectPermission(iCurrentUserId, EnumProjectPermissionType.enumEditIssues);
                    isHasEditPermission = true;
                }
                catch (ITAException objEx)
                {
                    if (objEx.GetExceptionEnum() != EnumITAException.enumProjectPermissionEditIssuesNotExist)
                    {
                        throw objEx;
                    }
                }

                if (!isHasEditPermission)
                {
                    objProject.GetProjectPermissions().CheckProjectPermission(iCurrentUserId, EnumProjectPermissionType.enumViewIssues);
                }

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);
                throw new ITAException("issue \"" + lIssueId + "\"", objException);
            }
            catch (SystemException systemEx)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }

        /// <summary>
        /// The method follows the same issue-to-type-to-project chain as the view check but
        /// requires edit permission only. It throws when the issue, its type or the permission is
        /// missing, or when the project is inactive.
        /// </summary>
        public void CheckIssueEditPermission(long lIssueId, int iCurrentUserId)
        {
            try
            {
                if (lIssueId <= 0)
                {
                    throw new ITAException(EnumITAException.enumIssueNotExist);
                }
                m_objDbProvider.BeginTransaction();

                IssueAccess objIssueAccess = new IssueAccess(m_objDbProvider);

                if (!objIssueAccess.IsIssueExist(lIssueId))
                {
                    throw new ITAException(EnumITAException.enumIssueNotExist);
                }

                int iIssueTypeId = objIssueAccess.GetIssueTypeIdInIssue(lIssueId);
                if (iIssueTypeId <= 0)
                {
                    throw new ITAException(EnumITAException.enumIssueTypeNotExist);
                }

                IssueType objIssueType = new IssueType(iIssueTypeId, m_objDbProvider);
                int iProjectId = objIssueType.GetProjectOrTemplateId();
                Project objProject = new Project(iProjectId, m_objDbProvider);
                if (!objProject.GetIsActive())
                {
                    throw new ITAException(EnumITAException.enumProjectIsInactive);
                }
                // This check throws when the permission is missing. The read-only transaction is
                // committed only when it passes.
                objProject.GetProjectPermissions().CheckProjectPermission(iCurrentUserId, EnumProjectPermissionType.enumEditIssues);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);
                throw new ITAException("issue \"" + lIssueId + "\"", objException);
            }
            catch (SystemException systemEx)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }


        /// <summary>
        /// The method follows the same chain as the edit check but requires delete permission.
        /// Every failure is wrapped with the issue id.
        /// </summary>
        public void CheckIssueDeletePermission(long lIssueId, int iCurrentUserId)
        {
            try
            {
                if (lIssueId <= 0)
                {
                    throw new ITAException(EnumITAException.enumIssueNotExist);
                }
                m_objDbProvider.BeginTransaction();

                IssueAccess objIssueAccess = new IssueAccess(m_objDbProvider);

                if (!objIssueAccess.IsIssueExist(lIssueId))
                {
                    throw new ITAException(EnumITAException.enumIssueNotExist);
                }

                int iIssueTypeId = objIssueAccess.GetIssueTypeIdInIssue(lIssueId);
                if (iIssueTypeId <= 0)
                {
                    throw new ITAException(EnumITAException.enumIssueTypeNotExist);
                }

                IssueType objIssueType = new IssueType(iIssueTypeId, m_objDbProvider);
                int iProjectId = objIssueType.GetProjectOrTemplateId();
                Project objProject = new Project(iProjectId, m_objDbProvider);
                if (!objProject.GetIsActive())
                {
                    throw new ITAException(EnumITAException.enumProjectIsInactive);
                }
                // Only delete permission is checked here; edit permission is not required for this
                // check to pass.
                objProject.GetProjectPermissions().CheckProjectPermission(iCurrentUserId, EnumProjectPermissionType.enumDeleteIssues);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), objException.Message);
                throw new ITAException("issue \"" + lIssueId + "\"", objException);
            }
            catch (SystemException systemEx)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), systemEx.Message);
                throw systemEx;
            }
        }
        #endregion
        #endregion

    }
}
