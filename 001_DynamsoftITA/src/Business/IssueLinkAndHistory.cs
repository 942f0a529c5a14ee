/*
 * IssueLinks and IssueHistorys each hold one issue id and a DbProvider. Every public method runs
 * its data access inside its own Begin/Commit transaction; on an ITAException or SystemException
 * it rolls back, logs and rethrows. IssueLinks validates and inserts links between two issues,
 * deletes links by link id or by issue, and lists them. IssueHistorys appends a history snapshot
 * by comparing the issue's current row with its latest snapshot. It then reads snapshots back by
 * revision to build change and creation detail tables, turning stored int64 dates into DateTime.
 */
using System;
using System.Reflection;
using System.Text;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Link operations for one issue. The same provider serves every data access and transaction
    /// here and is passed on to each IssueLink that GetLinkList builds.
    /// </summary>
    public class IssueLinks
    {
        /// <summary>
        /// Source side of every link this object inserts, and the key that GetLinkList, Delete()
        /// and GetLinkingIssuesInfo select by.
        /// </summary>
        private long m_lIssueId;
        private DbProvider m_objDbProvider;

        public long GetIssueId()
        {
            return m_lIssueId;
        }

        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        /// <summary>
        /// Both values are stored without checks. Only Delete and GetLinkingIssuesInfo assert a
        /// positive id or a non-null provider.
        /// </summary>
        public IssueLinks(long lIssueId, DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
            m_lIssueId = lIssueId;
        }

        /// <summary>
        /// Adds a link from this issue to lLinkingIssueId after these checks, in order: description
        /// length, a positive target id, no link to itself, the source issue exists, the current
        /// user can view the target, and the pair is not already linked. The first failing check
        /// throws an ITAException, which the catch rolls back and wraps as "adding issue link".
        /// </summary>
        public void AddLink(int iCurrentUserId, long lLinkingIssueId, string strDescription)
        {
            try
            {
                // The transaction starts before validation, so every check failure also goes
                // through the rollback in the catch.
                m_objDbProvider.BeginTransaction();

                // description length
                if (!Common.CheckLenIsNotLargerThan512(strDescription))
                {
                    throw new ITAException(EnumITAException.enumLinkDescriptionLengthError);
                }

                // Zero and negative ids stop here before any database lookup. For example, 0 is
                // rejected.
                if (lLinkingIssueId <= 0)
                {
                    throw new ITAException(EnumITAException.enumLinkIssueIdFormatError);
                }

                // For example, issue 42 linking to 42 is refused.
                if (m_lIssueId == lLinkingIssueId)
                {
                    throw new ITAException(EnumITAException.enumLinkIssueAddToItself);
                }

                //check current issue id is existed?
                IssueAccess issueAccessCurrent = new IssueAccess(m_objDbProvider);
                if (! issueAccessCurrent.IsIssueExist(m_lIssueId))
                {
                    throw new ITAException(EnumITAException.enumIssueNotExist);
                }

                // check psermission
                Issues issues = new Issues(m_objDbProvider);
                // Only the target issue is checked for view permission, and the call's return
                // value is not read.
                issues.CheckIssueViewPermission(lLinkingIssueId, iCurrentUserId);

                // check existed
                LinkAccess linkAccess = new LinkAccess(m_objDbProvider);
                // The existing-link test uses the source id first and the target id second, the
                // same order the insert below uses.
                bool bIsIssieLinkExisted = linkAccess.IsExistLinkingIssue(m_lIssueId, lLinkingIssueId);
                if (bIsIssieLinkExisted)
                {
                    throw new ITAException(EnumITAException.enumLinkIssueIsExist);
                }

                // add
                linkAccess.Insert(m_lIssueId, lLinkingIssueId, strDescription);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                // ita exception
                throw new ITAException("adding issue link", ex);

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;  
                  
            }

        }

        // delete link by linkId
        public void Delete(long[] aryLinkId)
        {
            try
            {
                // Only the id array reaches LinkAccess.Delete, and m_lIssueId plays no part. The
                // passed ids alone decide which links are removed.
                AssertHelper.Assert((m_objDbProvider != null), "DbProvider can not be null.");

                m_objDbProvider.BeginTransaction();

                LinkAccess linkAccess = new LinkAccess(m_objDbProvider);
                linkAccess.Delete(aryLinkId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                // ita exception
                throw new ITAException("deleting link by linkId", ex);

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;  
                  
            }
        }

        // delete all links related to this issue
        public void Delete()
        {
            try
            {
                AssertHelper.Assert((m_objDbProvider != null), "DbProvider can not be null.");
                // A positive issue id is required here because the long argument selects the
                // by-issue overload of LinkAccess.Delete, which removes every link of this issue.
                AssertHelper.Assert((m_lIssueId > 0), "IssuedId should be a positive number.");

                m_objDbProvider.BeginTransaction();

                LinkAccess linkAccess = new LinkAccess(m_objDbProvider);
                linkAccess.Delete(m_lIssueId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();

                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                // ita exception
                throw new ITAException("deleting link by issueId", ex);

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;  
                  
            }
        }

        /// <summary>
        /// Turns each link row of this issue into an IssueLink carrying link id, issue id, linking
        /// issue id, description and the shared provider. An issue with no links gives an empty
        /// array, not null.
        /// </summary>
        public IssueLinkArray GetLinkList()
        {
            IssueLinkArray issueLinkArray = new IssueLinkArray();
            try
            {
                m_objDbProvider.BeginTransaction();

                LinkAccess linkAccess = new LinkAccess(m_objDbProvider);
                DataResultTable linkDataResultTable = linkAccess.SelectByIssueId(m_lIssueId);

                foreach (DataResultRow linkRow in linkDataResultTable.GetRows())
                {
                    IssueLink issueLink = new IssueLink(
                        linkRow.GetInt64(LinkAccess.LinkId)
                        , linkRow.GetInt64(LinkAccess.IssueId)
                        , linkRow.GetInt64(LinkAccess.LinkingIssueId)
                        , linkRow.GetString(LinkAccess.Description)            
                        , m_objDbProvider
                        );
                    issueLinkArray.Add(issueLink);
                }

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                // Unlike AddLink and the deletes, this method rethrows ITA errors as they are,
                // without a context wrapper.
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // ita exception
                throw ex;

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;
            }

            return issueLinkArray;
        }

        /// <summary>
        /// Returns the table LinkAccess builds for this issue's linked issues. It needs a positive
        /// issue id and a provider, and it wraps ITA errors as "getting link list".
        /// </summary>
        public DataResultTable GetLinkingIssuesInfo()
        {
            DataResultTable rsTb = null;
            try
            {
                AssertHelper.Assert((m_lIssueId > 0), "No link!");
                AssertHelper.Assert((m_objDbProvider != null), "dbProvider can not be null!");

                m_objDbProvider.BeginTransaction();

                LinkAccess linkAccess = new LinkAccess(m_objDbProvider);
                rsTb = linkAccess.GetLinkingIssuesInfoByIssueId(m_lIssueId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // add
                throw new ITAException("getting link list", ex);

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);
                    

                // throw
                throw e;  
                  
            }

            return rsTb;
        }

    }

    /// <summary>
    /// History snapshots for one issue. AddIssueHistory appends a copy of the issue's columns
    /// together with the ids of the fields that changed. The Get methods rebuild readable detail
    /// from those snapshots by revision number.
    /// </summary>
    public class IssueHistorys
    {
        private long m_lIssueId;
        private DbProvider m_objDbProvider;

        public long GetIssueId()
        {
            return m_lIssueId;
        }

        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        public IssueHistorys(long lIssueId, DbProvider objDbProvider)
        {
            m_lIssueId = lIssueId;
            m_objDbProvider = objDbProvider;
        }

        // add any changed field info between the issue and its latest history data
        // add the created detail in history when after issue is created only
        // add any changed field info between the old type and new type
        // no permission check!
        public void AddIssueHistory()
        {
            // This assert sits outside the try, so a null provider throws before any transaction
            // starts.
            AssertHelper.Assert((m_objDbProvider != null), "dbProvider can not be null!");

            try
            {
                m_objDbProvider.BeginTransaction();

                //  change field, 
                //  or create issue, all the changed field were added in history, contain comment, attachment id too.
                string strChangedFields = "";

                // created flag
                bool bIsCreatedFlag = false;

                // modifier
                string strModifier = "";

                // state: its previous value is written as the history's OriginalStatus, its change
                // as IsStateChange, which the trend, aging and time reports read
                int iModifiedDateId = (int)EnumSystemAndCommonField.enumState;

                //get current issue data, 
                IssueAccess issueAccess = new IssueAccess(m_objDbProvider);
                // Reads every column of the issue. If no issue row is found, nothing is written
                // and the empty transaction is just committed.
                DataResultRow rowCurrentInIssue = issueAccess.SelectAllFieldsByIssueId(m_lIssueId);

                if (rowCurrentInIssue != null)
                {
                    //column count
                    int iColumnCount = rowCurrentInIssue.GetColumns().GetColumnCount();

                    //current issue Type
                    int iCurrentIssueType = rowCurrentInIssue.GetInt32(IssueAccess.IssueTypeId);

                    //get latest history data
                    HistoryAccess historyAccess = new HistoryAccess(m_objDbProvider);
                    // The latest snapshot decides the mode. With no snapshot the issue counts as
                    // newly created; otherwise each column is compared with that snapshot.
                    DataResultRow rowLatestHistory = historyAccess.SelectLatestByIssueId(m_lIssueId);

                    // data
                    if (rowLatestHistory == null)
                    {
                       // for created issue, add all field Ids
                        StringBuilder sbHistoryFieldIds = new StringBuilder();
                        // For a new issue, every column that maps to a history field id above zero
                        // is listed. For example, columns mapping to 3, 5 and 9 give "3,5,9" once
                        // the trailing comma is removed below.
                        for (int iColIndex = 0; iColIndex < iColumnCount; iColIndex++)
                        {
                            string strFieldColumn = rowCurrentInIssue.GetColumns().GetColumnName(iColIndex);

                            // field id in history
                            int iFieldId = StringHelper.GetHistoryFieldIdByFieldColumn(strFieldColumn);
                            if ( iFieldId > 0)
                            {
                                sbHistoryFieldIds.Append(iFieldId.ToString() + ",");
                            }
                        }

                        // remove last comma
                        sbHistoryFieldIds.Remove(sbHistoryFieldIds.Length - 1, 1);

                        strChangedFields = sbHistoryFieldIds.ToString();

                        // for created issue, no modifable field, the created flag = 1 anyway.
                        // -----------------------
                        bIsCreatedFlag = true;

                        // created issue no modifier
                        strModifier = "";

                    }
                    else
                    {
                        StringBuilder sbHistoryFieldIds = new StringBuilder();

                        for (int iColIndex = 0; iColIndex < iColumnCount; iColIndex++)
                        {
                            string strFieldColumn = rowCurrentInIssue.GetColumns().GetColumnName(iColIndex);

                            // value in issue
                            object objValueInIssue = rowCurrentInIssue.GetValue(iColIndex);

                            // value in history
                            object objValueInHistry = rowLatestHistory.GetValue(strFieldColumn);

                            //是否被改变
                            bool bIsChange = false;

                            // Two nulls count as unchanged, and one null against a value counts as
                            // changed. Otherwise Equals on the boxed values decides, so an Int32
                            // and an Int64 holding the same number would count as changed.
                            if (objValueInIssue != null || objValueInHistry != null)
                            {
                                if ((objValueInIssue != null && objValueInHistry == null)
                                    || (objValueInIssue == null && objValueInHistry != null))
                                {
                                    // will not be the case, just in case
                                    bIsChange = true;
                                }
                                else if (!objValueInIssue.Equals(objValueInHistry))
                                {
                                    bIsChange = true;
                                }
                            }

                            // field id in history
                            int iFieldId = StringHelper.GetHistoryFieldIdByFieldColumn(strFieldColumn);
                            // Columns with no history field id are still compared but are never
                            // added to the changed list.
                            if (iFieldId > 0)
                            {
                                // get modifier when modifified date is not null
                                // get modifier first, then calculate the changed fields
                                if ( iFieldId == iModifiedDateId)
                                {
                                    // The original status is read from the previous snapshot's
                                    // value in the state column, not from the current issue. This
                                    // happens before the change test.
                                    strModifier = rowLatestHistory.GetString(strFieldColumn);
                                }

                                // Example: the previous snapshot's state is "Open" and the current
                                // one is "Closed". The state id is then listed, strModifier is
                                // "Open" and the flag is true. Had the state stayed "Open",
                                // strModifier would still be "Open" but the flag would be false.
                                if (bIsChange)
                                {
                                    sbHistoryFieldIds.Append(iFieldId.ToString() + ",");

                                    // remove
                                    if (iFieldId == iModifiedDateId)
                                    {
                                        // The flag follows the state column only. It is
                                        // true when that column changed since the last snapshot
                                        // and false when it did not, whatever the other fields
                                        // did.
                                        bIsCreatedFlag = true;
                                    }
                                }
                                else
                                {
                                    // remove
                                    if (iFieldId == iModifiedDateId)
                                    {
                                        bIsCreatedFlag = false;
                                    }
                                }

                            }

                        }

                        //remove last comma
                        if (sbHistoryFieldIds.Length > 0)
                        {
                            // In this branch nothing may have changed, so the comma is removed
                            // only when there is one. An unchanged issue still gets a snapshot,
                            // with an empty changed-field string.
                            sbHistoryFieldIds.Remove(sbHistoryFieldIds.Length - 1, 1);
                        }
                        strChangedFields = sbHistoryFieldIds.ToString();

                    }

                    //All Columns
                    StringArray aryAllColumns = new StringArray();
                    // Every column name of the current issue row is passed to the insert, whether
                    // it changed or not.
                    for (int iColIndex = 0; iColIndex < iColumnCount; iColIndex++)
                    {
                        string strColumn = rowCurrentInIssue.GetColumns().GetColumnName(iColIndex);
                        aryAllColumns.Add(strColumn);
                    }

                    // add history by issue id, added columns and changed fields
                    historyAccess.Add(m_lIssueId, aryAllColumns, strModifier, bIsCreatedFlag, strChangedFields);

                }

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // add
                throw new ITAException("getting comment list", ex);

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;

            }
        }

        //做clean用
        public void Delete()
        {
            // Removes all snapshots of this issue in one transaction. ITA errors are rethrown
            // unwrapped.
            AssertHelper.Assert((m_objDbProvider != null), "dbProvider can not be null!");

            try
            {
                m_objDbProvider.BeginTransaction();

                HistoryAccess historyAccess = new HistoryAccess(m_objDbProvider);
                historyAccess.DeleteByIssueId(m_lIssueId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // ita
                throw ex;

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;

            }
        }

        // change user/group name when user/group is changed.
        // 修改会造成历史数据混乱
        public void SetUserOrGroupName(string strOldName, string strNewName)
        {

            // Rewrites a renamed user or group in the history columns of every user-type field.
            // Field ids are first mapped to their column names. When no user-type field exists, no
            // update is issued and the empty transaction commits.
            AssertHelper.Assert((m_objDbProvider != null), "dbProvider can not be null!");

            try
            {
                m_objDbProvider.BeginTransaction();

                //Fields
                Fields fields = new Fields(m_objDbProvider);
                FieldArray aryFields = fields.GetFieldsByDataType(EnumFieldDataType.enumUser);
                if (aryFields != null && aryFields.Count != 0)
                {
                    string[] arrRelatedColumn = new string[aryFields.Count];
                    for (int i = 0; i < aryFields.Count; i++)
                    {
                        int iFieldId = aryFields.Get(i).GetFieldId();
                        arrRelatedColumn[i] = StringHelper.GetFieldColumnById(iFieldId);
                    }
                    HistoryAccess historyAccess = new HistoryAccess(m_objDbProvider);
                    historyAccess.UpdateUserOrGroupNameInHistory(strOldName, strNewName, arrRelatedColumn);
                }

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // ita
                throw ex;

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;

            }
        }

        // get the latest edit info, including created date
        // created by, rev, created date
        public DataResultTable GetEditInfo()
        {
            // Fetches the edit info rows for this issue and replaces each ChangedDate int64 with a
            // DateTime in place. A value that cannot be unboxed or converted becomes null instead
            // of failing the whole call.
            AssertHelper.Assert((m_objDbProvider != null), "dbProvider can not be null!");

            DataResultTable rsTb = null;

            try
            {
                m_objDbProvider.BeginTransaction();

                HistoryAccess historyAccess = new HistoryAccess(m_objDbProvider);

                // string identity
                rsTb = historyAccess.GetEditInfoByIssueId(m_lIssueId);

                // long toDatetime
                if (rsTb != null && rsTb.GetRows().Count != 0)
                {
                    foreach (DataResultRow row in rsTb.GetRows())
                    {
                        object objDate = row.GetInt64("ChangedDate");
                        if (objDate != null)
                        {
                            try
                            {
                                // The unbox to long throws if the stored value is not a long; that
                                // case lands in the inner catch below.
                                long lDate = (long)objDate;
                                DateTime dtDate = DateTimeHelper.ToDate(lDate);
                                row.SetValue("ChangedDate", dtDate);
                            }
                            catch (Exception)
                            {
                                // can not convert, not warining
                                row.SetValue("ChangedDate", null);
                            }
                        }
                    }
                }

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // ita
                throw ex;

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;

            }

            return rsTb;
        }

        // retrieve the changed field detail between the revs.
        // return ChangedField OldValue NewValue FieldDataType
        // no more than 500 chars if too long.
        public DataResultTable GetEditDetail(long lRev)
        {
            // the first rev = 1, no detail compare, all historys = rev-1
            AssertHelper.Assert((lRev > 0 ), "Rev should be greater than 1.");

            // Revision lRev is compared with lRev-1. For example, for rev 4, snapshot 3 supplies
            // OldValue and snapshot 4 supplies NewValue. If either snapshot is not found, as for
            // rev 1 when no rev 0 row exists, the table comes back with its five columns and no
            // rows.
            AssertHelper.Assert((m_objDbProvider != null), "dbProvider can not be null!");

            // return
            DataResultTable rsTbDetail = null;
            
            //column order
            // changeField  oldValue  newValue FieldDataType

            try
            {
                m_objDbProvider.BeginTransaction();

                // return result
                rsTbDetail = new DataResultTable();
                // The five columns are added first so that the SetValue calls below can address
                // each row's cells by these names.
                rsTbDetail.GetColumns().AddColumn(HistoryAccess.ChangedField);
                rsTbDetail.GetColumns().AddColumn(HistoryAccess.OldValue);
                rsTbDetail.GetColumns().AddColumn(HistoryAccess.NewValue);
                rsTbDetail.GetColumns().AddColumn(HistoryAccess.Rev);
                rsTbDetail.GetColumns().AddColumn(FieldAccess.FieldDataType);

                // compare defines the old value and cur value
                HistoryAccess historyAccess = new HistoryAccess(m_objDbProvider);
                DataResultRow drrCompareHistory = historyAccess.GetHistoryDetailByIssueId(m_lIssueId, lRev);
                DataResultRow drrOldHistory = historyAccess.GetHistoryDetailByIssueId(m_lIssueId, lRev-1);

                // get and compare field in history
                if (drrCompareHistory !=null && drrOldHistory != null)
                {
                    IssueAccess issueAccess = new IssueAccess(m_objDbProvider);
                    // The issue must still exist and have a positive type id. Otherwise an
                    // ITAException ends the method through the rollback.
                    if (! issueAccess.IsIssueExist(m_lIssueId))
                    {
                        throw new ITAException(EnumITAException.enumIssueNotExist);
                    }

                    //issue type
                    int iIssueTypeId = issueAccess.GetIssueTypeIdInIssue(m_lIssueId);
                    if (iIssueTypeId <= 0)
                    {
                        throw new ITAException(EnumITAException.enumIssueTypeNotExist);
                    }
                    
                    // field node
                    FieldNodeArray fieldNodeArray = new FieldNodeArray(iIssueTypeId, m_objDbProvider);

                    // get each field data and data type   
                    string strChangedIds = drrCompareHistory.GetString(HistoryAccess.ChangedFields);

                    // Only the newer snapshot's changed-field list is read, so the rows shown are
                    // the fields recorded as changed when revision lRev was written.
                    if (strChangedIds != null)
                    {
                        // retrieve fieldDB and fieldDateTypeDB
                        DataResultTable fieldIDsTable = historyAccess.SortFieldsByFieldName(strChangedIds);

                        if (fieldIDsTable != null)
                        {
                            // compare the each field first.
                            foreach (DataResultRow fieldIDRows in fieldIDsTable.GetRows())
                            {
                                // column array
                                int iChangedId = fieldIDRows.GetInt32(FieldAccess.FieldId);
                                string strColumnName = null;
                                // If the id-to-column lookup throws, the assert is called with
                                // false. Should execution continue, strColumnName stays null and
                                // this field is skipped by the test below.
                                try
                                {
                                    strColumnName = StringHelper.GetFieldColumnById(iChangedId);
                                }
                                catch (Exception ex)
                                {
                                    AssertHelper.Assert(false, "Error getting field Id from History Changed Field:" + ex.ToString());
                                }

                                // Issue id and comment fields are never reported as changes, and
                                // neither are ids of zero or less.
                                if ((strColumnName != null) && (iChangedId > 0) && (iChangedId != (int)EnumSystemAndCommonField.enumIssueId) 
                                    && (iChangedId != (int)EnumSystemAndCommonField.enumComment)) 
                                {
                                    string strChangedColumn;

                                    EnumFieldDataType eFdt;
                                    // Name and data type come from the issue type's field nodes
                                    // when the field is among them. Otherwise the field is loaded
                                    // on its own by id.
                                    if (fieldNodeArray.Exists(iChangedId))
                                    {
                                        FieldNode fieldNode = fieldNodeArray.GetFieldNodeByFieldId(iChangedId);
                                        strChangedColumn = fieldNode.GetFieldName();
                                        eFdt = fieldNode.GetFieldDataType();
                                    }
                                    else
                                    {
                                        Field field = new Field(iChangedId, m_objDbProvider);
                                        strChangedColumn = field.GetFieldName();
                                        eFdt = field.GetFieldDataType();
                                    }

                                    // Estimated and actual work get "(hours)" appended to their
                                    // display name; for example, a name "Work" becomes
                                    // "Work(hours)".
                                    if (iChangedId == (int)EnumSystemAndCommonField.enumEstimatedWork
                                        || iChangedId == (int)EnumSystemAndCommonField.enumActualWork)
                                    {
                                        strChangedColumn = strChangedColumn +  "(hours)";
                                    }

                                    // new row
                                    DataResultRow dataResultRow = rsTbDetail.NewRow();
                                    dataResultRow.SetValue(HistoryAccess.ChangedField, strChangedColumn);
                                    dataResultRow.SetValue(HistoryAccess.OldValue, GetHistoryFieldValue(strColumnName, eFdt, drrOldHistory));
                                    dataResultRow.SetValue(HistoryAccess.NewValue, GetHistoryFieldValue(strColumnName, eFdt, drrCompareHistory));
                                    // Every row carries the newer snapshot's revision number.
                                    dataResultRow.SetValue(HistoryAccess.Rev, drrCompareHistory.GetInt64(HistoryAccess.Rev));
                                    dataResultRow.SetValue(FieldAccess.FieldDataType, (int)eFdt);

                                    rsTbDetail.GetRows().Add(dataResultRow);
                                }
                            }
                        }
                    }
                }

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // ita
                throw ex;

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;
 
            }

            return rsTbDetail;

        }
        
        /// <summary>
        /// Reads one column from a snapshot row according to its data type. String, plain text,
        /// HTML and user are read as strings; integer and decimal as the raw value; date and
        /// date-time as an int64 converted by DateTimeHelper.ToDate. Any other type trips the
        /// assert and gives null.
        /// </summary>
        private object GetHistoryFieldValue(string strColumnName, EnumFieldDataType enumFieldDataType , DataResultRow drrValues)
        {
            // ----------------
            // string
            // ----------------
            if (enumFieldDataType == EnumFieldDataType.enumString)
            {
                return drrValues.GetString(strColumnName);
            }
            
            // ----------------
            // plaintext
            // ----------------
            if (enumFieldDataType == EnumFieldDataType.enumPlainText)
            {
                return drrValues.GetString(strColumnName);
            }
            
            // ----------------
            // HTML
            // ----------------
            if (enumFieldDataType == EnumFieldDataType.enumHTML)
            {
                return drrValues.GetString(strColumnName);
            }

            // ----------------
            // System user
            // ----------------
            if (enumFieldDataType == EnumFieldDataType.enumUser)
            {
                return drrValues.GetString(strColumnName);
            }
            
            // ----------------
            // integer value
            // ----------------
            if (enumFieldDataType == EnumFieldDataType.enumInteger)
            {
                return drrValues.GetValue(strColumnName);
            }
            
            // ----------------
            // decimal value
            // ----------------
            if (enumFieldDataType == EnumFieldDataType.enumDecimal)
            {
                return drrValues.GetValue(strColumnName);
            }
            
            // ----------------
            // DateTime and date
            // ----------------
            if (enumFieldDataType == EnumFieldDataType.enumDate || enumFieldDataType == EnumFieldDataType.enumDateTime)
            {
                // int64
                object objDate = drrValues.GetValue(strColumnName);

                // A null date gives null. A value that is not a long fails the unbox, trips the
                // assert and, should execution continue, returns null.
                if (objDate != null)
                {
                    try
                    {
                        long lDate = (long)objDate;
                        return DateTimeHelper.ToDate(lDate);
                    }
                    catch (Exception)
                    {
                        // can not convert, not warining
                        AssertHelper.Assert(false, "Error getting date in History.");
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            AssertHelper.Assert(false, "Error getting field data type.");

            return null;
        }

        /// <summary>
        /// Rewrites the issue type stored in this issue's history to iNewIssueType in one
        /// transaction. The new type id is not validated here.
        /// </summary>
        public void ChangeIssueType(int iNewIssueType)
        {
            AssertHelper.Assert((m_objDbProvider != null), "dbProvider can not be null!");

            try
            {
                m_objDbProvider.BeginTransaction();

                // update
                HistoryAccess historyAccess = new HistoryAccess(m_objDbProvider);
                historyAccess.UpdateIssueType(m_lIssueId, iNewIssueType);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // ita
                throw ex;

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;
 
            }

        }

        // retrieve the created detail 
        // return CreatedField, value , FieldDataType ( no more than 500 chars if too long)
        public DataResultTable GetCreateDetail()
        {
            // Lists the creation snapshot field by field, in the order of the issue type's field
            // nodes, giving display name, value and data type. Fields whose value is null or
            // renders as an empty string are left out.
            AssertHelper.Assert((m_objDbProvider != null), "dbProvider can not be null!");

            DataResultTable rsTbDetail = null;

            try
            {
                m_objDbProvider.BeginTransaction();

                // return result
                rsTbDetail = new DataResultTable();
                rsTbDetail.GetColumns().AddColumn(HistoryAccess.CreatedField);
                rsTbDetail.GetColumns().AddColumn(HistoryAccess.CreateNewValue);
                rsTbDetail.GetColumns().AddColumn(FieldAccess.FieldDataType);


                // compare defines the old value and cur value
                HistoryAccess historyAccess = new HistoryAccess(m_objDbProvider);
                // If the issue has no creation snapshot, the table comes back with its three
                // columns and no rows.
                DataResultRow drrCompareHistory = historyAccess.GetCreateDetailByIssueId(m_lIssueId);

                // get and compare field in history
                if (drrCompareHistory != null)
                {

                    IssueAccess issueAccess = new IssueAccess(m_objDbProvider);
                    if (!issueAccess.IsIssueExist(m_lIssueId))
                    {
                        throw new ITAException(EnumITAException.enumIssueNotExist);
                    }

                    int iIssueTypeId = issueAccess.GetIssueTypeIdInIssue(m_lIssueId);
                    if (iIssueTypeId <= 0)
                    {
                        throw new ITAException(EnumITAException.enumIssueTypeNotExist);
                    }

                    //get field node
                    int iIssueType = iIssueTypeId;
                    FieldNodeArray fieldNodeArray = new FieldNodeArray(iIssueTypeId, m_objDbProvider);

                    IssueQuickAccess issueQuickAccess = new IssueQuickAccess(m_objDbProvider);

                    // retrieve all fields exclude attachment
                    int iFieldCount = fieldNodeArray.Count;
                    for (int i = 0; i < iFieldCount; i++)
                    {
                        // field
                        FieldNode fieldNode = fieldNodeArray.Get(i);

                        // field
                        int iFieldId = fieldNode.GetFieldId();
                        string strFieldName = fieldNode.GetFieldName();

                        EnumFieldDataType eFdt = fieldNode.GetFieldDataType();

                        // The column name is worked out for every field node, including those
                        // skipped by the filter below.
                        string strFieldColumn = StringHelper.GetFieldColumnById(iFieldId);


                        if (iFieldId == (int)EnumSystemAndCommonField.enumEstimatedWork || 
                            iFieldId == (int)EnumSystemAndCommonField.enumActualWork)
                        {
                            strFieldName = strFieldName + "(hours)";
                        }

                        // Attachment ids and comments (which have no issue column) are left out of the created detail.
                        if (iFieldId > 0 && iFieldId != (int)EnumSystemAndCommonField.enumAttachedFileCount && iFieldId != (int)EnumSystemAndCommonField.enumComment)
                        {
                            object objValue = null;
                            
                            // issue type
                            if (iFieldId == (int)EnumSystemAndCommonField.enumIssueType)
                            {
                                // Issue type and project are shown by name, looked up from the
                                // issue's current type id rather than read from the snapshot.
                                string strIssueTypeName = issueQuickAccess.GetIssueTypeName(iIssueType);
                                objValue = strIssueTypeName;
                            }
                            
                            // project
                            else if (iFieldId == (int)EnumSystemAndCommonField.enumProject)
                            {
                                string strProjectName = issueQuickAccess.GetProjectNameByIssueTypeId(iIssueType);
                                objValue = strProjectName;
                            }else
                            {
                                 objValue = GetHistoryFieldValue(strFieldColumn, eFdt, drrCompareHistory);
                            }


                            // Example: a decimal 0 renders as "0" and is kept, while a null or an
                            // empty string is dropped.
                            if (objValue != null && objValue.ToString() != String.Empty)
                            {
                                // new row
                                DataResultRow dataResultRow = rsTbDetail.NewRow();
                                dataResultRow.SetValue(HistoryAccess.CreatedField, strFieldName);
                                dataResultRow.SetValue(FieldAccess.FieldDataType, (int)eFdt);
                                
                                dataResultRow.SetValue(HistoryAccess.CreateNewValue, objValue);
                                
                                rsTbDetail.GetRows().Add(dataResultRow);
                            }

                        }
                    }

                }


                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);

                // ita
                throw ex;

            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();

                // log
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

                // throw
                throw e;

            }

            return rsTbDetail;

        }

    }
}
