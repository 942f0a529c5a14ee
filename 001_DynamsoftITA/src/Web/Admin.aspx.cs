/*
 * Builds the system admin page's navigation. It joins one link per management area into
 * strNavText, which the markup renders, and sets the page title on each load.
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

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for Admin.
	/// </summary>
	public class Admin : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.LinkButton btnProjects;
		protected System.Web.UI.WebControls.LinkButton btnProjectTemplates;
		protected System.Web.UI.WebControls.LinkButton btnFields;
		protected System.Web.UI.WebControls.LinkButton btnUsers;
		protected System.Web.UI.WebControls.LinkButton btnGroups;
		protected System.Web.UI.WebControls.LinkButton btnGlobalPermission;
		protected System.Web.UI.WebControls.LinkButton btnSystemSetting;
	
		protected System.Web.UI.WebControls.Label lblErrMessage;
		
		protected string strNavText;

		#region web framework
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			MyInit();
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
		#endregion


		private void MyInit()
		{
			// Every flag is set to true, so all seven links are always drawn in this fixed order.
			bool bCanProjectMgt 		= true;
			bool bCanProjTemplateMgt	= true;
			bool bCanFieldMgt			= true;
			bool bCanUserMgt			= true;
			bool bCanGroupMgt			= true;
			bool bCanGlobalPermMgt		= true;
			bool bCanSysSetMgt			= true;

			// The application root with a trailing "/" is passed to DrawNav, so each relative page
			// path resolves under the application.
			string strAplPath		= UrlHelper.GetApplicationPath()+"/";

            string htmlNavText		= "";
            
			if(bCanProjectMgt)
			{
				htmlNavText  += UICommon.DrawNav("ProjectManage/ProjectList.aspx?IsTemplate=False", "Projects Management", strAplPath);
			}
			
			if(bCanProjTemplateMgt)
			{
				htmlNavText  += UICommon.DrawNav("ProjectManage/ProjectList.aspx?IsTemplate=True", "Project Templates Management", strAplPath);
			}
			
			if(bCanFieldMgt)
			{
				htmlNavText  += UICommon.DrawNav("FieldManage/FieldList.aspx", "Fields Management", strAplPath);
			}
			
			if(bCanUserMgt)
			{
				htmlNavText  += UICommon.DrawNav("UserManage/UserList.aspx", "Users Management", strAplPath);
			}
			
			if(bCanGroupMgt)
			{
				htmlNavText  += UICommon.DrawNav("GroupManage/GroupList.aspx","Groups Management", strAplPath);
			}
			
			if(bCanGlobalPermMgt)
			{
				htmlNavText  += UICommon.DrawNav("GlobalPermissionManage/GlobalPermissionList.aspx", "Global Permissions Management", strAplPath);
			}
			
			if(bCanSysSetMgt)
			{
				htmlNavText  += UICommon.DrawNav("SystemSettingManage/SystemSetting.aspx", "System Settings", strAplPath);
			}

			// strNavText is protected so the page markup can output it. It holds HTML built by
			// DrawNav, not plain text.
			this.strNavText = htmlNavText;
			
			this.lblPageTitle.Text = "System Admin";
		}
	}
}
