/*
 * Builds the home content page. On the first home visit after login, if the current user's last
 * tree path names an .aspx page, it writes only a small script that loads that page into a nested
 * frame and ends the response. Otherwise it sets the title and the home tree, then builds
 * strNavText as HTML links: My Favorites, Queries, and one entry per project the user has. A note
 * is shown when no project exists at all or none is open to the user. Exceptions while building
 * the navigation are swallowed. In that case strNavText stays unset and the note stays as it is.
 */
using System;
using System.Data.SqlClient;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;


namespace Dynamsoft.ITA.Web
{
    //Home manage page.
    //Using page: HomeManage.aspx.
    public class HomeManage : HomeBasePage
    {
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessageTitle;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessageContent;

        protected string strNavText;        
        private void Page_Load(object sender, System.EventArgs e)
        {
			InitHelpLink();
			
			// The null check on the current user comes before GetLastTreePath is called. The path
			// only counts if it contains ".aspx", in any case.
			if(AccountController.GetIsEnterHomeFirstTimeWhenLogin()
				&& AccountController.GetCurrentUser() != null
				&& AccountController.GetCurrentUser().GetLastTreePath() != string.Empty
				&& AccountController.GetCurrentUser().GetLastTreePath().ToLower().IndexOf(".aspx") != -1
				)
			{
				string strUrl = UrlHelper.GetApplicationPath() + "/" + AccountController.GetCurrentUser().GetLastTreePath();
				// The first-entry state is cleared before redirecting, so the next request takes
				// the normal path instead of jumping again.
				AccountController.ClearEnterHomeFirstTimeWhenLoginInfo();

                // The URL is placed inside a single-quoted JavaScript string, so it goes through
                // EncodeJsString first.
                string strHtml = @"<HTML><Body><script language='javascript'>top.HomeRightFrame.HomeContentFrame.location.href='" + EncodeJsString(strUrl) + @"'</script></Body></HTML>";
                Response.Write(strHtml);
                // Response.End stops the rest of the page from rendering, so only the script
                // reaches the browser.
                Response.End();
				return;
			}

			this.lblPageTitle.Text = "Issue Tracking";
			
			//Set tree top.
			HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home));

            //Get the navigation control's html.
            DbProvider db = null;
            try
            {
				string applicationPath = UrlHelper.GetApplicationPath()+"/";

				string result = UICommon.DrawNav("MyFavorites/MyFavoriteList.aspx", "My Favorites", applicationPath);
				result = result + UICommon.DrawNav("Queries/GlobalQueriesManage.aspx", "Queries", applicationPath);
				

                db = new DbProvider();

                Projects projects = new Projects(db);
				// The full project list is used only to tell "no projects in the system" apart
				// from "no projects for this user".
				ProjectArray projectsAll = projects.GetAllProjects();
				ProjectArray myProjects = projects.GetMyAllProjects(AccountController.GetCurrentUser().GetUserId());
				foreach(Project project in myProjects)
				{
					result = result + UICommon.DrawNav(string.Format("Queries/ProjectManage_Home.aspx?ProjectId={0}",project.GetId()), project.GetName(), applicationPath, true, true);
				}
				
				string strAddProjectUrl = "ProjectManage/ProjectAdd.aspx?IsTemplate=False";
				if(projectsAll.Count <= 0 )
				{
					// InnerHtml is used because this message carries a link built from a fixed
					// URL. The message below has no markup and uses InnerText.
					NoteMessageContent.InnerHtml = @"No project is available in the system currently. Project is required for creating issues and other activities. <br>Please click <a href='"+strAddProjectUrl+"' target=\"_top\">here</a> to create a project now or you can contact your administrator to create projects.";
				}
				else if(myProjects.Count <= 0)
				{
					NoteMessageContent.InnerText = "No project is available for you. Please contact the administrator to assign project permissions.";
				}
				else
				{
					// When the user has at least one project, both note elements are hidden.
					NoteMessageTitle.Visible = false;
					NoteMessageContent.Visible = false;
				}

				this.strNavText = result;
            }
            catch(ITAException ex) // Other ITAExceptions.
            { 
                
            }

            catch(Exception ex)
            { 
                
            }
            finally
            {
               if(db != null)
               {
                  db.CloseConnection();
               }

            }
            
        }

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
