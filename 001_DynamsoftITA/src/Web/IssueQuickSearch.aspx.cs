/*
 * Takes an IssueId from the query string, checks that a user is logged in and that the id is a
 * positive 64-bit integer, then redirects to that issue's info page. Any failure redirects to the
 * home error page with an HTML-encoded message and a return path.
 */
using System;
using System.Web;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for IssueQuickSearch.
	/// </summary>
	public class IssueQuickSearch : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			long iIssueId = 0;
			EnumFlag enumFlag = EnumFlag.Init;
			string sErrorMessage = "";
			// Read before the try block so the failure path can pick a return path even when the
			// login check throws.
			User currentUser = AccountController.GetCurrentUser();
			IssueGridParameter objIssueGridParam;
			string sIssueId;
			try
			{
				if (currentUser == null)
				{
					throw new ITAException(EnumITAException.enumUserNotLogin);
				}
				objIssueGridParam = new IssueGridParameter();
				objIssueGridParam.Reset();
				sIssueId = Request.QueryString["IssueId"];
				try
				{
					// Convert.ToInt64 returns 0 for a null string, so a missing IssueId falls
					// through to the check below; text such as "12a" throws and is reported as a
					// format error.
					iIssueId = Convert.ToInt64(sIssueId);
				}
				catch
				{
					throw new ITAException(EnumITAException.enumIssueIdFormatError);
				}
				if (iIssueId <= 0)
				{
					throw new ITAException(EnumITAException.enumIssueIdFormatError);
				}
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException objECCException)
			{
				enumFlag = EnumFlag.ITAException;
				sErrorMessage = HttpUtility.HtmlEncode("Error: " + objECCException.Message);
			}
			catch (Exception objException)
			{
				enumFlag = EnumFlag.SystemException;
				sErrorMessage = HttpUtility.HtmlEncode("Error: " + objException.Message);
			}
			if (enumFlag == EnumFlag.Success)
			{
				UrlHelper.Redirect("Issue/IssueInfo.aspx?IssueId=" + iIssueId);
			}
			else
			{
				string sReferer = null;
				// Anonymous users return to the login page; logged-in users return to their last
				// tree path.
				if (currentUser == null)
				{
					sReferer = UrlHelper.GetApplicationPath() + "/Login.aspx";
				}
				else
				{
					sReferer = currentUser.GetLastTreePath();
				}
				UrlHelper.RedirectHomeErrorPage(sErrorMessage, sReferer);
			}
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
	}
}
