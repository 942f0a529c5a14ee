/*
 * Describes one node of the home tree by its type and the ids it needs, and turns them into the
 * same string id that HomeTree.LoadTreeData gives that node. GetNodeId switches on the node type
 * and joins fixed letter codes with the stored ids, so a caller can name a node without rebuilding
 * the id format itself. The constructors cover the id combinations the node types use and set the
 * ids they do not take to 0.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// HomeTreeParameter 的摘要说明。
    /// </summary>
    public class HomeTreeParameter
    {
        /// <summary>
        /// Kept apart from the id that GetNodeId computes; no constructor sets it, so it starts
        /// null.
        /// </summary>
        private string m_strSelectNodeId;

        /// <summary>
        /// Chooses which branch of GetNodeId runs, and therefore which of the ids below are read.
        /// </summary>
        private EnumHomeTreeNodeType m_enumHomeTreeNodeType;
        /// <summary>
        /// Read only for the favorite leaf id, "F" followed by this value.
        /// </summary>
        private int m_iMyFavoriteId;

        /// <summary>
        /// Read for query leaves, both global ("GTQ", "GMQ") and per-project ("QTQ", "QMQ").
        /// </summary>
        private int m_iQueryId;

        /// <summary>
        /// Read by every project-level case as the number that follows "P".
        /// </summary>
        private int m_iProjectId;

        /// <summary>
        /// Read only for the create-issue leaf, "P" + project + "IX" + this value.
        /// </summary>
        private int m_iIssueTypeId;

        /// <summary>
        /// HomeTree节点类型
        /// </summary>	
        public EnumHomeTreeNodeType HomeTreeNodeType
        {
            get { return m_enumHomeTreeNodeType; }
            set { m_enumHomeTreeNodeType = value; }
        }
        /// <summary>
        ///MyFavoriteId
        /// </summary>	
        public int MyFavoriteId
        {
            get { return m_iMyFavoriteId; }
            set { m_iMyFavoriteId = value; }
        }
        /// <summary>
        ///QueryId
        /// </summary>	
        public int QueryId
        {
            get { return m_iQueryId; }
            set { m_iQueryId = value; }
        }

        /// <summary>
        ///ProjectId
        /// </summary>	
        public int ProjectId
        {
            get { return m_iProjectId; }
            set { m_iProjectId = value; }
        }
        /// <summary>
        ///IssueTypeId
        /// </summary>	
        public int IssueTypeId
        {
            get { return m_iIssueTypeId; }
            set { m_iIssueTypeId = value; }
        }
        /// <summary>
        /// 选中的Tree节点Id
        /// </summary>	
        public string SelectNodeId
        {
            get { return m_strSelectNodeId; }
            set { m_strSelectNodeId = value; }
        }

        /// <summary>
        /// HomeTreeParameter的构造函数
        /// </summary>
        /// <param name="enumHomeTreeNodeType"></param>
        /// <param name="iProjectId"></param>
        /// <param name="iMyFavoriteId"></param>
        /// <param name="iQueryId"></param>
        /// <param name="iIssueTypeId"></param>
        public HomeTreeParameter(EnumHomeTreeNodeType enumHomeTreeNodeType, int iProjectId, int iMyFavoriteId, int iQueryId, int iIssueTypeId)
        {
            // Primary constructor; the shorter overloads forward here and pass 0 for the ids they
            // do not take.
            m_enumHomeTreeNodeType = enumHomeTreeNodeType;
            m_iMyFavoriteId = iMyFavoriteId;
            m_iQueryId = iQueryId;
            m_iProjectId = iProjectId;
            m_iIssueTypeId = iIssueTypeId;
        }

        /// <summary>
        /// HomeTreeParameter的构造函数
        /// </summary>
        /// <param name="enumHomeTreeNodeType"></param>
        public HomeTreeParameter(EnumHomeTreeNodeType enumHomeTreeNodeType)
            : this(enumHomeTreeNodeType, 0, 0, 0, 0)
        {
        }

        /// <summary>
        /// HomeTreeParameter的构造函数
        /// </summary>
        /// <param name="enumHomeTreeNodeType"></param>
        /// <param name="iProjectId"></param>
        /// <param name="iQueryId"></param>
        public HomeTreeParameter(EnumHomeTreeNodeType enumHomeTreeNodeType, int iProjectId, int iQueryId)
            : this(enumHomeTreeNodeType, iProjectId, 0, iQueryId, 0)
        {
        }

        /// <summary>
        /// HomeTreeParameter的构造函数
        /// </summary>
        /// <param name="enumHomeTreeNodeType"></param>
        /// <param name="iProjectId"></param>
        /// <param name="iQueryId"></param>
        /// <param name="iIssueTypeId"></param>
        public HomeTreeParameter(EnumHomeTreeNodeType enumHomeTreeNodeType, int iProjectId, int iQueryId, int iIssueTypeId)
            : this(enumHomeTreeNodeType, iProjectId, 0, iQueryId, iIssueTypeId)
        {
        }

        /// <summary>
        /// 根据参数获取NodeId
        /// </summary>
        /// <returns></returns>
        public string GetNodeId()
        {
            // Stays empty when the type matches no case, because the default branch leaves it
            // unchanged.
            string strNodeId = "";
            EnumHomeTreeNodeType enumHomeTreeNodeType = this.m_enumHomeTreeNodeType;
            switch (enumHomeTreeNodeType)
            {
                #region Home
                // These ids must match those built in HomeTree.LoadTreeData; for example
                // Home_GlobalQueries_TeamQueries_TeamQuery with query 5 yields "GTQ5".
                case EnumHomeTreeNodeType.Home:
                    strNodeId = "Home";
                    break;
                case EnumHomeTreeNodeType.Home_MyFavorites:
                    strNodeId = "F";
                    break;
                case EnumHomeTreeNodeType.Home_MyFavorites_Favorite:
                    // With the one-argument constructor the favorite id is 0, which gives "F0".
                    strNodeId = "F" + m_iMyFavoriteId;
                    break;
                case EnumHomeTreeNodeType.Home_GlobalQueries:
                    strNodeId = "G";
                    break;
                case EnumHomeTreeNodeType.Home_GlobalQueries_TeamQueries:
                    strNodeId = "GT";
                    break;
                case EnumHomeTreeNodeType.Home_GlobalQueries_TeamQueries_TeamQuery:
                    strNodeId = "GTQ" + m_iQueryId;
                    break;
                case EnumHomeTreeNodeType.Home_GlobalQueries_MyQueries:
                    strNodeId = "GM";
                    break;
                case EnumHomeTreeNodeType.Home_GlobalQueries_MyQueries_MyQuery:
                    strNodeId = "GMQ" + m_iQueryId;
                    break;
                #endregion

                #region Project
                // Project ids are appended as plain decimal text, so project 12 gives "P12" and
                // its report branch gives "P12R".
                case EnumHomeTreeNodeType.Home_Project:
                    strNodeId = "P" + m_iProjectId;
                    break;
                case EnumHomeTreeNodeType.Home_Project_CreateIssues:
                    strNodeId = "P" + m_iProjectId + "I";
                    break;
                case EnumHomeTreeNodeType.Home_Project_CreateIssues_CreateIssue:
                    // Project 7 with issue type 3 gives "P7IX3", the id of that project's
                    // create-issue node.
                    strNodeId = "P" + m_iProjectId + "IX" + m_iIssueTypeId;
                    break;
                case EnumHomeTreeNodeType.Home_Project_Queries:
                    strNodeId = "P" + m_iProjectId + "Q";
                    break;
                case EnumHomeTreeNodeType.Home_Project_Queries_TeamQueries:
                    strNodeId = "P" + m_iProjectId + "QT";
                    break;
                case EnumHomeTreeNodeType.Home_Project_Queries_TeamQueries_TeamQuery:
                    strNodeId = "P" + m_iProjectId + "QTQ" + m_iQueryId;
                    break;
                case EnumHomeTreeNodeType.Home_Project_Queries_MyQueries:
                    strNodeId = "P" + m_iProjectId + "QM";
                    break;
                case EnumHomeTreeNodeType.Home_Project_Queries_MyQueries_MyQuery:
                    strNodeId = "P" + m_iProjectId + "QMQ" + m_iQueryId;
                    break;
                case EnumHomeTreeNodeType.Home_Project_Report:
                    strNodeId = "P" + m_iProjectId + "R";
                    break;
                case EnumHomeTreeNodeType.Home_Project_Report_Distribution:
                    strNodeId = "P" + m_iProjectId + "RD";
                    break;
                case EnumHomeTreeNodeType.Home_Project_Report_Trend:
                    strNodeId = "P" + m_iProjectId + "RT";
                    break;
                case EnumHomeTreeNodeType.Home_Project_Report_Aging:
                    strNodeId = "P" + m_iProjectId + "RA";
                    break;
                case EnumHomeTreeNodeType.Home_Project_Report_Time:
                    // The average-time id "RAT" shares the "RA" prefix of the aging node, as in
                    // "P7RA" and "P7RAT".
                    strNodeId = "P" + m_iProjectId + "RAT";
                    break;
                #endregion
                default:
                    break;
            }
            // Returns an empty string for any type not handled above, so comparing it with a node
            // id finds no match.
            return strNodeId;
        }


    }
}
