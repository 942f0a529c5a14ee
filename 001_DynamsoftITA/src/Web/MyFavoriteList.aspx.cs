/*
 * A home page listing the current user's favorites in a grid. Page_Load selects the favorites node
 * of the home tree, stores the application path in the public Path field, clears the error label,
 * sets the help link and then fills the grid. InitGrid also sets a public flag that tells whether
 * the favorites list is empty.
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
///	HomeManage_MyFavoriteList 的摘要说明。
/// </summary>
public class MyFavoriteList: HomeBasePage
{	
	protected System.Web.UI.WebControls.Label lblPageTitle;
	protected System.Web.UI.WebControls.Label lblErrMessage;
	protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
	protected System.Web.UI.WebControls.TextBox txtSortExpression;
	protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
	protected System.Web.UI.WebControls.TextBox checkBoxValue;
	protected System.Web.UI.WebControls.TextBox Key;
	protected Dynamsoft.ITA.Framework.ITAGrid grdFavorite;
	protected System.Web.UI.HtmlControls.HtmlTableRow trQuickGuide;
	protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessageTitle;
	protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessage;
	

	private string ERRORPREFIX="Error: ";
	public string Path;	
	

	/// <summary>
	/// This is true only when the favorites list loads with no rows. It stays false if loading
	/// throws.
	/// </summary>
	public bool isQuickGuideContent;



	private void Page_Load(object sender, System.EventArgs e)
	{	
		HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_MyFavorites));	
		Path = UrlHelper.GetApplicationPath();

		// 在此处放置初始化页的用户代码		
		this.lblErrMessage.Text="";

		InitHelpLink();

		InitGrid();			
	}		



	private void InitGrid()
	{
		DbProvider db=null;
		
		try
		{
			db=new DbProvider();
		
			MyFavoritePopulate mp=new MyFavoritePopulate(AccountController.GetCurrentUser(),db);
			grdFavorite.Source=mp.GetMyFavorites();
			// The count is read from the grid's source after assignment, so the flag matches what
			// the grid shows.
			if(grdFavorite.Source.GetValueList().Count == 0)
			{
				isQuickGuideContent = true;
			}
			else
			{
				isQuickGuideContent = false;
			}
		}
		catch(ITAException ite)
		{
			// Errors are HTML-encoded into the label; the grid is left without a source.
			this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
		}
		catch(Exception e1)
		{
			this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + e1.Message);
		}
		finally
		{
			if(db!=null)
			{
				db.CloseConnection();
			}
		}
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
		this.Load += new System.EventHandler(this.Page_Load);
	}
	#endregion
}
}
