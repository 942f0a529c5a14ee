/*
 * Base page for the home area that writes inline scripts into the response to drive a tree control
 * in another frame of the top window. HomeInit runs once per visit for a signed-in user. It
 * reloads that user, records the current URL with its query as the last tree path, and stores the
 * user back as the current user. It then emits a script that retries every 500 ms until the tree
 * frame can select the requested node. RefreshTreeAndRedirect and InitHelpLink write similar
 * scripts, and EncodeJsString escapes values placed inside single-quoted script literals.
 */
using System;
using System.Web;
using System.Web.UI;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for BasePage.
	/// </summary>
	public class HomeBasePage : System.Web.UI.Page
	{
		/// <summary>
		/// Set by HomeInit to the current absolute URL without its query string, and read by
		/// CompareUrl. It stays null unless HomeInit has run on a non-postback request with a
		/// signed-in user.
		/// </summary>
		private string strRequestUrlWithoutParameter;

		public HomeBasePage()
		{
			
		}
		
		/// <summary>
		/// refresh tree view node according to the page parameter.
		/// </summary>
		/// <param name="objHomeTreeParameter"></param>
		protected void HomeInit(HomeTreeParameter objHomeTreeParameter)
		{
			// Skipped on postbacks and for anonymous requests, so the last-path update and the
			// node-select script happen only on the first request of a page visit.
			if (!this.IsPostBack && AccountController.GetCurrentUser() != null)
			{
				DbProvider dbProvider = null;
				try
				{
					dbProvider = new DbProvider();
					// Builds a fresh user from the database by the session user's id, so
					// SetLastTreePath acts on that object, which then replaces the stored current
					// user.
					User objUser = new Dynamsoft.ITA.Business.User( AccountController.GetCurrentUser().GetUserId() , dbProvider);
					// The application path plus a trailing slash is passed to the tree's select
					// call as the page URL argument.
					string strOpenPageUrl = Dynamsoft.ITA.Framework.UrlHelper.GetApplicationPath() + "/";
				
					strRequestUrlWithoutParameter = Dynamsoft.ITA.Framework.UrlHelper.GetAbsoluteUrlWithoutParameter();
                
					string strNodeId = EncodeJsString(objHomeTreeParameter.GetNodeId());

					objUser.SetLastTreePath(Dynamsoft.ITA.Framework.UrlHelper.GetAbsoluteUrlWithParameter());

					AccountController.SetCurrentUser( objUser );

					// jsRun needs ChickTreeNodeByNodeId to exist and CheckNodeIsExist to return
					// true. If either check fails, it reschedules itself after 500 ms, so it keeps
					// retrying until the tree frame has loaded the node. Any script error ends the
					// retries without a message.
					string strJs =	"<script language='javascript'>" + 
						"  var jsRun=function()" +
						"\t\t{" +
						"\t\t\t\t\t\t\ttry" +
						"\t\t\t\t\t\t{" +
						"\t\t\t\t\t\t\tif(typeof(top.HomeLeftFrame.HomeTreeFrame.ChickTreeNodeByNodeId) == 'function'){" +
						"\t\t\t\t\tvar tag = top.HomeLeftFrame.HomeTreeFrame.CheckNodeIsExist('" + strNodeId + "');" +
						"\t\t\t\t\t\t\t\t\t\t\t\tif(tag == true)" +
						"\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t{" +
						"\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\ttop.HomeLeftFrame.HomeTreeFrame.ChickTreeNodeByNodeId('" + strNodeId + "','1','1','" + strOpenPageUrl + "','Home');" +
						"\t\t\t\t\t}" +
						"\t\t\t\t\t\t\t\t\telse" +
						"\t\t\t\t\t\t\t\t{" +
						"\t\t\t\t\t\t\t\t\t\twindow.setTimeout(jsRun,500); " +
						"\t\t\t\t}" +
						"\t\t\t\t\t\t\t\t}" +
						"\t\t\t\t\t\t\t\t\telse{" +
						"\t\t\t\t\t\t\t\t\twindow.setTimeout(jsRun,500); " +
						"\t\t\t}" +
						"\t\t\t\t\t\t\t\t}" +
						"\t\t\t\t\t\t\t\t\tcatch(ex)" +
						"\t\t\t\t\t\t\t{" +
						"\t\t\t\t\t\t\t\t\t}" +
						"\t\t\t\t\t\t\t\t};" +
						"\t\t\t\t\t\t\t\t\tjsRun();" +
						"\t\t\t\t\t\t\t</script>" +
						"\t\t\t\t\t\t";

					Response.Write( strJs );
				}
				catch(Exception e)
				{
					e.Message.ToLower();
				}
				finally
				{
					// Runs whether or not loading the user or writing the script failed, so the
					// connection is closed on every path.
					if(dbProvider != null)
					{
						dbProvider.CloseConnection();
					}
				}
			}
		}

		/// <summary>
		/// Determine whether the url is valid or not.
		/// </summary>
		/// <param name="strCompareUrl">the url to determine</param>
		/// <returns></returns>
		private bool CompareUrl(string strCompareUrl)
		{
			// Compares case-insensitively, so ".../Home.aspx" and ".../home.aspx" match. If
			// HomeInit has not set the field, it only matches a null argument.
			string strCurrentUrl = this.strRequestUrlWithoutParameter;
			//compare two urls. Ignore case.
			if(String.Compare(strCurrentUrl, strCompareUrl, true) == 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Refresh tree and redirect.
		/// </summary>
		/// <param name="strUrl"></param>
		protected void RefreshTreeAndRedirect(string strUrl)
		{
			// Makes the URL relative to the application root; with application path "/app",
			// "Foo.aspx" becomes "/app/Foo.aspx".
			strUrl = UrlHelper.GetApplicationPath() + "/" + strUrl;
			// Unlike HomeInit, this script calls Refresh once with no retry, so the tree frame
			// must already be loaded.
			string	strJs = "<script language='javascript'>" + 
				"top.HomeLeftFrame.HomeTreeFrame.Refresh(" + "'" + EncodeJsString(strUrl) + "'" + ");" +
				"</script>";

			Response.Write( strJs );
		}

		/// <summary>
		/// Escapes a value for use inside a quoted JavaScript string in an inline script block.
		/// </summary>
		protected static string EncodeJsString(string value)
		{
			// Null becomes an empty string, so callers can concatenate the result directly.
			if (value == null)
			{
				return string.Empty;
			}

			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' ||
					c < 0x20 || c == '\u2028' || c == '\u2029')
				{
					sb.AppendFormat("\\u{0:x4}", (int)c);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Get the help url and write a script that puts the link into the 
		/// html control, the PageHeader user control will get the value
		/// </summary>
		protected void InitHelpLink()
		{
			// Uses false for the watch flag.
			InitHelpLink(false);
		}

		protected void InitHelpLink(bool isMyWatchPageAndStartWatch)
		{
			string helpLink = UICommon.GetHelpLink(true,isMyWatchPageAndStartWatch);

			// Polls every 500 ms until the heading frame contains the hidden field, then sets both
			// the field value and the help anchor's href to the same link.
			string strJs = "<script language='javascript'> var SetHelpLink=function(){ " +
				"\t\tif(top.heading.document.getElementById('ucPageHeader_txtPageHeader_LinkHelp') != null) " +
				"\t\t{ " +
				"\t\t\ttop.heading.document.getElementById('ucPageHeader_txtPageHeader_LinkHelp').value='" + helpLink + "'; " +
				"\t\t\ttop.heading.document.getElementById('PageHeader_HelpLink').href='" + helpLink + "'; " +
				"\t\t} " +
				"\t\telse" +
				"\t\t{" +
				"\t\t\twindow.setTimeout(SetHelpLink,500); " +
				"\t\t} " +
				"\t}; " +
				"\tSetHelpLink(); </script>";
			Response.Write(strJs);
		}
	}
}
