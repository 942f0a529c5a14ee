/*
 * Shows one issue read-only: a heading, a generated table of its fields, and previous/next links
 * that walk the list of issue ids kept in IssueGridParameter. The issue id comes from the IssueId
 * query string. Every action button reads that id again and redirects to the matching page with
 * the same id. The issue table and the watch state are built only on the first request, while the
 * previous/next links are rebuilt on every request. Any failure while building the form sends the
 * user to the home error page.
 */
using System;

using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;
using System.Web.UI.HtmlControls;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// 单问题信息界面
    /// </summary>
    public class IssueInfo : HomeBasePage
    {
    	protected System.Web.UI.WebControls.Label lblErrMessage;

        protected System.Web.UI.WebControls.HyperLink btnPrevious;
        protected System.Web.UI.WebControls.HyperLink btnNext;
        protected System.Web.UI.WebControls.LinkButton btnReturn;
        protected System.Web.UI.WebControls.LinkButton btnEdit;
        protected System.Web.UI.WebControls.LinkButton btnDelete;
        protected System.Web.UI.WebControls.LinkButton btnCopy;
        protected System.Web.UI.WebControls.LinkButton btnMove;
        protected System.Web.UI.WebControls.LinkButton btnStartWatch;
        protected System.Web.UI.WebControls.Label lblIndexOfPage;
        /// <summary>
        /// Label for the heading, in the form "&lt;issue type&gt;: &lt;id&gt; of &lt;project&gt;".
        /// </summary>
        protected System.Web.UI.WebControls.Label IssueId;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divNarrowContent;
        private string ERRORPREFIX = "Error: ";		

		private void Page_Load(object sender, System.EventArgs e)
		{
            lblErrMessage.Text = "";

            if (IsPostBack == false) 
            {
                //初始化帮助文档
                InitHelpLink();

                //只需要初始化页面下方的内容，也就是issue info部分即可
                InitForm();
            }

            //初始化前后界面
            InitPreNextIssue();
		}

        /// <summary>
        /// Finds the current id's position in the stored id array by a linear search and sets the
        /// links on either side of it. If the id is not in the array, the position stays 0 and the
        /// issue is treated as the first one. For ids [5, 8, 9] and current id 8, the index is 1,
        /// the label reads "Issue 2 of 3 Issue(s)", Previous points to 5 and Next points to 9. When
        /// there is no array, both links and the counter are hidden.
        /// </summary>
        private void InitPreNextIssue()
        {
            IssueGridParameter objParameter = new IssueGridParameter();

            if (objParameter.IssueIdArray != null)
            {
                btnNext.Enabled = true;
                btnPrevious.Enabled = true;

                LongArray arrayIds = objParameter.IssueIdArray;
                int iIndex = 0;
                long lPreIssueId = GetIssueId();
                long lNextIssueId = lPreIssueId;
                long lCurrentIssueId = lPreIssueId;
                for (int i = 0; i < arrayIds.Count; i++)
                {
                    if (arrayIds.Get(i) == lCurrentIssueId)
                    {
                        iIndex = i;
                        break;
                    }
                }

                // The position is shown counting from one.
                lblIndexOfPage.Text = string.Format("Issue {0} of {1} Issue(s)", iIndex + 1, arrayIds.Count);

                // At index 0 only Previous is disabled, unless the array has a single entry, in
                // which case Next is disabled as well.
                if (iIndex <= 0)
                {
                    //第一条
                    btnPrevious.Enabled = false;
                    // The grey colour is set explicitly so the disabled link also looks inactive.
                    btnPrevious.Attributes.Add("Style", "color:gray");

                    //如果数组大于1，可以得到下一条
                    if (arrayIds.Count > 1)
                    {
                        lNextIssueId = arrayIds.Get(iIndex + 1);
                        btnNext.NavigateUrl = "IssueInfo.aspx?IssueId=" + lNextIssueId;
                    }
                    else
                    {
                        btnNext.Enabled = false;
                        btnNext.Attributes.Add("Style", "color:gray");
                    }
                }
                else 
                {
                    if (iIndex == (arrayIds.Count - 1))
                    {
                        //不是第一条，是最后一条
                        btnNext.Enabled = false;
                        btnNext.Attributes.Add("Style", "color:gray");
                        if (arrayIds.Count > 1)
                        {
                            lPreIssueId = arrayIds.Get(iIndex - 1);
                            btnPrevious.NavigateUrl = "IssueInfo.aspx?IssueId=" + lPreIssueId;
                        }
                        else
                        {
                            btnPrevious.Enabled = false;
                            btnPrevious.Attributes.Add("Style", "color:gray");
                        }
                    }
                    else
                    {
                        //中间
                        lPreIssueId = arrayIds.Get(iIndex - 1);
                        lNextIssueId = arrayIds.Get(iIndex + 1);
                        btnPrevious.NavigateUrl = "IssueInfo.aspx?IssueId=" + lPreIssueId;
                        btnNext.NavigateUrl = "IssueInfo.aspx?IssueId=" + lNextIssueId;
                    }
                }
            }
            else
            {
                btnPrevious.Visible = false;
                btnNext.Visible = false;
                lblIndexOfPage.Visible = false;
            }
        }

        /// <summary>
        /// 初始化窗体
        /// </summary>
        private void InitForm()
        {
            EnumFlag enumFlag = EnumFlag.Init;
            DbProvider dp = null;

            // ViewAnalyze receives this page, the issue id, the current user and the open
            // connection. It supplies the issue type and project names, and the HtmlTable that
            // goes into divNarrowContent. Any error, including an invalid IssueId from GetIssueId,
            // leaves enumFlag at something other than Success. That ends in the home error page
            // with HomeManage.aspx as the return target.
            try
            {
                long lIssueId = this.GetIssueId();
                //给子控件传递参数
                IssueGridParameter objParameter = new IssueGridParameter();
                objParameter.IssueId = lIssueId;

                User objCurrentUser = AccountController.GetCurrentUser();
                int iUserId = objCurrentUser.GetUserId();

                dp = new DbProvider();
                ViewAnalyze viewAnalyze = new ViewAnalyze(this, lIssueId, iUserId, dp);

                //显示标题
                string strIssueTypeName = viewAnalyze.GetIssueTypeName();
                string strProjectName = viewAnalyze.GetProjectName();
                IssueId.Text = HttpUtility.HtmlEncode(string.Format("{0}: {1} of {2}", strIssueTypeName, lIssueId, strProjectName));

                //显示table
                HtmlTable objIssueTable = viewAnalyze.GetTable();

                divNarrowContent.Controls.Add(objIssueTable);

                IssueWatches objIssueWatches = new IssueWatches(dp);
                bool isWatch = objIssueWatches.IsExist(AccountController.GetCurrentUserId(), this.GetIssueId());
                // If the current user already watches this issue, the button reads Stop Watch. Its
                // click still leads to IssueWatch.aspx, which receives only the issue id.
                if (isWatch)
                {
                    this.btnStartWatch.Text = "Stop Watch";
                }
               
                enumFlag = EnumFlag.Success;
            }
            catch(ITAException ex)
            {
                lblErrMessage.Text = "Error initializing form: " + ex.Message;
                enumFlag = EnumFlag.ITAException;
            }
            catch(Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (dp != null)
                {
                    dp.CloseConnection();
                }

                if (enumFlag != EnumFlag.Success)
                {
                    string strReturnUrl = "HomeManage.aspx";

                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, strReturnUrl);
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
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            this.btnMove.Click += new System.EventHandler(this.btnMove_Click);
            this.btnStartWatch.Click += new System.EventHandler(this.btnStartWatch_Click);
            this.btnReturn.Click += new System.EventHandler(this.btnReturn_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

        /// <summary>
        /// Each action button re-reads and checks IssueId from the query string and passes it
        /// unchanged to its target page.
        /// </summary>
        private void btnEdit_Click(object sender, System.EventArgs e)
        {
            //打开编辑页面，传递参数

            long lIssueId = this.GetIssueId();
            Response.Redirect("IssueEdit.aspx?IssueId=" + lIssueId.ToString());
        }

        /// <summary>
        /// Reads and checks IssueId on each call. A non-numeric value, a value too large for a
        /// long, or a value of zero or below each throw ITAException with enumIssueIdFormatError.
        /// For example, "IssueId=0" and "IssueId=-3" both throw, while "IssueId=42" returns 42.
        /// InitForm turns the exception into a redirect, while the other callers let it propagate.
        /// </summary>
        private long GetIssueId()
        {
            long lId = -1;

            if (Common.IsNumeric(Request.QueryString["IssueId"]) == false)
            {
                throw new ITAException(EnumITAException.enumIssueIdFormatError);
            }

            try 
            {
                lId = Convert.ToInt64(Request.QueryString["IssueId"]);
            }
            catch
            {
                throw new ITAException(EnumITAException.enumIssueIdFormatError);
            }

            if(lId <= 0)
            {
                throw new ITAException(EnumITAException.enumIssueIdFormatError);
            }

            return lId;
        }

        private void btnMove_Click(object sender, System.EventArgs e)
        {
            //打开移动页面，传递参数
            long lIssueId = this.GetIssueId();
            Response.Redirect("IssueMove.aspx?IssueId=" + lIssueId.ToString());
        }

        private void btnStartWatch_Click(object sender, System.EventArgs e)
        {
            //打开关注页面，传递参数
            long lIssueId = this.GetIssueId();
            Response.Redirect("IssueWatch.aspx?IssueId=" + lIssueId.ToString());
        }

        private void btnCopy_Click(object sender, System.EventArgs e)
        {
            //打开复制页面，传递参数
            long lIssueId = this.GetIssueId();
            Response.Redirect("IssueCopy.aspx?IssueId=" + lIssueId.ToString());
        }

        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            //打开删除页面，传递参数
            long lIssueId = this.GetIssueId();
            Response.Redirect("IssueDelete.aspx?IssueId=" + lIssueId.ToString());
        }

        /// <summary>
        /// Goes back to the stored list URL only when an id array exists and that URL is not empty.
        /// In every other case it goes to the home page.
        /// </summary>
        private void btnReturn_Click(object sender, System.EventArgs e)
        {
            //得到前一个页面参数，返回
            IssueGridParameter objParameter = new IssueGridParameter();
            if (objParameter.IssueIdArray != null)
            {
                if (objParameter.ReturnIssueListUrl != string.Empty)
                {
                    //如果前一个页面是查询页面，或者更改了查询外观，则返回进行查询
                    Response.Redirect(objParameter.ReturnIssueListUrl);
                }
                else
                {
                    Response.Redirect("~/HomeManage.aspx");
                }
            }
            else
            {
                Response.Redirect("~/HomeManage.aspx");
            }
        }
   }
}
