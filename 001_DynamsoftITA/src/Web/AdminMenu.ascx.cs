/*
 * Renders the admin top menu as one HTML string. On each load, Page_Load computes the application
 * base path, records whether hosting applies, and appends one menu cell per admin section to
 * LoadMainMenu in a fixed order. DrawMenu builds each cell, and it reads the path field, so it has
 * to run after that field is set. Every show flag is set to true locally, so all seven sections
 * are drawn.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	///		Summary description for AdminMenu.
	/// </summary>
	public class AdminMenu : System.Web.UI.UserControl
	{
		/// <summary>
		/// Base path ending in a slash, put in front of every link and separator image; stays empty
		/// until Page_Load sets it.
		/// </summary>
		protected string path ="";
		protected System.Web.UI.HtmlControls.HtmlGenericControl Test;
		/// <summary>
		/// Holds the HTML from each DrawMenu call, joined in call order; protected so the control's
		/// markup can emit it.
		/// </summary>
		protected string LoadMainMenu ="";
		protected System.Web.UI.HtmlControls.HtmlGenericControl menuDiv;

		/// <summary>
		/// Set on each load from CommonHosted.CheckIsHosted.
		/// </summary>
		protected bool IsHosted = false;

		//Set Page_Load event
		private void Page_Load(object sender, System.EventArgs e)
		{
			// ApplicationPath has no trailing slash on a virtual directory but is "/" at the site
			// root; GetApplicationPath gives "" there, so one slash is added.
			path = UrlHelper.GetApplicationPath() + "/";

			IsHosted = CommonHosted.CheckIsHosted();

			bool showProjects = true;
			bool showProjectTemplates = true;
			bool showFields = true;
			bool showUsers = true;
			bool showGroups = true;
			bool showGlobalPermissions = true;
			bool showSystemSettings = true;

			if(showProjects)
			{
				// Only the first entry passes true, so it alone gets an empty leading cell instead
				// of a separator image.
				LoadMainMenu += DrawMenu("1000","ProjectManage/ProjectList.aspx?IsTemplate=False","&nbsp;Projects&nbsp;",true);
			}
			if(showProjectTemplates)
			{
				LoadMainMenu += DrawMenu("2000","ProjectManage/ProjectList.aspx?IsTemplate=True","&nbsp;Project&nbsp;Templates&nbsp;",false);
			}
			if(showFields)
			{
				LoadMainMenu += DrawMenu("3000","FieldManage/FieldList.aspx","&nbsp;Fields&nbsp;",false);
			}
			if(showUsers)
			{
				LoadMainMenu += DrawMenu("4000","UserManage/UserList.aspx","&nbsp;Users&nbsp;",false);
			}
			if(showGroups)
			{
				LoadMainMenu += DrawMenu("5000","GroupManage/GroupList.aspx","&nbsp;Groups&nbsp;",false);
			}
			if(showGlobalPermissions)
			{
				LoadMainMenu += DrawMenu("6000","GlobalPermissionManage/GlobalPermissionList.aspx","&nbsp;Global&nbsp;Permissions&nbsp;",false);
			}
			if(showSystemSettings)
			{
				LoadMainMenu += DrawMenu("7000","SystemSettingManage/SystemSetting.aspx","&nbsp;System&nbsp;Settings&nbsp;",false);
			}

		}

		/// <summary>
		/// Returns one outer cell that wraps a one-row table. Its mouse-over handler calls showMenu
		/// with the sub-menu id, the x position from getIEPosX, 0 and the base path. For example,
		/// with path "/app/" and strMenuUrl "FieldManage/FieldList.aspx", the link href is
		/// /app/FieldManage/FieldList.aspx and it opens in the parent frame.
		/// </summary>
		private string  DrawMenu(string strShowSubID,string strMenuUrl,string strMenuName,bool isFirstMenu)
		{
			string strVal = "";

			strVal=string.Format("<td id='tt' onmouseout='abc();' onMouseOver=\"showMenu('{0}',getIEPosX(this),0,'" + path + "')\" class='menu'>\t",strShowSubID);
			strVal+="\t\t\t\t  <table id='ww' cellpadding='0' cellspacing='0'>\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t";
			strVal+="\t\t\t\t\t  <tr>\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t";
			if(isFirstMenu)
			{
				strVal+="\t\t\t\t\t\t  <td></td>\t";
			}
			else
			{
				strVal+=string.Format("\t\t\t  <td><img src='{0}images/line1.gif' width='2' height='10'></td>\t",path);
			}
			// The menu name is inserted as given, so the &nbsp; entities in the callers' names
			// reach the browser as markup.
			strVal+=string.Format("\t\t\t  <td nowrap valign='bottom' class='menu1'><A href='" + path + "{0}' class='white' target='_parent'>{1}</A></td>",strMenuUrl,strMenuName);
			strVal+="\t\t\t\t\t  </tr>\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t";
			strVal+="\t\t\t\t  </table>\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t";
			strVal+="\t\t\t  </td>\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t";
			return strVal;
		}
		#region Web 窗体设计器生成的代码
		/// <summary>
		/// The Load handler is wired before base.OnInit, so it is attached before the Load event
		/// fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
