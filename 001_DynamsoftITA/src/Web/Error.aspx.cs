/*
 * Shows an error message passed in the query string. Flags in the query string hide the return
 * button or mark the page as opened from the home frame. A HereLink value turns the text "click
 * here." into a link, but only when it is relative or an absolute http/https URL. The return
 * button either points the home content frame at the back URL by script or goes back through
 * UrlHelper.
 */
using System;
using System.Security.Principal;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Dec 30, 2005
	/// 
	/// Error
	/// </summary>
	//UserManage-Error
	public class Error : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage ;
		protected System.Web.UI.WebControls.LinkButton btnReturn;
		protected bool isHomePage;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if( Request.QueryString["ErrorMessage"] != null )
			{                
				// Decoding before encoding keeps an already-encoded message such as &lt;b&gt; from
				// showing as &amp;lt;b&amp;gt;, while raw markup is still escaped.
				lblErrMessage.Text= HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(Request.QueryString["ErrorMessage"].ToString()));
			}
			if( Request.QueryString["HasReturn"] != null && Request.QueryString["HasReturn"].ToString() == "0")
			{             
				btnReturn.Visible = false;
			}
			// String.Compare here is case-sensitive, so only the exact value True sets the flag.
			if( Request.QueryString["IsFromHome"] != null && String.Compare(Request.QueryString["IsFromHome"], "True") == 0)
			{             
				isHomePage = true;
			}

			if( Request.QueryString["HereLink"] != null && IsWebLink(Request.QueryString["HereLink"].ToString()))			
			{
				// Only the exact phrase "click here." is replaced; the link is attribute-encoded
				// before it goes into the href.
				lblErrMessage.Text = lblErrMessage.Text.Replace("click here.", "click <a href='" + HttpUtility.HtmlAttributeEncode(Request.QueryString["HereLink"].ToString()) + "' target='_top'>here</a>.");
			}
		}

		private static bool IsWebLink(string strLink)
		{
			// A scheme can only appear before the first '/', '?' or '#'. If that head has no
			// colon, the value is treated as a relative link and accepted. For example, a/b:c
			// passes as relative, while javascript:x has a colon in its head and fails the
			// http/https check.
			int iEnd = strLink.IndexOfAny(new char[] { '/', '?', '#' });
			string strHead = iEnd < 0 ? strLink : strLink.Substring(0, iEnd);
			if (strHead.IndexOf(':') < 0)
			{
				return true;
			}
			Uri objUri;
			return Uri.TryCreate(strLink.Trim(), UriKind.Absolute, out objUri)
				&& (objUri.Scheme == Uri.UriSchemeHttp || objUri.Scheme == Uri.UriSchemeHttps);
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
			this.btnReturn.Click += new System.EventHandler(this.btnReturn_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnReturn_Click(object sender, System.EventArgs e)
		{		
			if( Request.QueryString["IsFromHome"] != null && String.Compare(Request.QueryString["IsFromHome"], "True") == 0)
			{             
				// Backslashes are escaped first so the later escapes are not doubled. Quotes and
				// "</" are escaped so the URL stays inside the single-quoted script string and
				// cannot close the script tag.
				string strRedirect = UrlHelper.GetBackUrl().Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("</", "<\\/");
				string strScript = "<script language='javascript'>top.HomeRightFrame.HomeContentFrame.location.href='" + strRedirect + "'</script>";
				Response.Write(strScript);
			}
			else
			{
				UrlHelper.Back();
			}
		}


	}//end class
}//end namespace
