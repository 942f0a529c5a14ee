/*
 * Builds the grid model listing the notifications defined for one issue type, with edit, delete
 * and receiver-management links. GetNotifications resolves the sort column and direction, builds
 * the column headers, then calls LoadValues to turn each notification into a row of strings and
 * fill the footer's record count. Rows for standard events come first and custom events follow,
 * each group sorted on its own. The issue type, project or template id and template flag given to
 * the constructor are copied into every row so the link columns can pass them on.
 */
using System;
using System.Collections;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using System.Text;

namespace Dynamsoft.ITA.UISupport
{
	public class NotificationPopulate
	{
		 /// <summary>
		 /// These fields are assigned only in the constructor; the issue type id and DbProvider
		 /// choose which notifications are loaded, while the project or template id and template
		 /// flag are just echoed into row columns.
		 /// </summary>
		 private User m_objCurrentUser = null;
        private DbProvider m_objDbProvider = null;
        int m_iProjectOrTemplateId = -1;
        bool m_IsTemplate = false;
        int m_iIssueTypeId = -1;

		public NotificationPopulate( User objCurrentUser, int iIssueTypeId, int iProjectOrTemplateId, bool isTemplate, DbProvider objDbProvider )
		{

			m_objCurrentUser = objCurrentUser;
            m_iProjectOrTemplateId = iProjectOrTemplateId;
            m_IsTemplate = isTemplate;
            m_iIssueTypeId = iIssueTypeId;
            m_objDbProvider = objDbProvider;

		}

        public GridInfo GetNotifications(string strSortInfo)
        {
            GridInfo gridInfo = new GridInfo();

            // Defaults to sorting by event name ascending; both values go to DoSortForGrid by ref,
            // so the values after the call are the ones used for the headers and the row sort.
            int iSortColumnIndex = Convert.ToInt32(EnumNotificationColumn.enumEventName );
            EnumSortType enumSortType = EnumSortType.enumAsc;
            PopulatePublic.DoSortForGrid(strSortInfo,ref iSortColumnIndex, ref enumSortType);

            gridInfo.SetSortColumnIndex(iSortColumnIndex.ToString() );
          
            // The header list uses the direction only to mark the event-name column; the actual
            // row ordering happens in LoadValues with the same column and direction.
            ArrayList headerList = GetGridHeaderList(enumSortType);
            gridInfo.SetHeaderList(headerList);
            gridInfo = LoadValues(gridInfo, iSortColumnIndex, enumSortType);
			
            return gridInfo;
        }

        private ArrayList GetGridHeaderList(EnumSortType enumSortType)
        {
            ArrayList listHeader = new ArrayList();
            GridHeader header = null;

            // The first four columns hold ids and the template flag used to build link URLs; they
            // are hidden and zero width, yet keep their position so later URL parameters can refer
            // to them by column index.
            int iIndex = Convert.ToInt32(EnumNotificationColumn.enumNotificationId);
            header = new GridHeader( iIndex, "", EnumDisplayFormat.enumPlainText);
            header.SetIsVisible(false);
            header.SetWidth(0, EnumWidthType.enumAbosolute);
            listHeader.Add(header);
            
            iIndex = Convert.ToInt32(EnumNotificationColumn.enumIssueTypeId);
            header = new GridHeader( iIndex, "", EnumDisplayFormat.enumPlainText);
            header.SetIsVisible(false);
            header.SetWidth(0, EnumWidthType.enumAbosolute);
            listHeader.Add(header);
            
            iIndex = Convert.ToInt32(EnumNotificationColumn.enumProjectOrTemplateId);
            header = new GridHeader( iIndex, "", EnumDisplayFormat.enumPlainText);
            header.SetIsVisible(false);
            header.SetWidth(0, EnumWidthType.enumAbosolute);
            listHeader.Add(header);
            
            iIndex = Convert.ToInt32(EnumNotificationColumn.enumIsTemplate);
            header = new GridHeader( iIndex, "", EnumDisplayFormat.enumPlainText);
            header.SetIsVisible(false);
            header.SetWidth(0, EnumWidthType.enumAbosolute);
            listHeader.Add(header);

            iIndex = Convert.ToInt32(EnumNotificationColumn.enumEventName);
            header = new GridHeader( iIndex, "Event", EnumDisplayFormat.enumPlainText);
            header.SetWidth(30);
            // Among the headers built here, only this one receives the current sort direction and
            // a column name equal to its index.
            header.SetSortType(enumSortType);
            header.SetColumnName(iIndex.ToString());
            listHeader.Add(header);
            
            iIndex = Convert.ToInt32(EnumNotificationColumn.enumNotificationReceiver);
            // Multi-line because the receiver cell holds several entries joined by the big
            // separator, as produced by GetOneNotificationReceiver.
            header = new GridHeader( iIndex, "Notification Receiver", EnumDisplayFormat.enumMultiLinePlainText);
            header.SetBaseUrl( "NotificationReceiverDelete.aspx");
            header.SetUrlParameters("NotificationReceiverId,2|NotificationId,3|IssueTypeId,4|ProjectOrTemplateId,5|isTemplate,6" );
            header.SetWidth(30);

            listHeader.Add(header);

            int iNumberColInd = Convert.ToInt32(EnumNotificationColumn.enumNotificationId);			
            int iIssueTypeIdColInd = Convert.ToInt32(EnumNotificationColumn.enumIssueTypeId);
            int iIsTemplateColInd = Convert.ToInt32(EnumNotificationColumn.enumIsTemplate);
            int iProjectOrTemplateId = Convert.ToInt32(EnumNotificationColumn.enumProjectOrTemplateId);

            // The three image columns link to receiver management, edit and delete pages; each
            // passes the notification id, issue type id, template flag and project or template id
            // by naming the columns that hold them, written as "Name,columnIndex" pairs joined by
            // '|'.
            header = new ImageGridHeader("Manage Notification Receiver", "NotificationReceiverManage.aspx",
                                         "NotificationId," + iNumberColInd + "|IssueTypeId, "
                                         + iIssueTypeIdColInd + "|IsTemplate, " + iIsTemplateColInd + "|ProjectOrTemplateId," + iProjectOrTemplateId ,
                                         PopulatePublic.GetImageUrl(EnumImageName.enumUpdate), 5, 6);
            listHeader.Add(header);

            header = new ImageGridHeader("Edit", "NotificationEdit.aspx",
                "NotificationId," + iNumberColInd + "|IssueTypeId, "
                + iIssueTypeIdColInd + "|IsTemplate, " + iIsTemplateColInd + "|ProjectOrTemplateId," + iProjectOrTemplateId ,
                PopulatePublic.GetImageUrl(EnumImageName.enumUpdate), 5,7);
            listHeader.Add(header);

            header = new ImageGridHeader("Delete", "NotificationDelete.aspx",
                "NotificationId," + iNumberColInd + "|IssueTypeId, "
                + iIssueTypeIdColInd + "|IsTemplate, " + iIsTemplateColInd + "|ProjectOrTemplateId," + iProjectOrTemplateId ,
                PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, 8);
            listHeader.Add(header);

            return listHeader;
        }

        public GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
        {
            ArrayList list = new ArrayList();

			ArrayList dynamicalNotificationList = new ArrayList();

            int iTotalCount = 0;

            // Every notification for the constructor's issue type is loaded; no paging is applied,
            // and iTotalCount keeps the full count for the footer.
            Notifications notifications = new Notifications(m_iIssueTypeId, m_objDbProvider);
            
            IList notifications1 = notifications.GetAllNotifications();
            iTotalCount = notifications1.Count;
            for (int i=0; i<iTotalCount; i++)
            {
                Notification notification1 = (Notification)(notifications1[i]);
                AssertHelper.Assert( (notification1 != null), "the Notification cannot be null in NotificationList.");
                // Columns are: four id and flag values, event name, the receiver cell, two
                // constant "1" values, and a last slot filled below with "1" for a custom event or
                // "0" otherwise.
                string[] item =
                    {
                        notification1.GetNotificationId().ToString(), 
                        m_iIssueTypeId.ToString(),
                        m_iProjectOrTemplateId.ToString(),
                        m_IsTemplate.ToString(), 
                        notification1.GetEventName(),
                        GetOneNotificationReceiver( notification1 ), 
                        "1", "1",null
                    };
                if (notification1.GetEventType() == EnumEventType.enumCustomEvent)
                {
                    item[8] = "1";
                }
                else
                {
                    item[8] = "0";
                }
                // Custom events go to a separate list so that, after sorting, they always appear
                // after all standard events whatever the sort column.
                if (notification1.GetEventType() == EnumEventType.enumCustomEvent)
                {
                    dynamicalNotificationList.Add(item);
                }
                else
                {
                    list.Add(item);
                }
            }

            // Each list is sorted on its own with the same column and direction before the custom
            // rows are appended; with standard events B, A and custom event C, ascending gives A,
            // B, C and descending gives B, A, C.
            list = PopulatePublic.SortData(list, iSortColumIndex, enumSortType);

            dynamicalNotificationList = PopulatePublic.SortData(dynamicalNotificationList, iSortColumIndex, enumSortType);

            list.AddRange(dynamicalNotificationList);
			
			
			objGridInfo.SetValueList(list);
            // The total counts both standard and custom notifications; with the default GridInfo
            // page size of int.MaxValue, any non-zero count gives one page.
            objGridInfo.GetFooter().SetTotalRecords(iTotalCount);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
            return objGridInfo;
        }

        /// <summary>
        /// Produces one cell value listing every receiver as "Name(Kind)" followed by the big
        /// separator, for example "X(User)%*#Creator(Role)%*#", and returns it after passing it
        /// through PopulatePublic.SortData.
        /// </summary>
        private string GetOneNotificationReceiver(Notification objNotification)
        {
            StringBuilder userList = new StringBuilder("");
            NotificationReceivers notificationReceivers = objNotification.GetNotificationReceivers();
            IList objList = notificationReceivers.GetNotificationReceivers();

            int iCount = objList.Count;

            string strBigSeparator = GridInfo.GetBigSeparator () ;
            string strSmallSeparator= GridInfo.GetSmallSeparator();
            for (int i = 0; i < iCount; i++)
            {
                NotificationReceiver notificationReceiver = (NotificationReceiver)objList[i];
                switch (notificationReceiver.GetNotificationReceiverType())
                {
                    case EnumNotificationReceiverType.enumUser:
                        // A failed user lookup is swallowed, so that receiver is left out of the
                        // cell instead of failing the whole grid; the group case does the same.
                        try
                        {
                            User user = new User(notificationReceiver.GetUserOrGroupId(), m_objDbProvider);
                            string strUser = user.GetUserName() + "(User)";
                            userList.AppendFormat("{0}{1}", strUser, strBigSeparator);
                        }
                        catch
                        {
                        }
                        break;
                    case EnumNotificationReceiverType.enumGroup:
                        try
                        {
                            Group group = new Group(notificationReceiver.GetUserOrGroupId(), m_objDbProvider);
                            string strGroup = group.GetName() + "(Group)";
                            userList.AppendFormat("{0}{1}", strGroup, strBigSeparator);
                        }
                        catch
                        {
                        }
                        break;
                    case EnumNotificationReceiverType.enumCreatedBy:
                        {
                            // Role receivers name no specific person, so a fixed label is shown.
                            string strCreator = "Creator(Role)";
                            userList.AppendFormat("{0}{1}", strCreator, strBigSeparator);
                        }
                        break;
                    case EnumNotificationReceiverType.enumAssignedTo:
                        {
                            string strAssignee = "Assignee(Role)";
                            userList.AppendFormat("{0}{1}", strAssignee, strBigSeparator);
                        }
                        break;
                    case EnumNotificationReceiverType.enumWatcher:
                        {
                            string strWatcher = "Watcher(Role)";
                            userList.AppendFormat("{0}{1}", strWatcher, strBigSeparator);
                        }
                        break;
					case EnumNotificationReceiverType.enumEmailAddress:
						{
							// Plain email receivers are labeled "(User)", so the cell tells them
							// apart from user accounts only by the address text.
							string strEmail = notificationReceiver.GetEmailAddress()+"(User)";
							userList.AppendFormat("{0}{1}", strEmail, strBigSeparator);
						}
						break;
                    default:
                        // Reached only for a receiver type none of the cases cover; the message
                        // names that type.
                        AssertHelper.Assert(false, "EnumNotificationReceiverType does not contain the Type :" + notificationReceiver.GetNotificationReceiverType().ToString());
                        break;
                }

            }
            return PopulatePublic.SortData(userList.ToString());
        }
	}
}
