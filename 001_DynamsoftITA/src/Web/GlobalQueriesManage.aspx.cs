/*
 * Builds the global Queries home page. After setting up the help link and the home tree, it sets
 * the title and builds a navigation string with two query list links, one for public and one for
 * private queries.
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
    public class GlobalQueriesManage : HomeBasePage {
        protected Label lblPageTitle;
        protected Label lblErrMessage;
        protected string path = "";
        protected string strNavText;
        private new string ERRORPREFIX = "Error: ";

        private void Page_Load(object sender, EventArgs e) {
            InitHelpLink();
            HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_GlobalQueries));
            lblPageTitle.Text = "Queries";

            // The application path with a trailing slash is the base that DrawNav gets along with
            // each relative link.
            path = UrlHelper.GetApplicationPath() + "/";

            strNavText = UICommon.DrawNav("Queries/QueryList.aspx?IsPublic=True", "Public Queries", path);

            strNavText += UICommon.DrawNav("Queries/QueryList.aspx?IsPublic=False", "Private Queries", path);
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
