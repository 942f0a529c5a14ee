/*
 * Builds the navigation tree shown on the home page for the signed-in user and writes it as HTML
 * into litTree. Page_Load reads the current user id, stores it in the hidden txtCurrentUserId
 * field and asks LoadTreeData for a Tree. GetTree produces the same markup, but against a base URL
 * the caller supplies. LoadTreeData opens one DbProvider, uses it for every lookup (favorites,
 * global queries, projects, issue types, project queries) and closes it in its finally block. Each
 * node gets a string id built from letter prefixes and database ids, and
 * HomeTreeParameter.GetNodeId rebuilds the same ids, so the two must change together.
 */
using System;
using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
    public class HomeTree : System.Web.UI.Page
    {
        /// <summary>
        /// Server-side element whose InnerHtml receives either the rendered tree markup or, when
        /// LoadTreeData fails, the exception message.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl litTree;

        /// <summary>
        /// Hidden input that carries the current user id to the page; it is filled only when a user
        /// is signed in.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden txtCurrentUserId;

        private void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // With no signed-in user nothing is written, so litTree keeps the markup the page
                // itself declares.
                if (AccountController.GetCurrentUser() != null)
                {
                    int iCurrentUserId = AccountController.GetCurrentUserId();

                    this.txtCurrentUserId.Value = iCurrentUserId.ToString();

                    // The tree's links are rendered against the application root plus a trailing
                    // slash, so relative URLs such as "HomeManage.aspx" resolve from there. If
                    // LoadTreeData fails, it writes the error message to litTree and returns null.
                    // The RenderTree call on null then throws, the catches below discard that
                    // exception, and the message stays on the page.
                    this.litTree.InnerHtml = "<div id=\"tree\" class=\"treeC\">" + this.LoadTreeData(iCurrentUserId).RenderTree(UrlHelper.GetApplicationPath() + "/") + "</div>";
                }
            }
            catch (ITAException)
            {
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Returns the same wrapped tree markup as Page_Load, but rendered against strRequestUrl
        /// instead of the application path. Nothing here catches exceptions, and an id of 0 makes
        /// LoadTreeData return null, so the caller must pass a nonzero user id.
        /// </summary>
        public string GetTree(string strRequestUrl, int iCurrentUserId)
        {

            return "<div id=\"tree\" class=\"treeC\">" + LoadTreeData(iCurrentUserId).RenderTree(strRequestUrl) + "</div>";
        }

        /// <summary>
        /// Collects every node into a flat list in which each entry names its own id and its
        /// parent's id, then builds the Tree from that list; each node is added after its parent.
        /// Returns null for user id 0, or when an exception escapes the per-item handlers, in which
        /// case litTree already shows the message.
        /// </summary>
        private Tree LoadTreeData(int iCurrentUserId)
        {
            if (iCurrentUserId == 0) return null;
            Tree tr = null;

            DbProvider provider = null;
            try
            {
                // One provider serves every lookup below, and the finally block closes its
                // connection whether or not building succeeds.
                provider = new DbProvider();
                int iUserId = iCurrentUserId;

                #region HOME树基本结构数据
                ArrayList arlNodeData = new ArrayList();
                // Root node with id "Home" and parent "-1"; the Favorites and Queries sections and
                // every project hang directly under it.
                TreeNode rootNode = new TreeNode("Home", "-1", "Issue Tracking", enumTreeEventType.JsEventAndUrl, "HomeManage.aspx", "HomeContentFrame", true);
                rootNode.IsOpen = true;
                arlNodeData.Add(rootNode);

                #region My Favorite
                //我的收藏夹
                arlNodeData.Add(new TreeNode("F", "Home", "My Favorites", enumTreeEventType.JsEventAndUrl, "MyFavorites/MyFavoriteList.aspx", "HomeContentFrame", true));


                User user = new User(iUserId, provider);
                MyFavoritesArray arrayMyFav = user.GetMyFavorites();
                Query query;

                // Each favorite refers to a stored query by its source id. The query is loaded so
                // the link can carry its public flag, and when the query's project id is 0 the
                // ProjectId parameter is left out of the link.
                foreach (MyFavorite myFavorite in arrayMyFav)
                {
                    string strUrl = "";
                    try
                    {
                        query = new Query(myFavorite.GetSourceId(), provider);
                        if (query.GetProjectId() == 0)
                        {
                            strUrl = "Queries/QueryResult.aspx?QueryId=" + query.GetQueryId() + "&IsPublic=" + query.GetIsPublic();
                        }
                        else
                        {
                            strUrl = "Queries/QueryResult.aspx?QueryId=" + query.GetQueryId() + "&IsPublic=" + query.GetIsPublic() + "&ProjectId=" + query.GetProjectId();
                        }
                        arlNodeData.Add(new TreeNode("F" + myFavorite.GetId(), "F", myFavorite.GetName(), strUrl, "HomeContentFrame", false));
                    }
                    catch
                    {
                        // If loading the query fails for any reason, the favorite still gets a
                        // node, linking by source id alone without the public and project
                        // parameters.
                        strUrl = "Queries/QueryResult.aspx?QueryId=" + myFavorite.GetSourceId();
                        arlNodeData.Add(new TreeNode("F" + myFavorite.GetId(), "F", myFavorite.GetName(), strUrl, "HomeContentFrame", false));
                    }
                }
                #endregion
                #region Global Queries
                //全局查询列表

                arlNodeData.Add(new TreeNode("G", "Home", "Queries", enumTreeEventType.JsEventAndUrl, "Queries/GlobalQueriesManage.aspx", "HomeContentFrame", true));

                //查询
                Queries queries = new Queries(iUserId, provider);
                // The same Queries instance, built for this user, supplies both the global lists
                // here and the per-project lists in the loop below.
                QueryArray arrayQuery;
                #region 团队查询
                // Public global queries hang under "GT" with ids "GTQ" plus the query id, for
                // example "GTQ5" for query 5; private ones below use "GM" and "GMQ" in the same
                // way.
                arlNodeData.Add(new TreeNode("GT", "G", "Public Queries", enumTreeEventType.JsEventAndUrl, "Queries/QueryList.aspx?IsPublic=True", "HomeContentFrame", true));
                arrayQuery = queries.GetGlobalTeamQueries();
                foreach (Query q in arrayQuery)
                {
                    string strUrl = "Queries/QueryResult.aspx?QueryId=" + q.GetQueryId() + "&IsPublic=True";
                    arlNodeData.Add(new TreeNode("GTQ" + q.GetQueryId(), "GT", q.GetName(), strUrl, "HomeContentFrame", false));
                }
                #endregion

                #region 个人查询
                arlNodeData.Add(new TreeNode("GM", "G", "Private Queries", enumTreeEventType.JsEventAndUrl, "Queries/QueryList.aspx?IsPublic=False", "HomeContentFrame", true));
                arrayQuery = queries.GetGlobalMyQueries();
                foreach (Query q in arrayQuery)
                {
                    string strUrl = "Queries/QueryResult.aspx?QueryId=" + q.GetQueryId() + "&IsPublic=False";
                    arlNodeData.Add(new TreeNode("GMQ" + q.GetQueryId(), "GM", q.GetName(), strUrl, "HomeContentFrame", false));
                }
                #endregion

                #endregion

                #region 项目

                // Projects come from GetMyAllProjects for this user, and each one gets a subtree
                // whose ids all start with "P" followed by the project id.
                Projects projects = new Projects(provider);
                //该用户所有可见项目
                ProjectArray arrayProjects = projects.GetMyAllProjects(iUserId);


                //该项目下的所有问题类型
                IssueTypes issueTypes;
                IssueTypeArray arrayIssueType;

                int iProjectId;
                string strProjectName;
                int iIssueType;
                string strIssueType;



                foreach (Project p in arrayProjects)
                {
                    // A failure inside one project skips the rest of that project's nodes. Nodes
                    // already added for it stay in the list, and the loop moves on to the next
                    // project.
                    try
                    {
                        iProjectId = p.GetId();
                        strProjectName = p.GetName();
                        #region 项目根节点
                        arlNodeData.Add(new TreeNode("P" + iProjectId, "Home", strProjectName, enumTreeEventType.JsEventAndUrl, "Queries/ProjectManage_Home.aspx?ProjectId=" + iProjectId, "HomeContentFrame", true));
                        #endregion

                        #region Create Issues
                        arlNodeData.Add(new TreeNode("P" + iProjectId + "I", "P" + iProjectId, "Create Issue", enumTreeEventType.JsEventAndUrl, "Issue/CreateIssueBar.aspx?ProjectId=" + iProjectId, "HomeContentFrame", true));
                        //Create Issues 下的节点

                        issueTypes = new IssueTypes(iProjectId, provider);
                        arrayIssueType = issueTypes.GetAllIssueTypes();
                        foreach (IssueType it in arrayIssueType)
                        {
                            iIssueType = it.GetIssueTypeId();
                            strIssueType = it.GetName();

                            // Creation nodes use "P" + project + "IX" + issue type, so project 7
                            // with issue type 3 gives "P7IX3" under parent "P7I"; the link also
                            // passes isRefreshMenu=True.
                            arlNodeData.Add(new TreeNode("P" + iProjectId + "IX" + iIssueType, "P" + iProjectId + "I", "Create " + strIssueType, enumTreeEventType.JsEventAndUrl, "Issue/IssueCreate.aspx?ProjectId=" + iProjectId + "&IssueTypeId=" + iIssueType + "&isRefreshMenu=True", "HomeContentFrame", false));
                        }
                        #endregion

                        #region 项目查询
                        //该项目 查询 节点
                        arlNodeData.Add(new TreeNode("P" + iProjectId + "Q", "P" + iProjectId, "Queries", enumTreeEventType.JsEventAndUrl, "Queries/ProjectQueriesManage.aspx?ProjectId=" + iProjectId, "HomeContentFrame", true));
                        #region 团队查询
                        // Project query nodes follow the global pattern with a project prefix:
                        // "P7QT" holds public queries such as "P7QTQ5", and "P7QM" holds private
                        // ones. The query links take ProjectId from the query itself rather than
                        // from the loop variable.
                        arlNodeData.Add(new TreeNode("P" + iProjectId + "QT", "P" + iProjectId + "Q", "Public Queries", enumTreeEventType.JsEventAndUrl, "Queries/QueryList.aspx?IsPublic=True&ProjectId=" + iProjectId, "HomeContentFrame", true));
                        //该项目的团队查询
                        arrayQuery = queries.GetTeamQueries(iProjectId);
                        foreach (Query q in arrayQuery)
                        {
                            string strUrl = "Queries/QueryResult.aspx?QueryId=" + q.GetQueryId() + "&IsPublic=True&ProjectId=" + q.GetProjectId();
                            arlNodeData.Add(new TreeNode("P" + iProjectId + "QTQ" + q.GetQueryId(), "P" + iProjectId + "QT", q.GetName(), strUrl, "HomeContentFrame", false));
                        }
                        #endregion

                        #region 个人查询
                        arlNodeData.Add(new TreeNode("P" + iProjectId + "QM", "P" + iProjectId + "Q", "Private Queries", enumTreeEventType.JsEventAndUrl, "Queries/QueryList.aspx?IsPublic=False&ProjectId=" + iProjectId, "HomeContentFrame", true));
                        //该项目的个人查询
                        arrayQuery = queries.GetMyQueries(iProjectId);
                        foreach (Query q in arrayQuery)
                        {
                            string strUrl = "Queries/QueryResult.aspx?QueryId=" + q.GetQueryId() + "&IsPublic=False&ProjectId=" + q.GetProjectId();
                            arlNodeData.Add(new TreeNode("P" + iProjectId + "QMQ" + q.GetQueryId(), "P" + iProjectId + "QM", q.GetName(), strUrl, "HomeContentFrame", false));
                        }
                        #endregion
                        #endregion

                        #region 项目报表
                        // Report leaves have fixed suffixes under "P" + project + "R": RD, RT, RA
                        // and RAT. Because "RAT" begins with "RA", an id match on prefix alone
                        // would not tell Aging from Average Time.
                        arlNodeData.Add(new TreeNode("P" + iProjectId + "R", "P" + iProjectId, "Reports", enumTreeEventType.JsEventAndUrl, "Reports/ReportsManage.aspx?ProjectId=" + iProjectId, "HomeContentFrame", true));
                        arlNodeData.Add(new TreeNode("P" + iProjectId + "RD", "P" + iProjectId + "R", "Distribution", "Reports/Distribution.aspx?ProjectId=" + iProjectId, "HomeContentFrame", false));
                        arlNodeData.Add(new TreeNode("P" + iProjectId + "RT", "P" + iProjectId + "R", "Trend", "Reports/Trend.aspx?ProjectId=" + iProjectId, "HomeContentFrame", false));
                        arlNodeData.Add(new TreeNode("P" + iProjectId + "RA", "P" + iProjectId + "R", "Aging", "Reports/Aging.aspx?ProjectId=" + iProjectId, "HomeContentFrame", false));
                        arlNodeData.Add(new TreeNode("P" + iProjectId + "RAT", "P" + iProjectId + "R", "Average Time", "Reports/Time.aspx?ProjectId=" + iProjectId, "HomeContentFrame", false));
                        #endregion
                    }
                    catch { }
                }
                #endregion

                // The Tree is built only after every section has been added, so an exception
                // before this point leaves tr null.
                tr = new Tree(arlNodeData);


                #endregion
            }
            catch (ITAException ex)
            {
                // Both catch blocks replace the tree markup with the exception's message text.
                this.litTree.InnerHtml = ex.Message;
            }
            catch (Exception ex)
            {
                this.litTree.InnerHtml = ex.Message;
            }
            finally
            {
                if (provider != null) { provider.CloseConnection(); }
            }

            return tr;
        }


        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent attaches Page_Load to the Load event here, during Init, so the
        /// handler is in place before Load is raised.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Designer support - do not modify
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void txtIsOpen_ServerChange(object sender, EventArgs e)
        {
        }
    }
}
