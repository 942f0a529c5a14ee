/*
 * Sends one stored issue attachment to the browser as a file download, chosen by the attachmentid
 * query string. If there is no session user, the whole browser window is sent to the login page
 * with a timeout flag instead. A missing or non-numeric id, or any error while loading or writing
 * the file, ends the request without a download and without a message.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Text;
using System.Web.SessionState;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web.UserControls
{
	/// <summary>
	/// AttachmentDownload 的摘要说明。
	/// </summary>
	public class AttachmentDownload : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			//首先得到参数，得到参数时出错，则返回
			if (!IsPostBack) 
			{
				DownloadFile();
			}
		}

		/// <summary>
		/// 下载文件
		/// </summary>
		private void DownloadFile()
		{
            //此处可能会出现超时，此时需要重定向到登录页面
            if (AccountController.GetCurrentUser() == null)
            {
                string strApplicationPath = UrlHelper.GetApplicationPath();

                RedirectUrl(strApplicationPath + "/Login.aspx?action=timeout");
                return;
            }

            //得到附件Id，如果不存在，则返回
            long lFileId = GetFileId();
            // -1 from GetFileId means there is no usable id, and the page then returns without
            // writing anything.
            if (lFileId == -1)
            {
                return;
            }

            DbProvider dp = null;

            try
            {
                dp = new DbProvider();

                IssueAttachment objAttachment = new IssueAttachment(lFileId, dp);

                Response.Clear();
                Response.Buffer = true;
                Response.ContentType = objAttachment.GetFileType();
                string strFileName = HttpUtility.UrlEncode(objAttachment.GetFileName(), System.Text.Encoding.UTF8);
                // UrlEncode turns spaces into "+". Replacing them with "%20" keeps a name like "my
                // file.txt" from arriving as "my+file.txt".
                strFileName = strFileName.Replace("+", "%20");
                Response.AppendHeader("Content-Disposition", "attachment;filename=\"" + strFileName + "\"");
                Response.AppendHeader("Cache-Control", "max-age=60");
                // Writes exactly GetFileLength bytes of the stored content, with the length cast
                // to int.
                Response.OutputStream.Write(objAttachment.GetFileContent(), 0, (int)objAttachment.GetFileLength());
                Response.Flush();
                Response.Close();
            }
            catch (ITAException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (dp != null)
                {
                    dp.CloseConnection();
                    dp.Dispose();
                    dp = null;
                }
            }
		}

        /// <summary>
        /// 重定向url
        /// </summary>
        /// <param name="strRedirectUrl">重定向Url</param>
        private void RedirectUrl(string strRedirectUrl)
        {
            //因为此wnd的Url地址重定向时，会导致路径出现问题(例如css文件路径问题)
            //所以解决的办法是重定向到Script时，必须设置当前top.window.location.href的url
            //这样才不会出现出错

            strRedirectUrl = strRedirectUrl.Replace("'", "\\'");

            // Because single quotes were escaped just above, the URL stays inside the quoted
            // JavaScript string. The response is then ended so nothing follows the script.
            string strRedirect = "<html><body><script language='javascript'>top.window.location.href='" + strRedirectUrl + "';</script></body></html>";

            Response.Write(strRedirect);
            Response.Flush();
            Response.Close();
        }
		

		/// <summary>
		/// 返回附件Id，如果没找到，则返回-1
		/// </summary>
		/// <returns></returns>
		private long GetFileId()
		{
			// Returns the id for any value that Common.IsNumeric accepts, and -1 otherwise.
			string strProduct = "attachmentid";
			if (Common.IsNumeric(Request.QueryString[strProduct]))
			{
				return Convert.ToInt64(Request.QueryString[strProduct]);
			}
			else
			{
				return -1;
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
