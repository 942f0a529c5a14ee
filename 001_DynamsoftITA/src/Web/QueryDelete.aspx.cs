/*
 * Asks the user to confirm deleting one saved query and performs the deletion. On every load,
 * initLabel builds the prompt from the query name, from the project name when a ProjectId is
 * given, and from Public or Private depending on IsPublic. The Yes button reloads the query,
 * deletes it, then refreshes the tree and redirects to the list built by GetReturnUrl; the No
 * button goes to the same list. Each operation records its outcome in an EnumFlag, and its finally
 * block reads that flag after closing the connection to decide whether to redirect or to stay on
 * the page with an error shown.
 */
#region Imports
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
#endregion

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	///		QueryDelete 的摘要说明。
	/// </summary>
	public class QueryDelete : HomeBasePage
	{
		#region Defines
		/// <summary>
		/// Used only for Yes-button failures, followed by the quoted query name.
		/// </summary>
		private string ERRORMESSAGEPREFIX_Query = "Error deleting query ";
		string ERRORPREFIX = "Error: ";
		#endregion

		#region WebControls
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected System.Web.UI.WebControls.Label lblPageTitle;		
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
		#endregion

	#region Page_Load
	private void Page_Load(object sender, System.EventArgs e)
	{
		InitHelpLink();

		//Put user code to initialize the page here
		initLabel();
	}
	#endregion

    #region GetIsPublic
		/// <summary>
		/// Uses a case-insensitive comparison, so "True" and "TRUE" both count; any other value, or
		/// a missing one, means private.
		/// </summary>
		private bool GetIsPublic()
	{
		if(String.Compare(UrlHelper.GetParameter("IsPublic"), "true", true)==0)
		{
			return true;
		}
		return false;
	}
	#endregion
	
	#region initLabel
	private void initLabel()
	{
		DbProvider dbProvider = null;

		// Stays Init until a branch sets it; finally reads it to choose a redirect.
		EnumFlag systemError = EnumFlag.Init;

		try
		{
			dbProvider = new DbProvider(); 
			int iQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
			Query query = new Query(iQueryId, dbProvider);

			// A ProjectId that is present and non-empty gives the project-scoped wording and
			// return URL.
			if(Request.QueryString["ProjectId"]!=null
				&& Request.QueryString["ProjectId"]!="")
			{

				Project project = new Project( int.Parse(UrlHelper.GetParameter("ProjectId")), dbProvider);
				if(GetIsPublic())
				{
					// Example: query "Bugs", project "Alpha", IsPublic=true gives: Delete the
					// query "Bugs" from Public Queries in project "Alpha"?
					this.lblComfirm.Text = HttpUtility.HtmlEncode("Delete the query \"" + query.GetName() 
						+"\" from Public Queries in project \"" 
						+ project.GetName()+"\"?");
				}
				else
				{
					this.lblComfirm.Text = HttpUtility.HtmlEncode("Delete the query \"" + query.GetName() 
						+"\" from Private Queries in project \"" 
						+ project.GetName()+"\"?");
				}
			}
			else if(GetIsPublic())
			{
				this.lblComfirm.Text = HttpUtility.HtmlEncode("Delete the query \"" + query.GetName() 
					+"\" from Public Queries in Queries?");
			}
			else
			{
				this.lblComfirm.Text = HttpUtility.HtmlEncode("Delete the query \"" + query.GetName() 
					+"\" from Private Queries in Queries?");
			}
			// Reached only when the query, and the project if one was given, loaded without
			// throwing.
			systemError = EnumFlag.Success;
		}
		catch(ITAException ex)
		{
			// Switches the page into an error state: red text, no Yes button, and No relabelled as
			// Return.
			this.lblComfirm.Text = ERRORPREFIX + ex.Message;
			this.lblComfirm.CssClass = "fontred14B";
			this.btnYes.Visible = false;
			this.btnNo.Text = "Return";
			this.lblPageTitle.Text = "Sorry";
			imgIcon.Src = "../images/errorIcon.gif";

			// Other ITA errors keep the user on this page. A missing query redirects to the error
			// page with the list as the return URL, and a missing project redirects to the
			// favourites list.
			systemError = EnumFlag.ITAException;
			if(ex.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
			{
				systemError = EnumFlag.SystemException;
			}
			else if(ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist)
			{
				systemError = EnumFlag.NotExistException;
			}
		}
		catch(Exception ee)
		{
			this.lblComfirm.Text = ERRORPREFIX + ee.Message;
			// Any non-ITA exception redirects to the error page, so no error styling is applied
			// here.
			systemError = EnumFlag.SystemException;
		}
		finally
		{
			if(dbProvider!=null)
			{
				dbProvider.CloseConnection();
			}

			// The redirect runs after the connection is closed above, so the connection is
			// released before the request is redirected.
			if(systemError == EnumFlag.SystemException)
			{
				UrlHelper.RedirectHomeErrorPage(this.lblComfirm.Text, GetReturnUrl());
			}
			else if(systemError == EnumFlag.NotExistException)
			{
				UrlHelper.RedirectHomeErrorPage(this.lblComfirm.Text, "MyFavorites/MyFavoriteList.aspx");
			}
		}
	}
	#endregion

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
		this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
		this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
		this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	#region btnYes_Click
	private void btnYes_Click(object sender, System.EventArgs e)
	{
		DbProvider dbProvider = null;

		string queryName = "";
		// Follows the same outcome pattern as initLabel.
		EnumFlag systemError = EnumFlag.Init;
		try
		{
			dbProvider = new DbProvider(); 
			int iQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
			Query query = new Query(iQueryId, dbProvider);
			// The name is read before Delete so an error message can still quote it; it stays
			// empty if loading the query fails.
			queryName = query.GetName();
			query.Delete();
			systemError = EnumFlag.Success;
		}
		catch(ITAException ex)
		{
			this.lblComfirm.Text =HttpUtility.HtmlEncode( ERRORMESSAGEPREFIX_Query
									+"\""+queryName+"\": "
									+ex.Message);
			this.lblComfirm.CssClass = "fontred14B";
			this.btnYes.Visible = false;
			this.btnNo.Text = "Return";
			this.lblPageTitle.Text = "Sorry";
			imgIcon.Src = "../images/errorIcon.gif";

			systemError = EnumFlag.ITAException;
			// A failure to delete the user's watch on the query is escalated to a redirect to the
			// error page instead of the inline error.
			if(ex.GetExceptionEnum() == EnumITAException.enumQueryDeleteMyWatchFail)
			{
				systemError = EnumFlag.SystemException;
			}

		}
		catch(Exception ee)
		{
			this.lblComfirm.Text = ERRORPREFIX + ee.Message;
			systemError = EnumFlag.SystemException;
		}
		finally
		{
			if(dbProvider!=null)
			{
				dbProvider.CloseConnection();
			}
			// Success refreshes the tree and returns to the list; an ITAException of any other
			// kind leaves the inline error shown.
			if(systemError == EnumFlag.Success)
			{
				RefreshTreeAndRedirect(GetReturnUrl());
			}
			else if(systemError == EnumFlag.SystemException)
			{
				UrlHelper.RedirectHomeErrorPage(this.lblComfirm.Text, GetReturnUrl());
			}
		}
	}
	#endregion

	#region btnNo_Click
	private void btnNo_Click(object sender, System.EventArgs e)
	{
		UrlHelper.Redirect(GetReturnUrl());
	}
	#endregion

	/// <summary>
	/// Builds the relative list URL, passing IsPublic through unchanged. Example: IsPublic=true and
	/// ProjectId=7 give Queries/QueryList.aspx?IsPublic=true&amp;ProjectId=7; without ProjectId the
	/// project part is dropped.
	/// </summary>
	private string GetReturnUrl()
	{
		string returnUrl;
		if(Request.QueryString["ProjectId"]!=null
			&& Request.QueryString["ProjectId"]!="")
		{
			returnUrl = "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic")
				+"&ProjectId="+UrlHelper.GetParameter("ProjectId");
		}
		else
		{
			returnUrl = "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic");
		}
		return returnUrl;
	}
}
}
