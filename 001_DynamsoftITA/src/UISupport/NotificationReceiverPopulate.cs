/*
 * Builds the grid model for the receiver list of one notification. GetNotificationReceivers sets
 * up eight columns through GetGridHeaderList: five hidden id columns, a name column, an email
 * column and a delete action. LoadValues then loads the receivers, orders them with SortReceivers,
 * and fills one eight-cell string row per receiver. SortReceivers puts the assignee, creator and
 * watcher roles first, then users and groups ordered by name through SortNotificationReceivers,
 * then extra email addresses. The ids given to the constructor are copied into every row so the
 * delete column's link can carry them.
 */
using System;
using System.Collections;
using System.Text;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// NotificationReceiverPopulate is a class to populate NotificationReceiver's List.
    /// </summary>
    public class NotificationReceiverPopulate
    {
        private User m_objCurrentUser;
        private DbProvider m_objDbProvider;
        /// <summary>
        /// When the Notification is for a project, it is projectid;
        /// When the Notification is for a template, it is templateid;
        /// </summary>
        private int m_iProjectOrTemplateId;
        /// <summary>
        /// Written into the IsTemplate column with bool.ToString(), giving "True" or "False".
        /// </summary>
        private bool m_IsTemplate;
        /// <summary>
        /// Chooses which notification's receivers are loaded, and is repeated in column 1 of each
        /// row.
        /// </summary>
        private int m_iNotificationId;
        /// <summary>
        /// Only written into column 2 of each row.
        /// </summary>
        private int m_iIssueTypeId;

        /// <summary>
        /// The constructor of the class NotificationReceiverPopulate, Initilize the instance.
        /// </summary>
        /// <param name="objCurrentUser">the user is login</param>
        /// <param name="iNotificationId">the Notification's id to create notification receiver's list</param>
        /// <param name="iIssueTypeId">the issue type's id of the Notification</param>
        /// <param name="iProjectOrTemplateId">the project's or template's id of the Notification</param>
        /// <param name="isTemplate">whether the Notification is for a template</param>
        /// <param name="objDbProvider">the DbProvider which do transaction with database</param>
        public NotificationReceiverPopulate(User objCurrentUser, int iNotificationId , int iIssueTypeId, int iProjectOrTemplateId, bool isTemplate, DbProvider objDbProvider)
        {
            m_objCurrentUser = objCurrentUser;
            m_iProjectOrTemplateId = iProjectOrTemplateId;
            m_IsTemplate = isTemplate;
            m_iNotificationId = iNotificationId;
            m_objDbProvider = objDbProvider;
            m_iIssueTypeId = iIssueTypeId;
        }

        /// <summary>
        /// Get the GridInfo of NotificationReceivers.
        /// </summary>
        /// <param name="strSortInfo">Current sort info</param>
        /// <returns>return the GridInfo of NotificationReceivers</returns>
        public GridInfo GetNotificationReceivers(string strSortInfo)
        {
            GridInfo gridGridInfo = new GridInfo();
             
            //Get the header list of the list
            int iDefaultSortColumIndex = 4;
            // Every sortable header is marked ascending.
            EnumSortType enumSortType = EnumSortType.enumAsc;
            ArrayList aryGridHeader = GetGridHeaderList(enumSortType);
            gridGridInfo.SetHeaderList(aryGridHeader);
            // The headers are set before LoadValues, which fills values for the same eight
            // columns.
            gridGridInfo = LoadValues(gridGridInfo, iDefaultSortColumIndex, enumSortType);

            return gridGridInfo;
        }

        /// <summary>
        /// The function to get the normal header list of the list
        /// </summary>
        /// <param name="enumSortType">the sort type of the sortable columns</param>
        /// <returns>return ArrayList that contain the GridHeaders of the current list</returns>
        private ArrayList GetGridHeaderList(EnumSortType enumSortType)
        {
            // Columns 0 to 4 are hidden, zero-width plain-text columns that hold the ids and the
            // template flag, so the delete action can read them from each row.
            ArrayList aryGridHeader = new ArrayList();
            GridHeader objGridHeader = null;

            //For show the NotificationReceiverId
            int iColIndex = 0;
            objGridHeader = new GridHeader(iColIndex, "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            aryGridHeader.Add(objGridHeader);
            
            //For show the NotificationId
            iColIndex = 1;
            objGridHeader = new GridHeader(iColIndex, "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            aryGridHeader.Add(objGridHeader);

            //For show the IssueTypeId
            iColIndex = 2;
            objGridHeader = new GridHeader(iColIndex, "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            aryGridHeader.Add(objGridHeader);  

            //For show the ProjectOrTemplateId
            iColIndex = 3;
            objGridHeader = new GridHeader(iColIndex, "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            aryGridHeader.Add(objGridHeader);  

            //For show the IsTemplate
            iColIndex = 4;
            objGridHeader = new GridHeader(iColIndex, "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            aryGridHeader.Add(objGridHeader);  
          
            //For show The String of Notification Receiver       
            objGridHeader = new GridHeader(5, "Notification Receiver", EnumDisplayFormat.enumPlainText);
            // Only columns 5 and 6 are visible and sortable; their column names are the index
            // strings "5" and "6".
            objGridHeader.SetWidth(45);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("5");
            aryGridHeader.Add(objGridHeader);

            //For show The String of Email Address       
            objGridHeader = new GridHeader(6, "Email Address", EnumDisplayFormat.enumMultiLinePlainText);
            // The multi-line format suits group rows, whose cell holds several member addresses
            // joined by GridInfo.GetBigSeparator().
            objGridHeader.SetWidth(50);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("6");
            aryGridHeader.Add(objGridHeader);

            //The ActionImange Column
            string strAction = "Delete";
            string strJSUrlFormat = "NotificationReceiverDelete.aspx"; 
            // Pairs each request parameter name with the hidden column it is read from, with pairs
            // separated by "|". IsTemplate maps to column 4 and ProjectOrTemplateId to column 3,
            // matching the hidden columns above.
            string JSUrlArg = "NotificationReceiverId," + 0 +
            "|NotificationId, " + 1 +"" +
            "|IssueTypeId, "+ 2 +
            "|IsTemplate, "+ 4 +
            "|ProjectOrTemplateId," + 3;     

            // Added last, after the email column, using the delete image from
            // PopulatePublic.GetImageUrl.
            objGridHeader = new ImageGridHeader(strAction, strJSUrlFormat, JSUrlArg,
                PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, 7);
            aryGridHeader.Add(objGridHeader);

            return aryGridHeader;
        }

        /// <summary>
        /// The function to load the value of the notification receiver list into the GridInfo.
        /// </summary>
        /// <param name="objGridInfo">the GridInfo which will display in the page. Add the values into this GridInfo.</param>
        /// <param name="iSortColumIndex">current sort colum index.</param>
        /// <param name="enumSortType">Current sort Type.</param>
        /// <returns>return the GridInfo which added Values.</returns>
        public GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
        {
            ArrayList aryGridValue;
            aryGridValue = new ArrayList();

	        int iTotalNotificationReceivers = 0;

            // Receivers are fetched by notification id. Their count is taken before sorting and
            // used for the row loop and the footer total.
            NotificationReceivers objNotificationReceivers = new NotificationReceivers(m_iNotificationId,m_objDbProvider);
            NotificationReceiverArray aryNotificationReceivers;
            aryNotificationReceivers = objNotificationReceivers.GetNotificationReceivers();

            iTotalNotificationReceivers = aryNotificationReceivers.Count;

            // Copied into a plain ArrayList for SortReceivers to reorder.
            ArrayList aryNotificationReceiver = new ArrayList();
            //get the unsorted notification receiver to array
            for (int i = 0; i<iTotalNotificationReceivers;i++)
            {
                aryNotificationReceiver.Add(aryNotificationReceivers.Get(i));
            }
            //sort by type:Assignee=>Creator=>Watcher=>User->Group->Address
            aryNotificationReceiver = this.SortReceivers(aryNotificationReceiver, iSortColumIndex);
       
            for (int i = 0; i < iTotalNotificationReceivers; i++)
            {
                NotificationReceiver objNotificationReceiver;
                objNotificationReceiver= (NotificationReceiver)aryNotificationReceiver[i];

                AssertHelper.Assert(objNotificationReceiver != null, "the objNotificationReceiver cannot be null in NotificationReceiverList.");

                // Has eight slots, one per header column from 0 to 7, addressed through
                // EnumNotificationColumIndex. Its members must match the header indices, or values
                // appear under the wrong headings.
                string[] straValue = new string[8];             
                straValue[(int)EnumNotificationColumIndex.enumNotificatinReceiverId] =
                    objNotificationReceiver.GetNotificationReceiverId().ToString();
                straValue[(int)EnumNotificationColumIndex.enumNotificationId] = m_iNotificationId.ToString();
                straValue[(int)EnumNotificationColumIndex.enumIssueTypeId] = m_iIssueTypeId.ToString() ;
                straValue[(int)EnumNotificationColumIndex.enumProjectOrTemplateId] = m_iProjectOrTemplateId.ToString();
                straValue[(int)EnumNotificationColumIndex.enumIsTemplate] =m_IsTemplate.ToString() ;


                //set the notification receiver's value
                EnumNotificationReceiverType enumReceiverType = objNotificationReceiver.GetNotificationReceiverType();
                // The email cell starts with the stored address. The role, user and group cases
                // overwrite it, and the additional-address case keeps it.
                straValue[(int)EnumNotificationColumIndex.enumEmailAddress] = 
                    objNotificationReceiver.GetEmailAddress();
                // Used only by the group case, to join member addresses.
                string SplitKey = GridInfo.GetBigSeparator();
                switch (enumReceiverType)
                {
                    // Role receivers have no fixed address here, so both cells get descriptive
                    // text.
                    case EnumNotificationReceiverType.enumCreatedBy:
                        straValue[(int)EnumNotificationColumIndex.enumNotificationReceiver]
                            = "Creator(Role)";
                        straValue[(int)EnumNotificationColumIndex.enumEmailAddress]
                            = "Issue creator's Email address";
                        break;
                    case EnumNotificationReceiverType.enumAssignedTo:
                        straValue[(int)EnumNotificationColumIndex.enumNotificationReceiver]
                            = "Assignee(Role)";
                        straValue[(int)EnumNotificationColumIndex.enumEmailAddress]
                            = "Issue assignee's Email address";
                        break;
                    case EnumNotificationReceiverType.enumWatcher:
                        straValue[(int)EnumNotificationColumIndex.enumNotificationReceiver]
                            = "Watcher(Role)";
                        straValue[(int)EnumNotificationColumIndex.enumEmailAddress]
                            = "Issue watcher's Email address";
                        break;
                    case EnumNotificationReceiverType.enumUser:
                        // Looks the user up by the stored id; the row shows that user's name with
                        // "(User)" and the user's email.
                        User objUser=new User(objNotificationReceiver.GetUserOrGroupId(),m_objDbProvider);
                        straValue[(int)EnumNotificationColumIndex.enumNotificationReceiver]
                            = objUser.GetUserName() + "(User)";
                        straValue[(int)EnumNotificationColumIndex.enumEmailAddress]
                            = objUser.GetEmail();
                        break;
                    case EnumNotificationReceiverType.enumGroup:
                        Group objGroup = new Group(objNotificationReceiver.GetUserOrGroupId(), m_objDbProvider);
                        straValue[(int)EnumNotificationColumIndex.enumNotificationReceiver]
                            = objGroup.GetName() + "(Group)";
                     
                        // Each member address is followed by the separator, so members a and b
                        // give "a{sep}b{sep}" with a trailing separator, and a group with no
                        // members gives an empty cell.
                        UserArray aryGroupMemberUsers = objGroup.GetMemberUsers();
                        StringBuilder strEmails = new StringBuilder("");
                        foreach (User user in aryGroupMemberUsers)
                        {
                                string email = user.GetEmail();
                                strEmails.AppendFormat("{0}{1}", email, SplitKey);
                        }
                            
                        straValue[(int)EnumNotificationColumIndex.enumEmailAddress]
                            = strEmails.ToString();
                        break;
                   
                    // Keeps the address read from GetEmailAddress above.
                    case EnumNotificationReceiverType.enumEmailAddress:
                        straValue[(int)EnumNotificationColumIndex.enumNotificationReceiver]
                            = "Email address(Additional)";
                        break;
                    default:
                        straValue[(int)EnumNotificationColumIndex.enumNotificationReceiver]
                            = "Other";
                        AssertHelper.Assert(false, "invalid EnumNotificationReceiverType");
                        break;
                }

                // Every row gets "1" in the action column.
                straValue[(int)EnumNotificationColumIndex.enumAction] = "1";
                aryGridValue.Add(straValue);
            }
            objGridInfo.SetValueList(aryGridValue);
            // The footer total is the full receiver count; all rows go into one value list.
            objGridInfo.GetFooter().SetTotalRecords(iTotalNotificationReceivers);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
            return objGridInfo;
        }

        private ArrayList SortReceivers(ArrayList aryNotificationReceiverlist, int iSortColumIndex)
        {
            //The method to sort the results by the rules.

            ArrayList aryReceiver = new ArrayList();
            // Roles are inserted directly into aryReceiver at computed positions. Users, groups
            // and addresses collect in separate lists and are appended afterwards.
            ArrayList aryUserReceiver = new ArrayList();
            ArrayList aryGroupReceiver = new ArrayList();
            ArrayList aryEmailReceiver = new ArrayList();

            int iCount = aryNotificationReceiverlist.Count;
            // Each count is 0 or 1 and records whether an assignee or a creator already sits ahead
            // of the insertion point.
            int iAssigneeCount = 0;
            int iCreatorCount = 0;
            int position = 0;

            int index = 0;
            for (index = 0; index < iCount; index++)
            {
                NotificationReceiver objReceiver = (NotificationReceiver)aryNotificationReceiverlist[index];
                EnumNotificationReceiverType receiverType = objReceiver.GetNotificationReceiverType();
                switch (receiverType)
                {
                    case EnumNotificationReceiverType.enumWatcher:
                        //3.the watcher follows the assignee and the creator
                        position = iAssigneeCount + iCreatorCount;
                        // The insertion positions keep the roles in order whatever their input
                        // order. For example, input Watcher, Creator, Assignee gives [W], then C
                        // at 0 gives [C, W], then A at 0 gives [A, C, W].
                        aryReceiver.Insert(position, objReceiver); 
                        break;
                    case EnumNotificationReceiverType.enumCreatedBy:
                        //2.the creator follows the assignee
                        position = iAssigneeCount;
                        aryReceiver.Insert(position, objReceiver);
                        iCreatorCount = 1;
                        break;
                    case EnumNotificationReceiverType.enumAssignedTo:
                        //1.the first is the assignee
                        aryReceiver.Insert(0, objReceiver);
                        iAssigneeCount = 1;
                        break;
                    case EnumNotificationReceiverType.enumUser:
                        //4.the fourth sort is by User 
                        aryUserReceiver.Add(objReceiver);
                        break;
                    case EnumNotificationReceiverType.enumGroup:
                        //5.the fifth sort is by Group
                        aryGroupReceiver.Add(objReceiver);
                        break;
                    case EnumNotificationReceiverType.enumEmailAddress:
                        //6.the last sort is by Email address
                        aryEmailReceiver.Add(objReceiver);
                        break;
                    default:
                        AssertHelper.Assert(false, "invalid EnumNotificationReceiverType");
                        break;
                }
            }
            // Orders users by user name and groups by group name, both ascending; the true/false
            // flag chooses which name lookup is used.
            aryUserReceiver = this.SortNotificationReceivers(aryUserReceiver, EnumSortType.enumAsc, true);
            aryGroupReceiver = this.SortNotificationReceivers(aryGroupReceiver, EnumSortType.enumAsc, false);

            iCount = aryUserReceiver.Count;
            int m;
            for (m = 0; m < iCount; m++)
            {
                NotificationReceiver objReceiver = (NotificationReceiver)aryUserReceiver[m];
                aryReceiver.Add(objReceiver);
            }
            iCount = aryGroupReceiver.Count;
            int n;
            for (n = 0; n < iCount; n++)
            {
                NotificationReceiver objReceiver = (NotificationReceiver)aryGroupReceiver[n];
                aryReceiver.Add(objReceiver);
            }
            // Additional email addresses are appended last, in the order they were loaded.
            iCount = aryEmailReceiver.Count;
            int p;
            for (p = 0; p < iCount; p++)
            {
                NotificationReceiver objReceiver = (NotificationReceiver)aryEmailReceiver[p];
                aryReceiver.Add(objReceiver);
            }

            return aryReceiver;
        }

        /// <summary>
        /// Sort  Notification Receiver Type 
        /// </summary>
        /// <param name="dataList">The datas to sort </param>
        /// <param name="sortType">Ascending or descending</param>
        /// <param name="isUserOrGroup">true:user,false:group</param>
        /// <returns> Sorted List Of type notification receiver</returns>
        public ArrayList SortNotificationReceivers(ArrayList dataList, 
            EnumSortType sortType, bool isUserOrGroup)
        {
            ArrayList sortedList = new ArrayList();
            // Used only for the descending sort.
            IComparer comparer = new PopulatePublic();

            // A null or empty input returns an empty list.
            if (dataList != null && dataList.Count > 0)
            {
                int iRecordsTotal = dataList.Count;
                // Names and their original positions are kept in parallel arrays. Array.Sort(keys,
                // items) reorders the positions together with the names.
                int[] codeRecordsIndex = new int[iRecordsTotal];

                if ((sortType == EnumSortType.enumAsc) 
                    || (sortType == EnumSortType.enumDesc))
                {
                    string[] codeRecords = new string[iRecordsTotal];
                    int userOrGroupId = 0;
                    for (int i = 0; i < iRecordsTotal; i++)
                    {
                        // Each receiver's id is turned into a name by constructing a User (when
                        // isUserOrGroup is true) or a Group with the shared DbProvider.
                        userOrGroupId 
                            = ((NotificationReceiver)dataList[i]).GetUserOrGroupId();
                        //get the name of user or group
                        if (isUserOrGroup)
                        {
                            User objUser = new User(userOrGroupId, m_objDbProvider);
                            codeRecords[i] = objUser.GetUserName();
                        }
                        else
                        {
                            Group objGroup = new Group(userOrGroupId, m_objDbProvider);
                            codeRecords[i] = objGroup.GetName();
                        }
                        codeRecordsIndex[i] = i;
                    }

                    if (sortType == EnumSortType.enumAsc)
                    {
                        // Uses default string ordering; for example, names ["Bob","Amy"] with
                        // positions [0,1] become ["Amy","Bob"] and [1,0].
                        Array.Sort(codeRecords, codeRecordsIndex);
                    }
                    else if (sortType == EnumSortType.enumDesc)
                    {
                        // A descending sort passes PopulatePublic as the comparer for the name
                        // keys.
                        Array.Sort(codeRecords, codeRecordsIndex, comparer);
                    }
                }

                // Rebuilds the list by reading dataList at the sorted positions, so the example
                // above returns [dataList[1], dataList[0]].
                for (int i = 0; i < codeRecordsIndex.Length; i++)
                {
                    sortedList.Add(dataList[codeRecordsIndex[i]]);
                }
            }
            return sortedList;
        }
    }
}
