/*
 * Builds the grid for the issue types of one project or template. GetIssueTypes reads the sort
 * request, builds the column headers and then calls LoadValues, which fetches the issue types and
 * turns each one into a row of eight string cells. Each cell's position must match a header's
 * column index. Columns 0 to 2 carry hidden ids for the row's action links. Columns 3 and 4 show
 * the name and description. Columns 5 to 7 are the Manage, Edit and Delete images.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.UISupport
{
    public class IssueTypePopulate
    {
        private User m_objCurrentUser;
        private DbProvider m_objDbProvider;

        private int m_iProjectOrTemplateId;
        /// <summary>
        /// Only the id decides which issue types are loaded; this flag is just copied into column 1
        /// of each row so the action links can pass it on.
        /// </summary>
        private bool m_IsTemplate;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="objCurrentUser"></param>
        /// <param name="iProjectOrTemplateId"></param>
        /// <param name="isTemplate"></param>
        /// <param name="objDbProvider"></param>
        public IssueTypePopulate(User objCurrentUser, int iProjectOrTemplateId, bool isTemplate, DbProvider objDbProvider)
        {
            m_objCurrentUser = objCurrentUser;
            m_iProjectOrTemplateId = iProjectOrTemplateId;
            m_IsTemplate = isTemplate;
            m_objDbProvider = objDbProvider;
        }
        
        /// <summary>
        /// get issue type list according to project or template id
        /// </summary>
        /// <param name="strSortInfo"></param>
        /// <returns></returns>
        public GridInfo GetIssueTypes(string strSortInfo)
        {
            GridInfo objGridInfo = new GridInfo();

            //generate sort columnd index and sortType
            int iSortColumIndex = 3;
            EnumSortType enumSortType = EnumSortType.enumAsc;
            // The defaults are column 3 (name) ascending; both are passed by ref so the parsed
            // sort string can replace them.
            PopulatePublic.DoSortForGrid(strSortInfo, ref iSortColumIndex, ref enumSortType);
            objGridInfo.SetSortColumnIndex(iSortColumIndex.ToString());

            //feedback column header
            ArrayList issueTypeHeaderList = GetGridHeaderList(enumSortType);
            objGridInfo.SetHeaderList(issueTypeHeaderList);

            // LoadValues gets the same column and direction the header was built with, so the rows
            // are sorted to match what the header shows.
            objGridInfo = LoadValues(objGridInfo, iSortColumIndex, enumSortType);
            return objGridInfo;
        }

        private ArrayList GetGridHeaderList(EnumSortType enumSortType)
        {
            ArrayList arrGridHeader = new ArrayList();
            GridHeader objGridHeader = null;

            //issue type id
            int iIssueTypeIdColumnIndex = 0;
            // Columns 0 to 2 are hidden and zero width, but their values still exist in each row
            // so the image links can read them by index.
            objGridHeader = new GridHeader(iIssueTypeIdColumnIndex, "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            arrGridHeader.Add(objGridHeader);

            //whether this is for template
            int iIsTemplateColumnIndex = 1;
            objGridHeader = new GridHeader(iIsTemplateColumnIndex, "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            arrGridHeader.Add(objGridHeader);

            //template id or project id, according to whether it is for template or project
            int iProjectOrTemplateIdColumnIndex = 2;
            objGridHeader = new GridHeader(iProjectOrTemplateIdColumnIndex, "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            arrGridHeader.Add(objGridHeader);

            //issue type name
            int iColumnIndex = 3;
            objGridHeader = new GridHeader(iColumnIndex, "Issue Type", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(30);
            // Name and description both receive the same sort type, and each column name equals
            // its index as text, "3" and "4".
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("3");
            arrGridHeader.Add(objGridHeader);

            //description
            iColumnIndex++;
            objGridHeader = new GridHeader(iColumnIndex, "Description", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(30);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("4");
            arrGridHeader.Add(objGridHeader);

            //configure
            string strToolTip = "Manage";
            string strHyperLink = "IssueTypeManage.aspx";
            // The query is made of parameter-name and column-index pairs separated by "|". With
            // the indexes above it names columns 0, 1 and 2, so each link carries that row's issue
            // type id, template flag and owner id.
            string strQuery = "IssueTypeId," + iIssueTypeIdColumnIndex
                + "|IsTemplate, " + iIsTemplateColumnIndex
                + "|ProjectOrTemplateId," + iProjectOrTemplateIdColumnIndex;
            string strImageUrl = PopulatePublic.GetImageUrl(EnumImageName.enumConfigure);
            // The index is set directly to 5, 6 and 7 rather than incremented, so it must stay in
            // step with the three trailing cells of each row in LoadValues.
            iColumnIndex = 5;
            objGridHeader = new ImageGridHeader(strToolTip, strHyperLink, strQuery, strImageUrl, 5, iColumnIndex);
            arrGridHeader.Add(objGridHeader);

            //update
            strToolTip = "Edit";
            strHyperLink = "IssueTypeEdit.aspx";
            strQuery = "IssueTypeId," + iIssueTypeIdColumnIndex
                + "|IsTemplate, " + iIsTemplateColumnIndex
                + "|ProjectOrTemplateId," + iProjectOrTemplateIdColumnIndex;
            strImageUrl = PopulatePublic.GetImageUrl(EnumImageName.enumUpdate);
            iColumnIndex = 6;
            objGridHeader = new ImageGridHeader(strToolTip, strHyperLink, strQuery, strImageUrl, 5, iColumnIndex);
            arrGridHeader.Add(objGridHeader);

            //delete
            strToolTip = "Delete";
            strHyperLink = "IssueTypeDelete.aspx";
            strQuery = "IssueTypeId," + iIssueTypeIdColumnIndex
                + "|IsTemplate, " + iIsTemplateColumnIndex
                + "|ProjectOrTemplateId," + iProjectOrTemplateIdColumnIndex;
            strImageUrl = PopulatePublic.GetImageUrl(EnumImageName.enumDelete);
            iColumnIndex = 7;
            objGridHeader = new ImageGridHeader(strToolTip, strHyperLink, strQuery, strImageUrl, 5, iColumnIndex);
            arrGridHeader.Add(objGridHeader);

            return arrGridHeader;
        }

        /// <summary>
        /// fill value list
        /// </summary>
        /// <param name="objGridInfo"></param>
        /// <param name="iSortColumIndex"></param>
        /// <param name="enumSortType"></param>
        public GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
        {
            ArrayList arrValue = new ArrayList();

            //get record number
            int iRecordNumber = 0;

            IssueTypes objIssueTypes = new IssueTypes(m_iProjectOrTemplateId, m_objDbProvider);
            // This fetches every issue type for the stored id, without paging; any sorting is done
            // afterwards in memory.
            IList iList = objIssueTypes.GetAllIssueTypes();
                
            //set records
            iRecordNumber = iList.Count;
            for (int i = 0; i < iRecordNumber; i++)
            {
                IssueType objIssueType = (IssueType) iList[i];
                // A null entry is caught here before its getters are called.
                AssertHelper.Assert(objIssueType != null, "the IssueType cannot be null in IssueTypeList.");
                // The cell order must match header indexes 0 to 7. The three "1" cells fill the
                // image columns, which take their content from the headers rather than from the
                // data.
                string[] arrRecord = { objIssueType.GetIssueTypeId().ToString(), m_IsTemplate.ToString(), m_iProjectOrTemplateId.ToString(),
                objIssueType.GetName(), objIssueType.GetDescription(),
                "1","1","1"};
                arrValue.Add(arrRecord);
            }

            //sort
            arrValue = PopulatePublic.SortData(arrValue, iSortColumIndex, enumSortType);

            objGridInfo.SetValueList(arrValue);
            // With an empty list the grid has no rows and the total is 0, while the paging and
            // record area is still switched on.
            objGridInfo.GetFooter().SetTotalRecords(iRecordNumber);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
            return objGridInfo;

        }
    }
}
