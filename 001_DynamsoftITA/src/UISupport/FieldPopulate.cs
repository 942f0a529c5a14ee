/*
 * Builds the grid data for a list of fields. Each GetFields overload turns a sort string into a
 * column index and a direction, attaches a fixed header list, then calls the matching LoadValues
 * overload to fill the rows. Each row is an eight-cell string array whose positions match the
 * header indexes: the hidden id, name, description, data type, category label and project list,
 * followed by two flag cells. One overload is limited to a single category, and the other loads
 * every field and reads each field's own category. Both overloads sort the finished rows by the
 * chosen column and put the record count in the footer.
 */
using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using System.Text;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// Summary description for FieldPopulate.
    /// </summary>
    public class FieldPopulate
    {
        #region Member Variables
        private User m_objCurrentUser;
        /// <summary>
        /// Passed to every Fields and Projects object created here; the shown methods never close
        /// it, so the caller owns the connection.
        /// </summary>
        private DbProvider m_objDbProvider;
        #endregion

        public FieldPopulate(User objCurrentUser,DbProvider objDbProvider)
        {
            m_objCurrentUser=objCurrentUser;
            m_objDbProvider=objDbProvider;
        }
        public GridInfo GetFields(EnumFieldCategory enumFieldCategory,string strSortInfo)
        {
            GridInfo objGridInfo=new GridInfo();
            // Defaults are column 1 (Name), ascending; DoSortForGrid receives both by ref, so
            // these values survive only if it leaves them unchanged.
            int iSortColumnIndex=1;
            EnumSortType enumSortType=EnumSortType.enumAsc;
            PopulatePublic.DoSortForGrid(strSortInfo,ref iSortColumnIndex,ref enumSortType);
            objGridInfo.SetSortColumnIndex(iSortColumnIndex.ToString());
            // The headers get the same direction so the sortable columns can show the current sort
            // state.
            System.Collections.ArrayList arrayList=GetGridHeaderList(enumSortType);
            objGridInfo.SetHeaderList(arrayList);
            // LoadValues fills and returns the same GridInfo instance it is given, so the
            // reassignment keeps the same object.
            objGridInfo=LoadValues(objGridInfo,enumFieldCategory,iSortColumnIndex,enumSortType);
            return objGridInfo;
        }
        /// <summary>
        /// Same steps as the category overload, but rows come from every field and each row's
        /// category label comes from the field itself.
        /// </summary>
        public GridInfo GetFields(string strSortInfo)
        {
            GridInfo objGridInfo=new GridInfo();
            int iSortColumnIndex=1;
            EnumSortType enumSortType=EnumSortType.enumAsc;
            PopulatePublic.DoSortForGrid(strSortInfo,ref iSortColumnIndex,ref enumSortType);
            objGridInfo.SetSortColumnIndex(iSortColumnIndex.ToString());
            System.Collections.ArrayList arrayList=GetGridHeaderList(enumSortType);
            objGridInfo.SetHeaderList(arrayList);
            objGridInfo=LoadValues(objGridInfo,iSortColumnIndex,enumSortType);
            return objGridInfo;
        }
        /// <summary>
        /// Header indexes 0 to 5 match the row cell positions written by LoadValues, so moving a
        /// header means moving its cell too.
        /// </summary>
        private System.Collections.ArrayList GetGridHeaderList(EnumSortType enumSortType)
        {
            System.Collections.ArrayList list=new System.Collections.ArrayList();
            GridHeader objGridHeader=null;
            int count=0;
            // Column 0 is hidden and zero width; it carries the field id that the link columns
            // refer to.
            objGridHeader=new GridHeader(count,"",EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0,EnumWidthType.enumAbosolute);
            list.Add(objGridHeader);

            objGridHeader=new GridHeader(1,"Name",EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(15);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("1");
            list.Add(objGridHeader);

            objGridHeader=new GridHeader(2,"Description",EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(0);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("2");
            list.Add(objGridHeader);

            objGridHeader=new GridHeader(3,"Data Type",EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(10);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("2");
            list.Add(objGridHeader);

            objGridHeader=new GridHeader(4,"Field Type",EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(12);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("2");
            list.Add(objGridHeader);

            // Project has no sort type and is multi-line, because the cell may hold several
            // project names joined by a separator.
            objGridHeader=new GridHeader(5,"Project",EnumDisplayFormat.enumMultiLinePlainText);
            objGridHeader.SetWidth(10);
            list.Add(objGridHeader);

            // With count at 0 the parameter string is "ModifyFieldId,0", which pairs the name with
            // column 0, where the field id is stored; the trailing 6 matches the row cell holding
            // the first flag.
            objGridHeader=new ImageGridHeader("Edit", "../FieldManage/FieldEdit.aspx", 
                "ModifyFieldId,"+count, PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,6);
            list.Add(objGridHeader);

            // Builds "FieldId,0" in the same way; the trailing 7 matches the row cell holding the
            // second flag.
            objGridHeader=new ImageGridHeader("Delete", "../FieldManage/FieldDelete.aspx", 
                "FieldId,"+count, PopulatePublic.GetImageUrl(EnumImageName.enumDelete),5,7);
            list.Add(objGridHeader);

            return list;
        }
        /// <summary>
        /// Builds one row per field in the given category; the category label comes from the
        /// parameter, so every row gets the same label.
        /// </summary>
        public GridInfo LoadValues(GridInfo objGridInfo,
            EnumFieldCategory enumFieldCategory,
            int iSortColumnIndex,EnumSortType enumSortType)
        {
            System.Collections.ArrayList list=new System.Collections.ArrayList();
            int totalCount=0;
            Fields objFields=new Fields(m_objDbProvider);
            System.Collections.IList objList=objFields.GetFieldsByFieldCategory(enumFieldCategory);
            totalCount=objList.Count;

            Projects objProjects=new Projects(m_objDbProvider);
            // Total project count is read once before the loop and compared with each field's
            // project count.
            int iProjectCount=objProjects.GetAllProjects().Count;

            for (int i=0;i<totalCount;i++)
            {
                Field objField=(Field) objList[i];
                AssertHelper.AssertNotNull(objField,"Field objField");
                // Cells 0 to 7 line up with header indexes 0 to 5 plus the two flag cells read by
                // the Edit and Delete columns.
                string[] userDetailInfo=new string[8];
                userDetailInfo[0]=objField.GetFieldId().ToString();
                userDetailInfo[1]=objField.GetFieldName();
                userDetailInfo[2]=objField.GetDescription();
                userDetailInfo[3]=objField.EnumFieldDataTypeToString();
                switch (enumFieldCategory)
                {
                    case EnumFieldCategory.enumSystem:
                        userDetailInfo[4]="System Field";
                        break;
                    case EnumFieldCategory.enumCommon:
                        userDetailInfo[4]="Common Field";
                        break;
                    case EnumFieldCategory.enumUserDefined:
                        userDetailInfo[4]="Custom Field";
                        break;
                    default:
                        // Reached only for a category other than the three handled; cell 4 is then
                        // left unset.
                        AssertHelper.Assert(false,"invalid EnumFieldCategory");
                        break;
                }
                StringBuilder strProjects = new StringBuilder("");
                string strProjectSeparator = GridInfo.GetBigSeparator();
                ProjectArray objProjectArray = objField.GetProjectsTheFiledIn();
                // Only counts are compared: with 4 projects in total, a field in all 4 shows "All
                // projects", while a field in 2 shows those two names.
                if (objProjectArray.Count == iProjectCount)
                {
                    userDetailInfo[5] = "All projects";
                }
                else
                {
                    foreach (Project objProject in objProjectArray)
                    {
                        // Every name is followed by the separator, so two projects A and B give
                        // "A" sep "B" sep before SortData reorders the string.
                        strProjects.AppendFormat("{0}{1}", objProject.GetName(), strProjectSeparator);
                    }
                    userDetailInfo[5] = PopulatePublic.SortData(strProjects.ToString());
                }
                // System and common fields get "0" in both flag cells and user-defined fields get
                // "1", so only custom fields are marked for the Edit and Delete columns.
                if(enumFieldCategory==EnumFieldCategory.enumSystem)
                {
                    userDetailInfo[6]="0";
                    userDetailInfo[7]="0";
                }
                else if(enumFieldCategory==EnumFieldCategory.enumCommon)
                {
                    userDetailInfo[6]="0";
                    userDetailInfo[7]="0";
                }
                else
                {
                    userDetailInfo[6]="1";
                    userDetailInfo[7]="1";
                }
                list.Add(userDetailInfo);          
            }
            // Sorting happens after every row is built; totalCount is the number of fields
            // fetched, which equals the number of rows.
            list=PopulatePublic.SortData(list,iSortColumnIndex,enumSortType);
            objGridInfo.SetValueList(list);
            objGridInfo.GetFooter().SetTotalRecords(totalCount);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
            return objGridInfo;
        }
        /// <summary>
        /// Loads every field regardless of category and labels each row from the field's own
        /// GetFieldCategory.
        /// </summary>
        public GridInfo LoadValues(GridInfo objGridInfo,
            int iSortColumnIndex,EnumSortType enumSortType)
        {
            System.Collections.ArrayList list=new System.Collections.ArrayList();
            int totalCount=0;
            Fields objFields=new Fields(m_objDbProvider);
            System.Collections.IList objList=objFields.GetAllFields();
            totalCount=objList.Count;
            // This starting value is overwritten by the first loop pass, before it is read.
            EnumFieldCategory enumFieldCategory = EnumFieldCategory.enumSystem;
            for (int i=0;i<totalCount;i++)
            {
                Field objField=(Field) objList[i];
                AssertHelper.AssertNotNull(objField,"Field objField");
                string[] userDetailInfo=new string[8];
                userDetailInfo[0]=objField.GetFieldId().ToString();
                userDetailInfo[1]=objField.GetFieldName();
                userDetailInfo[2]=objField.GetDescription();
                userDetailInfo[3]=objField.EnumFieldDataTypeToString();
                enumFieldCategory = objField.GetFieldCategory();
                switch (enumFieldCategory)
                {
                    case EnumFieldCategory.enumSystem:
                        userDetailInfo[4]="System Field";
                        break;
                    case EnumFieldCategory.enumCommon:
                        userDetailInfo[4]="Common Field";
                        break;
                    case EnumFieldCategory.enumUserDefined:
                        userDetailInfo[4]="Custom Field";
                        break;
                    default:
                        AssertHelper.Assert(false,"invalid EnumFieldCategory");
                        break;
                }
                StringBuilder strProjects = new StringBuilder("");
                string strProjectSeparator = GridInfo.GetBigSeparator();
                ProjectArray objProjectArray = objField.GetProjectsTheFiledIn();
                // Unlike the other overload, the project total is fetched inside the loop, so it
                // is read again for each field.
                Projects objProjects = new Projects(m_objDbProvider);
                if (objProjectArray.Count ==objProjects.GetAllProjects().Count)
                {
                    userDetailInfo[5] = "All projects";
                }
                else
                {
                    foreach (Project objProject in objProjectArray)
                    {
                        strProjects.AppendFormat("{0}{1}", objProject.GetName(), strProjectSeparator);
                    }
                    userDetailInfo[5] = PopulatePublic.SortData(strProjects.ToString());
                }
                // Same flag rule as the category overload: "1","1" only for user-defined fields.
                if(objField.GetFieldCategory()==EnumFieldCategory.enumSystem)
                {
                    userDetailInfo[6]="0";
                    userDetailInfo[7]="0";
                }
                else if(objField.GetFieldCategory()==EnumFieldCategory.enumCommon)
                {
                    userDetailInfo[6]="0";
                    userDetailInfo[7]="0";
                }
                else
                {
                    userDetailInfo[6]="1";
                    userDetailInfo[7]="1";
                }
                list.Add(userDetailInfo);          
            }
            // Same sort and footer steps as the category overload.
            list=PopulatePublic.SortData(list,iSortColumnIndex,enumSortType);
            objGridInfo.SetValueList(list);
            objGridInfo.GetFooter().SetTotalRecords(totalCount);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
            return objGridInfo;
        }
    }
}
