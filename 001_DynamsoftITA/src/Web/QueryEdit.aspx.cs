/*
 * Edits the name of the query identified by the QueryId parameter. On the first load the page sets
 * the help link and fills the text box from a Query loaded through a DbProvider. On a save
 * postback it reloads the query, stores the new name and, on success, calls RefreshTreeAndRedirect
 * to go back to QueryConfigure. Each database step opens its own DbProvider and closes it in
 * finally before any redirect. Return URLs are rebuilt from the incoming parameters, so ProjectId,
 * IsPublic and the optional tab and issue-list flags survive the round trip.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// QueryEdit 的摘要说明。
	/// </summary>
	public class QueryEdit : HomeBasePage
	{
		private string ERRORMESSAGEPREFIX_Query = "Error editing query ";
		private string ERRORPREFIX = "Error: ";
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.LinkButton btnSave;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
		
		protected System.Web.UI.HtmlControls.HtmlInputText txtQueryName;		

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Cleared on every request so that a message from an earlier postback does not linger.
			lblErrMessage.Text = "";
			if (!this.Page.IsPostBack)
			{
				InitHelpLink();
			    MyInit();
			}
		}

		private void MyInit()
		{
			lblPageTitle.Text = HttpUtility.HtmlEncode("Edit Query Name");
			DbProvider objDbProvider = null;
			EnumFlag iFlag = EnumFlag.Init;
			try
			{
				objDbProvider = new DbProvider();
				int iQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
				Query qryQueryCurrent = new Query(iQueryId,objDbProvider);
				txtQueryName.Value = qryQueryCurrent.GetName();
				iFlag = EnumFlag.Success;
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
				iFlag = EnumFlag.ITAException;
				// Only a missing query redirects, to the query list; any other failure leaves the
				// message on the page.
				if (ite.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
				{
					iFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.NotExistException)
				{
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,GetNotExistReturnUrl());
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
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        private void btnSave_Click(object sender, System.EventArgs e)
		{
			DbProvider objDbProvider = null;
			string strQueryName = "";
			EnumFlag iFlag = EnumFlag.Init;
			try
			{
				objDbProvider = new DbProvider();
				int iQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
				Query qryQueryCurrent = new Query(iQueryId,objDbProvider);
				// The old name is read before SetQueryInfo so the error message can quote it; if
				// loading itself fails it stays "", giving Error editing query "" :<message>.
				strQueryName = qryQueryCurrent.GetName();
				qryQueryCurrent.SetQueryInfo(txtQueryName.Value);
				iFlag = EnumFlag.Success;
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX_Query + "\"" + strQueryName + "\" :" + ite.Message);
				iFlag = EnumFlag.ITAException;
				if (ite.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
				{
					iFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				// An ITAException other than a missing query triggers no redirect, so the page is
				// shown again with the message.
				if (iFlag == EnumFlag.Success)
				{
					RefreshTreeAndRedirect(GetReturnUrl());
				}
				else if (iFlag == EnumFlag.SystemException)
				{
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,GetReturnUrl());
				}
				else if (iFlag == EnumFlag.NotExistException)
				{
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,GetNotExistReturnUrl());
				}
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect(GetReturnUrl());
		}

		private string GetReturnUrl()
		{
			string strIsShowQueryConditionTab = "";
			// Each optional parameter is appended only when it is present and non-empty; for
			// example, QueryId=7, IsPublic=1 and ProjectId=3 with no other flags give
			// Queries/QueryConfigure.aspx?QueryId=7&IsPublic=1&ProjectId=3.
			if(Request.QueryString["IsShowQueryConditionTab"] != null && Request.QueryString["IsShowQueryConditionTab"] != "")
			{
				strIsShowQueryConditionTab = "&IsShowQueryConditionTab=" + UrlHelper.GetParameter("IsShowQueryConditionTab");
			}

			if(Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "")
			{
				return "Queries/QueryConfigure.aspx?QueryId="+UrlHelper.GetParameter("QueryId")+"&IsPublic="+UrlHelper.GetParameter("IsPublic")+"&ProjectId="+UrlHelper.GetParameter("ProjectId")+strIsShowQueryConditionTab + GetUrlParameter_IsFromIssueList();
			}
			else
			{
				return "Queries/QueryConfigure.aspx?QueryId="+UrlHelper.GetParameter("QueryId")+"&IsPublic="+UrlHelper.GetParameter("IsPublic")+strIsShowQueryConditionTab + GetUrlParameter_IsFromIssueList();
			}
		}

        /// <summary>
        /// Returns an empty string when the flag is absent, so GetReturnUrl can append the result
        /// without checking it.
        /// </summary>
        private string GetUrlParameter_IsFromIssueList()
        {
            if (Request.QueryString["IsFromIssueList"] != null && Request.QueryString["IsFromIssueList"] != "")
            {
                return "&IsFromIssueList=" + UrlHelper.GetParameter("IsFromIssueList");
            }
            else
            {
                return string.Empty;
            }
        }

		/// <summary>
		/// Used once the query is known not to exist: it drops QueryId and returns to the query
		/// list, keeping IsPublic and, when given, ProjectId.
		/// </summary>
		private string GetNotExistReturnUrl()
		{
			if(Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "")
			{
				return "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic")+"&ProjectId="+UrlHelper.GetParameter("ProjectId");
			}
			else
			{
				return "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic");
			}
		}
	}
}
