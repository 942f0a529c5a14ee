/*
 * Lists saved queries in a grid and picks one of four sources from two query parameters: whether
 * ProjectId is present, and whether IsPublic equals "True" ignoring case. Each case sets the home
 * tree node, the title, the grid source and the NewUrlString the grid carries. Only the two public
 * cases check a permission, and they hide the add button when it is denied. Visitors who are not
 * signed in get no grid and no add button. btnAdd_Click forwards the same parameters to the add
 * page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web {
    public class QueryList : HomeBasePage {
        protected Label lblPageTitle;
        protected Label lblErrMessage;
        protected LinkButton btnAdd;
        protected TextBox txtCurrentPageIndex;
        protected TextBox txtSortExpression;
        protected TextBox txtCurrentGridRowAndColumn;
        protected TextBox checkBoxValue;
        protected TextBox Key;
        protected ITAGrid grdQuery;

        private new string ERRORPREFIX = "Error: ";

        private void Page_Load(object sender, EventArgs e) {
            // Cleared on every request so a message from an earlier postback is not shown again.
            this.lblErrMessage.Text = "";

            InitHelpLink();

            // With no signed-in user InitGrid is skipped entirely, so no database connection is
            // opened and the grid gets no source.
            if (AccountController.GetCurrentUser() != null) {
                InitGrid();
            } else {
                btnAdd.Visible = false;
            }
        }

        private void InitGrid() {
            DbProvider dbprovider = null;

            try {
                // One provider is shared by the Project, QueryPopulate and permission objects
                // below, and the finally block closes it once.
                dbprovider = new DbProvider();

                var user = AccountController.GetCurrentUser();

                var queryPopulate = new QueryPopulate(user, dbprovider);

                // An empty ProjectId is treated the same as a missing one, which selects the
                // global queries.
                if (Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "") {
                    Project project = new Project(int.Parse(UrlHelper.GetParameter("ProjectId")), dbprovider);
                    // Example: IsPublic=true and IsPublic=TRUE both match. Any other value,
                    // including a missing one, selects private queries.
                    if (String.Compare(UrlHelper.GetParameter("IsPublic"), "True", true) == 0) {
                        HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Queries_TeamQueries, project.GetId(), 0, 0));

                        lblPageTitle.Text = Server.HtmlEncode("Public Queries in Project \"" + project.GetName() + "\"");
                        grdQuery.Source = queryPopulate.GetTeamQueries(project.GetId());
                        grdQuery.NewUrlString = "ProjectId=" + UrlHelper.GetParameter("ProjectId") + "&IsPublic=True";

                        // The permission check signals denial by throwing ITAException. Catching
                        // it here only hides the add button, so the public list is still shown.
                        try {
                            ProjectPermissions projectPermissions = new ProjectPermissions(project.GetId(), dbprovider);
                            projectPermissions.CheckProjectPermission(user.GetUserId(), EnumProjectPermissionType.enumManageTeamQueries, true);
                        } catch (ITAException) {
                            btnAdd.Visible = false;
                        }

                    } else {
                        HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Queries_MyQueries, project.GetId(), 0, 0));

                        lblPageTitle.Text = Server.HtmlEncode("Private Queries in Project \"" + project.GetName() + "\"");
                        grdQuery.Source = queryPopulate.GetMyPrivateQueries(project.GetId());
                        grdQuery.NewUrlString = "ProjectId=" + UrlHelper.GetParameter("ProjectId") + "&IsPublic=False";
                    }
                } else {
                    if (String.Compare(UrlHelper.GetParameter("IsPublic"), "True", true) == 0) {
                        HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_GlobalQueries_TeamQueries, 0, 0, 0));

                        lblPageTitle.Text = Server.HtmlEncode("Public Queries in Queries");
                        grdQuery.Source = queryPopulate.GetGlobalTeamQueries();
                        grdQuery.NewUrlString = "IsPublic=True";

                        try {
                            GlobalPermissions globalPermissions = new GlobalPermissions(dbprovider);
                            globalPermissions.CheckGlobalPermission(user.GetUserId(), EnumGlobalPermissionType.enumTeamQueriesManagement);
                        } catch (ITAException) {
                            btnAdd.Visible = false;
                        }

                    } else {
                        HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_GlobalQueries_MyQueries, 0, 0, 0));

                        lblPageTitle.Text = Server.HtmlEncode("Private Queries in Queries");
                        grdQuery.Source = queryPopulate.GetGlobalMyPrivateQueries();
                        grdQuery.NewUrlString = "IsPublic=False";
                    }
                }
            } catch (ITAException ex) {
                this.lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
            } catch (Exception ex) {
                this.lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
            } finally {
                if (dbprovider != null) {
                    dbprovider.CloseConnection();
                }
            }
        }

        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent() {
            this.btnAdd.Click += new EventHandler(btnAdd_Click);
            this.Load += new EventHandler(Page_Load);
        }

        private void btnAdd_Click(object sender, EventArgs e) {
            // Repeats the ProjectId test of InitGrid so the add page opens in the same project or
            // global scope as the list.
            if (Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "") {
                UrlHelper.Redirect("Queries/QueryAdd.aspx?" + "IsPublic=" + UrlHelper.GetParameter("IsPublic") + "&ProjectId=" + UrlHelper.GetParameter("ProjectId"));
            } else {
                UrlHelper.Redirect("Queries/QueryAdd.aspx?" + "IsPublic=" + UrlHelper.GetParameter("IsPublic"));
            }
        }
    }
}
