/*
 * A page that lists global permissions in a grid and offers a link to the page for adding one. On
 * every request, postbacks included, Page_Load fills the grid through InitGrid, which opens a
 * database provider, loads the list and closes the connection in its finally block. Any exception
 * is turned into an HTML-encoded message in the error label, so the page still renders.
 */
namespace Dynamsoft.ITA.Web {
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;

/// <summary>
/// GlobalPermissionList 的摘要说明。
/// </summary>
public class GlobalPermissionList : System.Web.UI.Page
{	
	protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
	protected System.Web.UI.WebControls.TextBox txtSortExpression;
	protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
	protected System.Web.UI.WebControls.TextBox checkBoxValue;
	protected System.Web.UI.WebControls.TextBox Key;
	protected System.Web.UI.WebControls.Label lblErrMessage;
	protected System.Web.UI.WebControls.LinkButton btnAddPermission;
	protected System.Web.UI.WebControls.LinkButton btnGlobalPermissionAdd;
	protected Dynamsoft.ITA.Framework.ITAGrid grdGlobalPermission;

	private string ERRORPREFIX="Error: ";

	private void Page_Load(object sender, System.EventArgs e)
	{	
		// 在此处放置初始化页的用户代码
		this.InitGrid();
	}		
	
	#region Web 窗体设计器生成的代码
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
		this.btnGlobalPermissionAdd.Click += new System.EventHandler(this.btnGlobalPermissionAdd_Click);
		this.Load += new System.EventHandler(this.Page_Load);
	}
	#endregion

	private void InitGrid()
	{
		// The provider stays null if its constructor throws, so the finally block closes a
		// connection only when one was actually opened.
		DbProvider db=null;
		
		try
		{
			db=new DbProvider();
			GlobalPermissionPopulate iGP=new GlobalPermissionPopulate(db);
			this.grdGlobalPermission.Source=iGP.GetGlobalPermissions();
		}
		catch(ITAException ite)
		{
			// Both catch branches put the prefix and the exception message into the label,
			// HTML-encoded.
			this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
		}
		catch(Exception e)
		{
			this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
		}
		finally
		{
			if(db!=null)
			{
				db.CloseConnection();
			}
		}
	}

	private void btnGlobalPermissionAdd_Click(object sender, System.EventArgs e)
	{
		UrlHelper.Redirect("GlobalPermissionManage/GlobalPermissionAdd.aspx");
	}
}
}
