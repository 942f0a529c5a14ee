/*
 * Shows the edit form for one issue. Page_Load reads the issue id from the query string and gets
 * the current user, then passes both, with a DbProvider, to EditAnalyze. EditAnalyze supplies the
 * issue type and project names for the heading and the table that makes up the form. Any failure,
 * including a bad IssueId, closes the connection and sends the user to the home error page, with
 * HomeManage.aspx as the return link.
 */
using System;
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
	/// IssueEdit 的摘要说明。
	/// </summary>
	public class IssueEdit : HomeBasePage
	{
        protected System.Web.UI.HtmlControls.HtmlGenericControl tblNarrowContent;
        protected System.Web.UI.WebControls.Label IssueId;
        protected System.Web.UI.WebControls.Label lblErrMessage;

		private void Page_Load(object sender, System.EventArgs e)
		{
			EnumFlag enumFlag = EnumFlag.Init;
			string strEx = null;
            DbProvider objProvider = null;
            try
            {
                InitHelpLink();

                //当前用户objUser
                User objUser = AccountController.GetCurrentUser();
                int iUserId = objUser.GetUserId();
                // Read before the connection is opened, so a bad IssueId throws with objProvider
                // still null and nothing to close.
                long lIssueId = GetIssueId();

                objProvider = new DbProvider();

                EditAnalyze objAnalyze = new EditAnalyze(this, lIssueId, iUserId, objProvider);
                string strIssueTypeName = objAnalyze.GetIssueTypeName();
                string strProjectName = objAnalyze.GetProjectName(); 
                // For example, issue 42 of type "Bug" gives "Edit Bug: 42 of <project name>"; the
                // whole heading is HTML-encoded.
                IssueId.Text = HttpUtility.HtmlEncode(String.Format("Edit {0}: {1} of {2}", strIssueTypeName, lIssueId, strProjectName));

                // The form table built by EditAnalyze becomes the page's only content inside
                // tblNarrowContent.
                tblNarrowContent.Controls.Add(objAnalyze.GetTable());
				
				enumFlag = EnumFlag.Success;
			}
			catch (Exception ex)
			{
				strEx = "Error editing issue: " + ex.Message;
				enumFlag = EnumFlag.SystemException;		
			}
			finally
			{
                if (objProvider != null)
                {
                    objProvider.CloseConnection();
                }
                // The redirect runs only after the connection is closed; on success the page
                // renders normally.
                if (enumFlag == EnumFlag.SystemException)
				{
					String strRetUrl = "HomeManage.aspx";
					UrlHelper.RedirectHomeErrorPage(strEx, strRetUrl);
                }               

			}
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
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

        /// <summary>
        /// 获取issueId，可能抛自定义异常 ITAException
        /// </summary>
        /// <returns></returns>
        private long GetIssueId()
        {
            // -1 is never returned, because every failure below throws.
            long lIssueId = -1;
            // Rejects a missing or non-numeric IssueId before conversion is tried.
            if (!Common.IsNumeric(Request.QueryString["IssueId"]))
            {
                throw new ITAException(EnumITAException.enumIssueIdFormatError);
            }
            try
            {
                lIssueId = Convert.ToInt64(Request.QueryString["IssueId"]);
            }
            catch
            {
                throw new ITAException(EnumITAException.enumIssueIdFormatError);
            }

            return lIssueId;
        }
        
        
	}
}
