/*
 * Builds the grid model listing the active rules obtained through a given rule, titling the name
 * column "When" or "WhenNot" depending on the flag passed in. GetWhenOrWhennot resolves the sort
 * request, sets the headers, then calls LoadValues, which fills the rows and sorts them by the
 * chosen column. Each row holds the rule id, then the condition field's name joined to the rule's
 * constant value. Three "1" cells follow, one for each of the configure, edit and delete image
 * columns.
 */
using System;
using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// Summary description for WhenOrWhennotPopulate.
    /// </summary>
    public class WhenOrWhennotPopulate
    {
        #region Filed Members

        User m_objCurrentUser;
        int m_iRuleId;
        DbProvider m_objDbProvider;

        #endregion
        
        private bool m_isWhen = true;
        public WhenOrWhennotPopulate(User objCurrentUser, int iRuleId, bool isWhen, DbProvider objDbProvider)
        {
            // Only the provider is checked here; the other arguments are stored as given.
            AssertHelper.Assert( (objDbProvider != null), "DbProvider cannot be null.");

            m_objCurrentUser = objCurrentUser;
            m_objDbProvider = objDbProvider;

            m_iRuleId = iRuleId;
            m_isWhen = isWhen;
        }

        #region GetWhenOrWhennot

        #region GetWhenOrWhennot
        /// <summary>
        /// Sorting defaults to column 1 ascending. DoSortForGrid may replace both values through
        /// its ref parameters, based on strSortInfo.
        /// </summary>
        public GridInfo GetWhenOrWhennot(string strSortInfo)
        {
            GridInfo gridInfo = new GridInfo();
            //Get Index of the sorting column.
            int iSortColIndex = 1;
            EnumSortType enumSortType = EnumSortType.enumAsc;

           PopulatePublic.DoSortForGrid(strSortInfo, ref iSortColIndex, ref enumSortType);
           gridInfo.SetSortColumnIndex( iSortColIndex.ToString() );

            //load grid header
            ArrayList gridHeaderList = GetGridHeaderList(enumSortType);
            gridInfo.SetHeaderList( gridHeaderList );
            //load grid values
            gridInfo = LoadValues(gridInfo, iSortColIndex, enumSortType);

            return gridInfo;
        }
        #endregion
        #region GetGridHeaderList
        private ArrayList GetGridHeaderList(EnumSortType enumSortType)
        {
            ArrayList gridHeaderList = new ArrayList();
            GridHeader objGridHeader;
            // iColIndex stays 0, so each image column below shares the header string "RuleId, 0".
            int iColIndex = 0;

            objGridHeader = new GridHeader(0, "",
                EnumDisplayFormat.enumPlainText); //#when id
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            gridHeaderList.Add(objGridHeader);

            if (m_isWhen)
            {
                objGridHeader = new GridHeader( 1,
                    "When", EnumDisplayFormat.enumPlainText);
            }
            else
            {
                objGridHeader = new GridHeader( 1,
                    "WhenNot", EnumDisplayFormat.enumPlainText);
            }
            objGridHeader.SetWidth(30);
            // Only the name column gets the sort direction and the column name "1"; the hidden id
            // column and the image columns get neither.
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("1");
            gridHeaderList.Add(objGridHeader); //#Name


            string strHeaderString = "RuleId, " + iColIndex.ToString();
            objGridHeader = new ImageGridHeader(
                "Field Rules Configure",
                "FieldRuleWhenOrWhennotConfigure.aspx",
                strHeaderString,
                PopulatePublic.GetImageUrl(EnumImageName.enumConfigure),
                5,
                2);
            gridHeaderList.Add(objGridHeader);

            
            objGridHeader = new ImageGridHeader(
                "Edit",
                "FieldRuleWhenOrWhennotEdit.aspx",
                strHeaderString,
                PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),
                5,
                3);
            gridHeaderList.Add(objGridHeader);

            
            objGridHeader = new ImageGridHeader(
                "Delete",
                "FieldRuleWhenOrWhennotDelete.aspx",
                strHeaderString,
                PopulatePublic.GetImageUrl(EnumImageName.enumDelete),
                5,
                4);
            gridHeaderList.Add(objGridHeader);
            
            return gridHeaderList;
        }
        #endregion
        #region LoadValues
        /// <summary>
        /// Creates a Rule from m_iRuleId and lists every active rule returned by its GetRules().
        /// The result is written into the GridInfo passed in, which is also returned.
        /// </summary>
        public GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
        {
            ArrayList gridValueList = new ArrayList();

            int iRowCount = 0;

            Rule objRule = new Rule(m_iRuleId, m_objDbProvider);
            IList rulesList = objRule.GetRules().GetAllActiveRules();

            //rule list needn't pagination. So totalRecordNum is equal to rowCount
            iRowCount = rulesList.Count;
        
            for (int i=0; i<iRowCount; i++)
            {
                Rule objWhenRule = (Rule)rulesList[i];
                Framework.AssertHelper.Assert((objWhenRule != null), "the objWhenRule cannot be null in When/WhennotList.");

                string []tmpRow = new string[5];
                tmpRow[0] = objWhenRule.GetRuleId().ToString();


    
                // A condition field id of 0 produces no row. For example, a field named Priority
                // with constant value High shows as "Priority=High".
                if (objWhenRule.GetConditionFieldId() !=0 )
                {
                    Field objField = new Field(objWhenRule.GetConditionFieldId(), m_objDbProvider);
                    tmpRow[1] = objField.GetFieldName()+"="+objWhenRule.GetConstantValue();
                    tmpRow[2] = "1";
                    tmpRow[3]	   = "1";
                    tmpRow[4]	   = "1";

                    gridValueList.Add(tmpRow);
                }
            }
            // Sorting runs after filtering, on the string cells, using the column index and
            // direction chosen in GetWhenOrWhennot.
            gridValueList = PopulatePublic.SortData(gridValueList, iSortColumIndex, enumSortType);
            objGridInfo.SetValueList(gridValueList);
            objGridInfo.GetFooter().SetTotalRecords(iRowCount);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

            return objGridInfo;
        }


        #endregion

        #endregion



    }
}
