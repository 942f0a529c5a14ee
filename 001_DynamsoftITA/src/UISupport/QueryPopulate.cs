/*
 * Lists the current user's queries, either as plain lists or as grid data. GetAllQueries and
 * GetQueriesNameAndId merge the team and personal queries of one project. The four grid entry
 * points first set the shared project id, the public flag and the management flag, then call
 * GetQueries. GetQueries builds the headers and then the rows, and both steps read those fields,
 * so the fields must be set before the call. A project id of 0 selects the global lists.
 */
using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// Summary description for QueryPopulate.
    /// </summary>
    public class QueryPopulate
    {
        #region Member Variables
        /// <summary>
        /// Only its user id is read, to scope each Queries lookup to this user.
        /// </summary>
        private User m_objCurrentUser;
        private DbProvider m_objDbProvider;

        /// <summary>
        /// 0 selects the global query lists in LoadValues; any other value is used as a project id.
        /// </summary>
        private int m_iProjectId;

        /// <summary>
        /// true lists team queries, false lists the user's own queries.
        /// </summary>
        private bool m_isPublic;
        /// <summary>
        /// Set only by the team entry points; the private ones leave it unchanged, which is
        /// harmless because the header tests short-circuit when m_isPublic is false.
        /// </summary>
        private bool m_isHaveTeamQueriesManagement;
        #endregion

        public QueryPopulate(User objCurrentUser,DbProvider objDbProvider)
        {
            m_objCurrentUser=objCurrentUser;
            m_objDbProvider=objDbProvider;
        }
        /// <summary>
        /// Get all queries, no query watch query, mobile query
        /// </summary>
        /// <param name="iProjectId"></param>
        /// <returns></returns>
        public QueryArray GetAllQueries(int iProjectId)
        {
            Queries objQueries=new Queries(m_objCurrentUser.GetUserId(),m_objDbProvider);
            QueryArray queryArray=objQueries.GetTeamQueries(iProjectId);
            QueryArray queryArray2=objQueries.GetMyQueries(iProjectId);
            foreach(Query objQuery in queryArray2)
            {
                // Personal queries are appended to the team array, so the returned array holds
                // both kinds.
                queryArray.Add(objQuery);
            }
            // Sorts on the value each Query returns from GetName.
            queryArray.Sort(typeof(Query),"GetName",true);

            return queryArray;
        }
        /// <summary>
        /// Returns [id, label] pairs; the "(Public Queries)" or "(Private Queries)" suffix
        /// separates a team query and a personal query that share a name.
        /// </summary>
        public System.Collections.ArrayList GetQueriesNameAndId(int iProjectId)
        {
            System.Collections.ArrayList list=new System.Collections.ArrayList();
            Queries objQueries=new Queries(m_objCurrentUser.GetUserId(),m_objDbProvider);
            QueryArray queryArray=objQueries.GetTeamQueries(iProjectId);
            foreach(Query objQuery in queryArray)
            {
                string[] strNameAndId=new string[2];
                strNameAndId[0]=objQuery.GetQueryId().ToString();
                strNameAndId[1]=objQuery.GetName()+"(Public Queries)";
                list.Add(strNameAndId);
            }

            QueryArray queryArray2=objQueries.GetMyQueries(iProjectId);
            foreach(Query objQuery in queryArray2)
            {
                string[] strNameAndId=new string[2];
                strNameAndId[0]=objQuery.GetQueryId().ToString();
                strNameAndId[1]=objQuery.GetName()+"(Private Queries)";
                list.Add(strNameAndId);
            }
            // Sorts on cell 1, the suffixed label, ascending.
            list=PopulatePublic.SortData(list,1,EnumSortType.enumAsc);
            return list;
        }
        public GridInfo GetTeamQueries( int iProjectId )
        {
            m_iProjectId=iProjectId;
            m_isPublic=true;
            try
            {
                ProjectPermissions objProjectPermissions=new ProjectPermissions(iProjectId,m_objDbProvider);
                // The check reports missing permission by throwing ITAException, which is turned
                // into a false flag; any other exception propagates to the caller.
                objProjectPermissions.CheckProjectPermission(m_objCurrentUser.GetUserId(),EnumProjectPermissionType.enumManageTeamQueries,true);
                m_isHaveTeamQueriesManagement=true;
            }
            catch(ITAException)
            {
                m_isHaveTeamQueriesManagement=false;
            }
            return GetQueries();
        }
        public GridInfo GetMyPrivateQueries( int iProjectId )
        {
            m_iProjectId=iProjectId;
            m_isPublic=false;
            return GetQueries();
        }
        public GridInfo GetGlobalTeamQueries()
        {
            // Project id 0 makes LoadValues use the global query lists.
            m_iProjectId=0;
            m_isPublic=true;
            try
            {
                GlobalPermissions objGlobalPermissions=new GlobalPermissions(m_objDbProvider);
                // Same throw-based permission check as GetTeamQueries, against the global team
                // queries management permission.
                objGlobalPermissions.CheckGlobalPermission(m_objCurrentUser.GetUserId(),EnumGlobalPermissionType.enumTeamQueriesManagement);
                m_isHaveTeamQueriesManagement=true;
            }
            catch(ITAException)
            {
                m_isHaveTeamQueriesManagement=false;
            }
            return GetQueries();
        }
        public GridInfo GetGlobalMyPrivateQueries()
        {
            m_iProjectId=0;
            m_isPublic=false;
            return GetQueries();
        }
        /// <summary>
        /// The headers must be built before the values; both read the fields set by the caller.
        /// </summary>
        private GridInfo GetQueries()
        {
            GridInfo objGridInfo=new GridInfo();
            System.Collections.ArrayList arrayList=GetGridHeaderList();
            objGridInfo.SetHeaderList(arrayList);
            objGridInfo=LoadValues(objGridInfo);
            return objGridInfo;
        }
        private System.Collections.ArrayList GetGridHeaderList()
        {
            System.Collections.ArrayList list=new System.Collections.ArrayList();
            GridHeader objGridHeader=null;
            int count=0;
            objGridHeader=new GridHeader(count,"",EnumDisplayFormat.enumPlainText);
            objGridHeader.SetIsVisible(false);
            objGridHeader.SetWidth(0,EnumWidthType.enumAbosolute);
            list.Add(objGridHeader);

            objGridHeader=new GridHeader(1,"Name",EnumDisplayFormat.enumHyperLink);
            // This is !m_isPublic || m_isHaveTeamQueriesManagement; Name gets width 30 when the
            // Edit and Delete columns follow, and 50 when they are left out.
            if(m_isPublic==false||(m_isPublic==true&&m_isHaveTeamQueriesManagement==true))
            {
                objGridHeader.SetWidth(30);
            }
            else
            {
                objGridHeader.SetWidth(50);
            }
            objGridHeader.SetBaseUrl("QueryResult.aspx");
            // "QueryId,0" pairs the parameter name with column 0, which holds the query id.
            objGridHeader.SetUrlParameters("QueryId,"+count);
            list.Add(objGridHeader);

            objGridHeader = new ImageGridHeader("Add to My Favorites", "../MyFavorites/MyFavoriteAdd.aspx", 
                "QueryId,"+count, PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,2);
            list.Add(objGridHeader);

            objGridHeader = new ImageGridHeader("Copy Query", "MoveQuery.aspx", 
                "QueryId," + count, PopulatePublic.GetImageUrl(EnumImageName.enumUpdate), 5, 3);
            list.Add(objGridHeader);

            // The Edit and Delete columns appear only for private lists, or for team lists when
            // the user may manage team queries.
            if(m_isPublic==false||(m_isPublic==true&&m_isHaveTeamQueriesManagement==true))
            {
                objGridHeader = new ImageGridHeader("Edit", "QueryConfigure.aspx", 
                    "QueryId,"+count, PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,4);
                list.Add(objGridHeader);

                objGridHeader = new ImageGridHeader("Delete", "QueryDelete.aspx", 
                    "QueryId,"+count, PopulatePublic.GetImageUrl(EnumImageName.enumDelete),5,5);
                list.Add(objGridHeader);
            }

            return list;
        }
        /// <summary>
        /// Reads the shared fields; if it is called before any entry point, m_isPublic is false and
        /// the project id is 0, so it lists the global personal queries.
        /// </summary>
        public GridInfo LoadValues(GridInfo objGridInfo)
        {
            System.Collections.ArrayList list=new System.Collections.ArrayList();
            int totalCount=0;

            Queries objQueries=new Queries(m_objCurrentUser.GetUserId(),m_objDbProvider);
            System.Collections.IList objList=null;
            if(m_isPublic==true)
            {
                if(m_iProjectId!=0)
                {
                    objList=objQueries.GetTeamQueries(m_iProjectId);
                }
                else
                {
                    objList=objQueries.GetGlobalTeamQueries();
                }
            }
            else
            {
                if(m_iProjectId!=0)
                {
                    objList=objQueries.GetMyQueries(m_iProjectId);
                }
                else
                {
                    objList=objQueries.GetGlobalMyQueries();
                }
            }
            totalCount=objList.Count;
           
            for (int i=0;i<totalCount;i++)
            {
                Query objQuery=(Query) objList[i];
                AssertHelper.Assert(objQuery!=null,"the Query cannot be null in QueryList.");

                // Cells 2 and 4 are always "1". Cells 3 and 5 are "0" for enumMyWatch queries and
                // "1" otherwise, matching the trailing 2 to 5 on the image headers. Cells 6 and 7
                // are never set.
                string[] userDetailInfo=new string[8];
                userDetailInfo[0]=objQuery.GetQueryId().ToString();
                userDetailInfo[1]=objQuery.GetName().ToString();
                
                userDetailInfo[2]="1";

                userDetailInfo[4]="1";
                if(objQuery.GetQueryType()==EnumQueryType.enumMyWatch)
                {
                    userDetailInfo[3]="0";
                    
                    userDetailInfo[5]="0";
                }
                else
                {
                    userDetailInfo[3]="1";

                    userDetailInfo[5]="1";
                }

                list.Add(userDetailInfo);          
            }

            // Unlike FieldPopulate, no sort is applied; rows keep the order returned by Queries.
            objGridInfo.SetValueList(list);
            objGridInfo.GetFooter().SetTotalRecords(totalCount);
            objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
            return objGridInfo;
        }
    }
}
