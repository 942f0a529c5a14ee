/*
 * Builds a project's home page from the ProjectId query parameter. Page_Load parses the id, sets
 * up the home tree for that project and adds three navigation links that each carry the id.
 * InitPageTitle then loads the project name through its own DbProvider and closes the connection
 * in a finally block. A failure in either method shows up as HTML-encoded text in lblErrMessage
 * and does not propagate.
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

namespace Dynamsoft.ITA.Web {
    public class ProjectManage_Home : HomeBasePage {
        protected Label lblPageTitle;
        protected Label lblErrMessage;
        protected string path = "";
        protected string strNavText;
        private new string ERRORPREFIX = "Error: ";

        private void Page_Load(object sender, EventArgs e) {
            try {
                InitHelpLink();

                path = UrlHelper.GetApplicationPath() + "/";

                // int.Parse throws when ProjectId is missing or not numeric. The catch below then
                // shows the message, and the navigation string and title stay unset.
                int iProjectId = int.Parse(UrlHelper.GetParameter("ProjectId"));
                HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project, iProjectId, 0, 0));

                strNavText = UICommon.DrawNav("Issue/CreateIssueBar.aspx?ProjectId=" + iProjectId, "Create Issue", path);

                strNavText += UICommon.DrawNav("Queries/ProjectQueriesManage.aspx?ProjectId=" + iProjectId, "Queries", path);

                strNavText += UICommon.DrawNav("Reports/ReportsManage.aspx?ProjectId=" + iProjectId, "Reports", path);

                InitPageTitle(iProjectId);
            } catch (Exception ex) {
                lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
            }
        }

        private void InitPageTitle(int iProjectId) {
            DbProvider dbprovider = null;

            try {
                dbprovider = new DbProvider();

                Project project = new Project(iProjectId, dbprovider);
                // The project name is HTML-encoded because it is placed inside the label text,
                // which renders as markup.
                lblPageTitle.Text = "Issue Tracking in Project \"" + Server.HtmlEncode(project.GetName()) + "\"";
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
            this.Load += new EventHandler(Page_Load);
        }
    }
}
