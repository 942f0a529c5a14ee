/*
 * Builds the sorted grid that lists the fields configured for one issue type. GetFieldsInIssueType
 * reads the requested sort with PopulatePublic.DoSortForGrid, builds the column headers, then
 * calls LoadValues. LoadValues turns each FieldInIssueType into an eight-string row and sorts the
 * rows with PopulatePublic.SortData. Header column indexes and row slots have to line up: slot 0
 * carries the hidden configuration id that both image columns pass on in their links.
 */
using System;
using System.Collections;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.UISupport
{
    public class FieldInIssueTypePopulate
    {

        #region Private Members
        private Business.User m_objCurrentUser = null;
        private int m_iIssueTypeId;
        private DbProvider m_objDbProvider = null;
        #endregion


        #region Constructor

        public FieldInIssueTypePopulate(Business.User objCurrentUser, int iIssueTypeId, DbProvider objDbProvider)
        {
            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
            m_objCurrentUser = objCurrentUser;
            m_objDbProvider = objDbProvider;
            m_iIssueTypeId = iIssueTypeId;

        }
        #endregion


        #region Public methods
        public GridInfo GetFieldsInIssueType(string strSortInfo)
        {
            GridInfo objGridInfo = new GridInfo();

            // Defaults used when strSortInfo is null or empty: sort by the Name column, ascending.
            int iSortColumIndex = 1;
            EnumSortType enumSortType = EnumSortType.enumAsc;
            PopulatePublic.DoSortForGrid(strSortInfo, ref iSortColumIndex, ref enumSortType);
            objGridInfo.SetSortColumnIndex(iSortColumIndex.ToString());
            ArrayList headerList = this.GetGridHeaderList(enumSortType);
            objGridInfo.SetHeaderList(headerList);
            
            objGridInfo = this.LoadValues(objGridInfo, iSortColumIndex,enumSortType);
            return objGridInfo;
        }


        #endregion

        #region Private methods
        private ArrayList GetGridHeaderList(EnumSortType enumSortType)
        {
            ArrayList headerList = new ArrayList();

            GridHeader gridHeader = null;

            #region hide column

            //hide column to store fieldConfigurationId,and not display 
            int fieldConfigurationIdColumnIndex = 0;
            // Column 0 is hidden and zero-width; it holds the FieldConfigurationId that the image
            // columns read for their links.
            gridHeader = new GridHeader(fieldConfigurationIdColumnIndex, "", EnumDisplayFormat.enumPlainText);
            gridHeader.SetIsVisible(false);
            gridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            headerList.Add(gridHeader);
            #endregion

            //name
            gridHeader = new GridHeader(1, "Name", EnumDisplayFormat.enumPlainText);
            gridHeader.SetWidth(18);
            // All four visible columns receive the same sort type, so the grid carries one
            // direction shared across them.
            gridHeader.SetSortType(enumSortType);
            gridHeader.SetColumnName("1");
            headerList.Add(gridHeader);

            //description
            gridHeader = new GridHeader(2, "Description", EnumDisplayFormat.enumPlainText);
            gridHeader.SetWidth(46);
            gridHeader.SetSortType(enumSortType);
            gridHeader.SetColumnName("2");
            headerList.Add(gridHeader);

            //DataType
            gridHeader = new GridHeader(3, "Data Type", EnumDisplayFormat.enumPlainText);
            gridHeader.SetWidth(10);
            gridHeader.SetSortType(enumSortType);
            gridHeader.SetColumnName("3");
            headerList.Add(gridHeader);

            //FieldType
            gridHeader = new GridHeader(4, "Field Type", EnumDisplayFormat.enumPlainText);
            gridHeader.SetWidth(18);
            gridHeader.SetSortType(enumSortType);
            gridHeader.SetColumnName("4");
            headerList.Add(gridHeader);

            //Field Setup
            gridHeader = new ImageGridHeader("Field Rules Configure", "FieldRuleList.aspx", "FieldConfigurationId, "
               + fieldConfigurationIdColumnIndex + "|" + "IsFromIssueType,"
               + 5, PopulatePublic.GetImageUrl(EnumImageName.enumConfigure), 5, 5);
            headerList.Add(gridHeader);


            //Delete
            gridHeader = new ImageGridHeader("Delete", "FieldRemove.aspx", "FieldConfigurationId, "
               + fieldConfigurationIdColumnIndex + "|" + "IsFromIssueType,"
               + 5, PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, 6);
            headerList.Add(gridHeader);

            return headerList;
        }


        /// <summary>
        /// Public, so it can be called directly with a caller-chosen sort; it fills only the values
        /// and footer, not the headers.
        /// </summary>
        public GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
        {
            ArrayList objArray = new ArrayList();
            int recordCount = 0;
            FieldsInIssueType objFields = new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
            IList objFieldInIssueTypeList = null;

            objFieldInIssueTypeList = objFields.GetAllFieldsInIssueType();
            // recordCount is taken before sorting and later goes to the footer; sorting does not
            // change it.
            recordCount = objFieldInIssueTypeList.Count;

            for (int iFieldsLoop = 0; iFieldsLoop < recordCount; iFieldsLoop++)
            {
                FieldInIssueType objFieldInIssueType = (FieldInIssueType)objFieldInIssueTypeList[iFieldsLoop];
                AssertHelper.Assert(objFieldInIssueType != null, "the FieldInIssueType cannot be null in FieldInIssueTypeList.");

                // Row layout: 0 configuration id, 1 name, 2 description, 3 data type text, 4
                // category label, 5 and 6 flag values, 7 always 1.
                string[] strVal = new string[8];
                strVal[0] = objFieldInIssueType.GetFieldConfigurationId().ToString();
                strVal[1] = objFieldInIssueType.GetField().GetFieldName();
                strVal[2] = objFieldInIssueType.GetField().GetDescription();
                strVal[3] = objFieldInIssueType.GetField().EnumFieldDataTypeToString();
                EnumFieldCategory enumFieldCategory = objFieldInIssueType.GetField().GetFieldCategory();
                // Each category gets a display label; any other value fails the assertion.
                switch (enumFieldCategory)
                {
                    case EnumFieldCategory.enumCommon:
                        strVal[4] = "Common Field";
                        break;
                    case EnumFieldCategory.enumSystem:
                        strVal[4] = "System Field";
                        break;
                    case EnumFieldCategory.enumUserDefined:
                        strVal[4] = "Custom Field";
                        break;
                    default:
                        AssertHelper.Assert(false, "invalid EnumFieldCategory.");
                        break;
                }

                // Slot 5 is 1 when the field accepts rules, or when it is the title system field
                // even though it does not; otherwise it is 0.
                if (objFieldInIssueType.GetField().GetCanAddRules()) //can add rules and default assigned to and Summary
                {
                    strVal[5] = "1";
                }                
                else if (objFieldInIssueType.GetField().GetFieldId() == (int)EnumSystemAndCommonField.enumTitle)
                {
                    strVal[5] = "1";
                }                
                else
                {
                    strVal[5] = "0";
                }

                // System fields get 0 in slot 6 and all other categories get 1.
                if (objFieldInIssueType.GetField().GetFieldCategory() == EnumFieldCategory.enumSystem)
                {
                    strVal[6] = "0";
                }
                else
                {
                    strVal[6] = "1";
                }
                
                strVal[7] = "1";

                objArray.Add(strVal);
            }
            // SortData compares as strings for enumAsc and enumDesc, so sorting by column 0 puts
            // id 10 before id 9; iSortColumIndex must be within 0..7.
            objArray = PopulatePublic.SortData(objArray, iSortColumIndex, enumSortType);
            objGridInfo.SetValueList(objArray);
            objGridInfo.GetFooter().SetTotalRecords(recordCount);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

            return objGridInfo;
        }

        #endregion
    }
}
