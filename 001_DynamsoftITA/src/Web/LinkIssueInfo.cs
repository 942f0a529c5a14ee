/*
 * Shows one issue, named by the IssueId query parameter, as a table that ViewAnalyze builds for
 * the current user. The table is added only on the first request. Any failure, including a bad id,
 * sends the user to the home error page with a link back to HomeManage.aspx.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;
namespace Dynamsoft.ITA.Web
{
	/// <summary>
	///		Summary description for LinkIssueInfo.
	/// </summary>
	public class LinkIssueInfo : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label IssueId;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divNarrowContent;
		private string ERRORPREFIX = "Error: ";
    
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Cleared on every request so that no earlier message carries over.
			lblErrMessage.Text = "";
			if ( !IsPostBack )
			{
				InitForm();
			}


		}

		private void InitForm()
		{
			EnumFlag enumInit = EnumFlag.Init;
			DbProvider objPro = null;
			try 
			{
				long lSourceIssueId = GetIssueId();
				User objUser = AccountController.GetCurrentUser();
				int iCurrentUserId = objUser.GetUserId();
				objPro = new DbProvider();
				// Gets the page itself along with the issue id, the user id and the open provider;
				// the provider is closed in finally once the table is built.
				ViewAnalyze objViewAnalyze = new ViewAnalyze(this, lSourceIssueId, iCurrentUserId, objPro);

                IssueId.Text = String.Format("Issue: {0} {1}", objViewAnalyze.GetIssueTypeName(), lSourceIssueId);
				HtmlTable table = objViewAnalyze.GetTable();
				divNarrowContent.Controls.Add(table);
				enumInit = EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = "Error initializing form: " + ex.Message;
				enumInit = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
				enumInit = EnumFlag.SystemException;
			}
			finally
			{
				if ( objPro != null )
				{
					objPro.CloseConnection();
				}
				// Any flag other than Success redirects, whether the failure was a business error
				// or a system error.
				if ( enumInit != EnumFlag.Success )
				{				
					string strNavigatePageUrl = "HomeManage.aspx";
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,strNavigatePageUrl);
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion


        /// <summary>
        /// Returns a positive issue id or throws enumIssueIdFormatError on every failure: "abc"
        /// fails the numeric check, a value past the Int64 range fails the conversion, and "0" or
        /// "-3" fail the last check.
        /// </summary>
        private System.Int64 GetIssueId()
		{
			System.Int64 iIssueId = -1;
			if(!Common.IsNumeric(Request.QueryString["IssueId"]))
			{
				throw new ITAException(EnumITAException.enumIssueIdFormatError);
			}
			try
			{
                iIssueId = System.Convert.ToInt64(Request.QueryString["IssueId"]);
			}
			catch
			{
				throw new ITAException(EnumITAException.enumIssueIdFormatError);
			}
			if(iIssueId<=0)
			{
				throw new ITAException(EnumITAException.enumIssueIdFormatError);
			}
			return iIssueId;
		}
	}
}
