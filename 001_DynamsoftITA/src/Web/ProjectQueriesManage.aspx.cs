/*
 * Handles a page for one project, named by the ProjectId URL parameter, that links to that
 * project's public and private query lists. On every request Page_Load sets the help link and the
 * home tree position, builds two navigation links, and sets the page title from the project's
 * name. Any failure is shown in lblErrMessage rather than redirecting.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for ProjectQueriesManage.
	/// </summary>
	public class ProjectQueriesManage : HomeBasePage
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		/// <summary>
		/// The application root plus a trailing slash, which DrawNav uses as the base for its
		/// links.
		/// </summary>
		protected string path = "";
		protected string strNavText;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			try
			{
                InitHelpLink();
                path = UrlHelper.GetApplicationPath() + "/";
                
				// If ProjectId is missing or not a number, the outer catch reports it, and the
				// tree, navigation links and title are all skipped.
				int iProjectId=int.Parse(UrlHelper.GetParameter("ProjectId"));
				HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Queries,iProjectId,0,0));

				// The two links differ only in IsPublic. For example, project 3 gives
				// "Queries/QueryList.aspx?IsPublic=True&ProjectId=3" and the same URL with
				// IsPublic=False.
				strNavText=UICommon.DrawNav("Queries/QueryList.aspx?IsPublic=True&ProjectId="+iProjectId,"Public Queries",path);
				strNavText+=UICommon.DrawNav("Queries/QueryList.aspx?IsPublic=False&ProjectId="+iProjectId,"Private Queries",path);
				
				// The title lookup opens its own DbProvider, so a failure here leaves the links
				// already built.
				InitPageTitle(iProjectId);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}
		private void  InitPageTitle(int iProjectId)
		{
            DbProvider objDbProvider = null;
			try
			{
                objDbProvider = new DbProvider();

                Project objProject = new Project(iProjectId, objDbProvider); 
				// Only the project name is HTML-encoded; the rest of the title is fixed text.
				lblPageTitle.Text = "Queries in Project \""+HttpUtility.HtmlEncode(objProject.GetName())+"\"";
			}
            catch (ITAException ite)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
			}
			catch(Exception ex) 
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
            finally
            {
                // The connection is closed whether or not the project lookup succeeded.
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
            }
		}
		private string ERRORPREFIX = "Error: ";
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
