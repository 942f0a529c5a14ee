/*
 * Builds the page listing one link per issue type for creating an issue in the project named by
 * the ProjectId query parameter. Page_Load loads the project for the title and sets up the home
 * tree, then reads the project's issue types. With none, it shows a guide linking to the issue
 * type add page; otherwise each type adds a navigation link to strNavText. Any exception,
 * including a missing or non-numeric ProjectId, becomes an error redirect once the database
 * connection is closed.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for CreateIssueBar.
	/// </summary>
	public class CreateIssueBar : Dynamsoft.ITA.Web.HomeBasePage
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected string strNavText;
		protected System.Web.UI.WebControls.Label lblQuickGuideContent;
		protected string strQuickGuideContent;
		protected string JsProjectId;
		private string ERRORPREFIX="Error: ";
		private void Page_Load(object sender, System.EventArgs e)
		{	
			EnumFlag efRtn=EnumFlag.Init;
			string strErrMsg=null;	
			DbProvider objDbProvider=null;
			try
			{
				this.InitHelpLink();
				// GetApplicationPath is "" at a site root, so a root application path gives "/".
				string strAppPath=UrlHelper.GetApplicationPath()+"/";
				objDbProvider=new DbProvider();
				// int.Parse throws on a missing or non-numeric value, and the catch below then
				// sends the user to the home error page.
				int iProjectId=int.Parse(UrlHelper.GetParameter("ProjectId"));
				JsProjectId=UrlHelper.GetParameter("ProjectId");
				Business.Project objProject=new Business.Project(iProjectId,objDbProvider);
				this.lblPageTitle.Text="Create Issue in Project \""
							+ HttpUtility.HtmlEncode(objProject.GetName()) + "\"";

				this.HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_CreateIssues,iProjectId,0,0));
				
				Business.IssueTypes objIssueTypes=new Business.IssueTypes(iProjectId,objDbProvider);
				Business.IssueTypeArray objIssueTypeArray=objIssueTypes.GetAllIssueTypes();
				if(objIssueTypeArray.Count==0)
				{
					string strIssueTypeAppPath=strAppPath+"ProjectManage/IssueTypeManage/IssueTypeAdd.aspx?IsTemplate=False&ProjectOrTemplateId="+iProjectId;
					string strQuickGuide="There is no issue type in current project, so you can not create issue."
						+"<br> Click <a href=\""+strIssueTypeAppPath+"\" target=\"_top\">here</a> to customize issue types for the project, otherwise the project cannot work without issue type.";
					strQuickGuideContent=strQuickGuide;
					lblQuickGuideContent.Text=strQuickGuideContent;
				}
				else
				{
					strQuickGuideContent=string.Empty;
				}
				// strNavText starts null, and C# string concatenation treats null as empty, so the
				// first link needs no special case. For issue type 3 in project 7 the link target
				// is Issue/IssueCreate.aspx?IssueTypeId=3&ProjectId=7.
				foreach(Business.IssueType objIssueType in objIssueTypeArray)
				{
					strNavText +=UICommon.DrawNav("Issue/IssueCreate.aspx?IssueTypeId=" 
						+ objIssueType.GetIssueTypeId()+"&ProjectId="+iProjectId,"Create " + objIssueType.GetName(),strAppPath,false);
				}

				efRtn=EnumFlag.Success;				
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				strErrMsg=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				efRtn=EnumFlag.SystemException;
			}
			finally
			{
				// The connection is closed before the redirect is issued, so it is released
				// whether loading succeeded or failed.
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
				}
				if(efRtn==EnumFlag.SystemException)
				{		
					string url="HomeManage.aspx";
					UrlHelper.RedirectHomeErrorPage(strErrMsg,url);
			
				}
			}
		}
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
