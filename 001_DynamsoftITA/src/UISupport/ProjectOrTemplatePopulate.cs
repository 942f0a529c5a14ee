/*
 * Fills the project list grid or the project template list grid for one user. Each public entry
 * point first sets the shared m_IsTemplate flag and then calls one common builder. That builder
 * checks the matching global permission, builds the column headers and then loads, sorts and
 * counts the rows. Row visibility and the Manage and Delete cells depend on both the global check
 * and the per-project manage permission.
 */
using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// 表示项目列表或模板列表的数据填充类。
    /// </summary>
    public class ProjectOrTemplatePopulate
    {
        /// <summary>
        /// Rebuilt in the constructor from the caller's user id with this class's provider.
        /// </summary>
        Dynamsoft.ITA.Business.User m_objCurrentUser = null;
        Dynamsoft.ITA.Framework.DbProvider m_objDbProvider = null;
        //用来判断是Projects还是ProjectTemplates
        bool m_IsTemplate = false;
		
        #region 构造函数
        /// <summary>
		/// ProjectOrTemplatePopulate类的构造函数。
		/// </summary>
		/// <param name="objCurrentUser">当前登录的用户。不能为空。</param>
		/// <param name="objDbProvider">当前使用的DbProvider实例。不能为空。</param>
        public ProjectOrTemplatePopulate(Dynamsoft.ITA.Business.User objCurrentUser, Dynamsoft.ITA.Framework.DbProvider objDbProvider)
        {
            // A null objCurrentUser throws NullReferenceException here, because its id is read
            // before anything else.
            m_objCurrentUser = new Dynamsoft.ITA.Business.User(objCurrentUser.GetUserId(), objDbProvider);
            m_objDbProvider = objDbProvider;
        }

        #endregion

        #region 公共接口

        /// <summary>
        /// 获取项目List数据。
        /// </summary>
        /// <param name="strSortInfo">排序信息。</param>
        /// <returns></returns>
        public GridInfo GetProjects(string strSortInfo)
        {
            //设置m_IsTemplate为false，获取Project数据。
            m_IsTemplate = false;
            // The flag has to be set before the call because the builder and LoadValues branch on
            // it.
            return GetProjectOrTemplates(strSortInfo);            
        }

        /// <summary>
        /// 获取项目模板List数据。
        /// </summary>
        /// <param name="strSortInfo">排序信息。</param>
        /// <returns></returns>
        public GridInfo GetProjectTemplates(string strSortInfo)
        {
            //设置m_IsTemplate为true，获取ProjectTemplate数据。
            m_IsTemplate = true;
            return GetProjectOrTemplates(strSortInfo);
        }
        #endregion

        #region 私有成员函数
        /// <summary>
        /// 公共获取TemplateList的数据函数。
        /// </summary>
        /// <param name="strSortInfo">排序信息。</param>
        /// <returns></returns>
        private GridInfo GetProjectOrTemplates(string strSortInfo)
        {
            //CheckIfHasCreNewProject.
            bool tag = false;

            // tag becomes true only if the global permission check returns without throwing; any
            // exception is swallowed and leaves tag false.
            try
            {
                if (m_IsTemplate)
                {
                    m_objCurrentUser.CheckGlobalPermission(
                        EnumGlobalPermissionType.enumProjectTemplatesManagement);
                    tag = true;
                }
                else
                {
                    m_objCurrentUser.CheckGlobalPermission(
                        EnumGlobalPermissionType.enumProjectsManagement);
                    tag = true;
                }
            }
            catch
            { }


            GridInfo objGridInfo = new GridInfo();
            // Defaults to ascending by ProjectId; DoSortForGrid may override both values through
            // the ref parameters.
            int sortColumnIndex = (int)ProjectOrTemplateColumns.ProjectId;
            EnumSortType enumSortType = EnumSortType.enumAsc;
			//解析strSortInfo
            PopulatePublic.DoSortForGrid(strSortInfo, ref sortColumnIndex, ref enumSortType);
            //设置排序列
            objGridInfo.SetSortColumnIndex(sortColumnIndex.ToString());
            //设置GridHeaderList
            System.Collections.ArrayList arlGridHeaders = GetGridHeaderList(enumSortType, tag);
            // Headers are built before values because the header order decides the visible
            // columns; the values array is indexed by ProjectOrTemplateColumns, not by header position.
            objGridInfo.SetHeaderList(arlGridHeaders);
            //设置数据
            objGridInfo = LoadValues(objGridInfo, sortColumnIndex, enumSortType,tag);
            // The same object is returned, with headers, values and footer filled in.
            return objGridInfo;
        }

        /// <summary>
        /// Two hidden columns carry the id and the template flag for the image links; Name,
        /// Description and, for projects only, Is Active are visible and sortable; Manage always
        /// appears, while Delete appears only for templates or when the global check passed.
        /// </summary>
        private System.Collections.ArrayList GetGridHeaderList(
            EnumSortType enumSortType, bool hasDeleteIcon)
        {
            System.Collections.ArrayList arl = new System.Collections.ArrayList();

            //Hidden project or project template id.
            GridHeader objGridHeader = null;
            int columnIndex = (int)ProjectOrTemplateColumns.ProjectOrTemplateId;
            objGridHeader = new GridHeader(columnIndex,
                "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            // Zero absolute width together with SetIsVisible(false) keeps the id column in the
            // data but off the screen.
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            arl.Add(objGridHeader);

            //Hidden IsTemplate.
            columnIndex = (int)ProjectOrTemplateColumns.IsTemplate;
            objGridHeader = new GridHeader(columnIndex,
                "", EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
            arl.Add(objGridHeader);

            //Project Identifier.
            columnIndex = (int)ProjectOrTemplateColumns.ProjectId;
            objGridHeader = new GridHeader(columnIndex,
                "Name",
                EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(30);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("2");
            arl.Add(objGridHeader);

            //Project Description.
            columnIndex = (int)ProjectOrTemplateColumns.ProjectDescription;
            objGridHeader = new GridHeader(columnIndex,
                "Description",
                EnumDisplayFormat.enumPlainText);
            objGridHeader.SetWidth(30);
            objGridHeader.SetSortType(enumSortType);
            objGridHeader.SetColumnName("3");
            arl.Add(objGridHeader);

            // Templates get no Is Active column, although LoadValues still fills that slot for
            // them.
            if (!m_IsTemplate)
            {
                //IsActive 
                columnIndex = (int)ProjectOrTemplateColumns.IsActive;
                objGridHeader = new GridHeader(columnIndex,
                    "Is Active",
                    EnumDisplayFormat.enumPlainText);
                objGridHeader.SetWidth(10);
                objGridHeader.SetSortType(enumSortType);
                objGridHeader.SetColumnName("4");
                arl.Add(objGridHeader);
            }

            //Manage.
            columnIndex = (int)ProjectOrTemplateColumns.Manage;
            // The parameter string is made of name/column-index pairs joined by "|", so the link
            // can take IsTemplate and ProjectOrTemplateId from the row's hidden columns.
            objGridHeader = new ImageGridHeader(
                "Manage", "ProjectManage.aspx", "IsTemplate, "
                + (int)ProjectOrTemplateColumns.IsTemplate + "|ProjectOrTemplateId,"
                + (int)ProjectOrTemplateColumns.ProjectOrTemplateId,
                PopulatePublic.GetImageUrl(EnumImageName.enumConfigure), 5, columnIndex);
            arl.Add(objGridHeader);

			// Project templates always get the Delete column; projects get it only when the global
			// projects-management check passed.
			if (hasDeleteIcon || m_IsTemplate)
			{
				//Delete.
				columnIndex = (int)ProjectOrTemplateColumns.Delete;
				objGridHeader = new ImageGridHeader("Delete",
					"ProjectDelete.aspx", "IsTemplate, "
					+ (int)ProjectOrTemplateColumns.IsTemplate + "|ProjectOrTemplateId,"
					+ (int)ProjectOrTemplateColumns.ProjectOrTemplateId,
						PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, columnIndex);
				arl.Add(objGridHeader);
			}
			return arl;
        }        

        /// <summary>
        /// 加载grid数据。
        /// </summary>
        /// <param name="objGridInfo">填充到的objGridInfo。</param>
        /// <param name="iSortColumIndex">排序的列。</param>
        /// <param name="enumSortType">升序或者降序方式。</param>
        /// <returns></returns>
        public GridInfo LoadValues(GridInfo objGridInfo,
            int iSortColumIndex, EnumSortType enumSortType, Boolean tag)
        {
            //结果解析或构造Business.ITA.ProjectList。
            System.Collections.ArrayList arlValues = new System.Collections.ArrayList();

            int iProjectsCount = 0;
            System.Collections.IList objDataList = null;
            //此处复用VillageList的类，简单的用两个标志位解决项目列表和项目模板列表的数据加载问题。
            if (m_IsTemplate)
            {
                // Templates are listed without any per-item permission filter.
                ProjectTemplates objListTemplates = new ProjectTemplates(
                    m_objDbProvider);
                objDataList = objListTemplates.GetAllProjectTemplates();
            }
            else
            {
                Projects objProList = new Projects(m_objDbProvider);
				if(tag)//如果用户是全局管理员,则直接填充用户Grid.
				{
					objDataList = objProList.GetAllProjects();
				}
                else//否则,检查projectpermission决定其显示用户.
                {
                    // A project whose manage-permission check throws is left out, so a user
                    // without the global permission sees only projects they can manage.
                    objDataList = new System.Collections.ArrayList();
                    foreach (Project objProject in objProList.GetAllProjects())
                    {
                        try
                        {
                            objProject.GetProjectPermissions().CheckProjectPermission(
                                m_objCurrentUser.GetUserId(), 
                                EnumProjectPermissionType.enumManageProject, false);
                            objDataList.Add(objProject);
                        }
                        catch
                        { }
                    }
                }                                
            }
            // The total is taken after filtering, so the footer counts only the rows the user can
            // see.
            iProjectsCount = objDataList.Count;

            for(int index=0; index<iProjectsCount;index++) 
            {
                // Every list element is cast to ProjectOrTemplate; an element of another type
                // throws InvalidCastException.
                ProjectOrTemplate objTemp = (ProjectOrTemplate)objDataList[index];
                AssertHelper.Assert(objTemp != null, "the ProjectOrTemplate cannot be null in ProjectOrTemplateList.");
                // Eight slots are indexed by ProjectOrTemplateColumns values, so every column used below
                // must stay below 8.
                string[] strArrSubItem = new string[8];
                strArrSubItem[(int)ProjectOrTemplateColumns.ProjectOrTemplateId] = objTemp.GetId().ToString();
                // Formatted by bool.ToString, so the cell holds True or False.
                strArrSubItem[(int)ProjectOrTemplateColumns.IsTemplate] = m_IsTemplate.ToString();
                strArrSubItem[(int)ProjectOrTemplateColumns.ProjectId] = objTemp.GetName();
                strArrSubItem[(int)ProjectOrTemplateColumns.ProjectDescription] = objTemp.GetDescription();
                // Filled for templates as well, even though their grid has no Is Active header.
                if(objTemp.GetIsActive())
                {
                    strArrSubItem[(int)ProjectOrTemplateColumns.IsActive] = "True";
                }
                else
                {
                    strArrSubItem[(int)ProjectOrTemplateColumns.IsActive] = "False";
                }
                // Built for every row but only read in the project branch below.
                ProjectPermissions pp = new ProjectPermissions(objTemp.GetId(), m_objDbProvider);
                if (!m_IsTemplate) // not a template
                {
                    Boolean projManagPerm = false;
                    try
                    {
                        pp.CheckProjectPermission(m_objCurrentUser.GetUserId(),
                            EnumProjectPermissionType.enumManageProject, false);
                        projManagPerm = true;
                    }
                    catch {}
                    // For projects the Manage cell holds 1 only when the per-project check passed;
                    // for templates it is always 1.
                    strArrSubItem[(int)ProjectOrTemplateColumns.Manage] = projManagPerm ? "1" : "0";
                }
                else
                    strArrSubItem[(int)ProjectOrTemplateColumns.Manage] = "1";

                // Delete is always marked 1; whether the column is shown at all is decided by the
                // header list.
                strArrSubItem[(int)ProjectOrTemplateColumns.Delete] = "1";
                arlValues.Add(strArrSubItem);
            }
            // Rows are sorted after all of them are built, by the same column index and direction
            // that the header was given.
            arlValues = PopulatePublic.SortData(arlValues,iSortColumIndex, enumSortType);
            objGridInfo.SetValueList(arlValues);
            objGridInfo.GetFooter().SetTotalRecords(iProjectsCount);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

            
            return objGridInfo;
        }

        #endregion

    }

}
