/*
 * Builds and follows URLs of the current ASP.NET request through HttpContext.Current, so every
 * method needs an active request. GetPerfixUrl finds the request URL up to the application path,
 * GetAbsoluteUrlWithParameter cuts that off to get the page address, and the Redirect overloads
 * attach that address, or a given one, to the target as an encoded BackUrl value through
 * AddBackUrlInfo. GetBackUrl later turns that value back into an application-rooted path for Back,
 * and the error-page methods reach Error.aspx the same way. Response.Redirect(string) ends the
 * current response, so code after a redirect call does not run.
 */
using System;
using System.Web;

namespace Dynamsoft.ITA.Framework
{
	public class UrlHelper
	{
		public UrlHelper()
		{
		}

		public static string GetFullUrl()
		{
			String strAbsUrl = HttpContext.Current.Request.Url.ToString();
			return strAbsUrl;
		}

		public static string GetPerfixUrl()
		{
			String strAbsUrl = HttpContext.Current.Request.Url.ToString().ToLower();
			String strPathName = GetApplicationPath().ToLower();
			String strAuthority = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority).ToLower();
			String strPerfixPath = strAbsUrl.Substring(0, strAbsUrl.IndexOf(strPathName, strAuthority.Length) + strPathName.Length);

			return strPerfixPath;
		}

		//@returns: http://server:port + application
		public static string GetFullApplicationPath()
		{
			// Uri.GetLeftPart omits a default port, and a root application adds no path.
			String strServerUrl = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority);
			String strPath = HttpContext.Current.Request.ApplicationPath;
			//为根目录
			if (strPath == null || strPath == "/")
			{
				return strServerUrl;
			}
			else
			{
				return strServerUrl + strPath;
			}
		}

		public static string GetApplicationPath()
		{
			// Root gives "" rather than "/", so callers can write GetApplicationPath() + "/" +
			// page without a doubled slash.
			String strPath = HttpContext.Current.Request.ApplicationPath;
			//为根目录
			if (strPath == null || strPath == "/")
			{
				return "";
			}
			else
			{
				return strPath;
			}
		}

		/// <summary>
		/// 返回当前页面地址去除参数
		/// </summary>
		/// <returns></returns>
		public static string GetAbsoluteUrlWithoutParameter()
		{
			//绝对地址 xxx.aspx?permissionName1=subject1&permissionName2=AddUsers
			string strUrlWithoutParameter = GetAbsoluteUrlWithParameter();
			//xxx.aspx
			if (strUrlWithoutParameter.LastIndexOf("?") > 0)
			{
				// Cuts at the last '?', so "Pages/A.aspx?x=1" becomes "Pages/A.aspx".
				strUrlWithoutParameter = strUrlWithoutParameter.Substring(0, strUrlWithoutParameter.LastIndexOf("?"));
			}

			return strUrlWithoutParameter;
		}

		/// <summary>
		/// 返回相对地址 无Server、port、application部分
		/// </summary>
		/// <returns></returns>
		public static string GetAbsoluteUrlWithParameter()
		{
			String strAbsUrl = HttpContext.Current.Request.Url.ToString();
			string strPerfixUrl = GetPerfixUrl();
			// The extra 1 skips the slash after the prefix, so the example URL above gives
			// "Pages/A.aspx?x=1".
			int iLength = strPerfixUrl.Length + 1; //增加“/”
			string strAbsoluteUrl = strAbsUrl.Substring(iLength);

			return strAbsoluteUrl;
		}

		public static void Redirect(String strUrl, bool isNeedBack)
		{
			if (isNeedBack)
			{
				// Line breaks in the target, such as in an error message, become <BR> before the
				// BackUrl is added.
				strUrl = strUrl.Replace("\r\n", "<BR>");
                //abs
                string strCurAbsoluteUrl = GetAbsoluteUrlWithParameter();
                // Removes the current page's own BackUrl so back links do not nest:
                // "A.aspx?x=1&BackUrl=B.aspx" becomes "A.aspx?x=1&" and then "A.aspx?x=1", while
                // "A.aspx?BackUrl=B.aspx" leaves "A.aspx?", whose '?' AddBackUrlInfo drops.
                if (strCurAbsoluteUrl.IndexOf("BackUrl") > 0)
				{
                    strCurAbsoluteUrl = strCurAbsoluteUrl.Substring(0, strCurAbsoluteUrl.IndexOf("BackUrl"));
                    if (strCurAbsoluteUrl.IndexOf("&") > 0)
					{
						//去掉最后一个字符
                        strCurAbsoluteUrl = strCurAbsoluteUrl.Substring(0, strCurAbsoluteUrl.Length - 1);
					}
				}

                string strRedirectUrl = AddBackUrlInfo(strUrl, strCurAbsoluteUrl);
				HttpContext.Current.Response.Redirect(GetApplicationPath() + "/" + strRedirectUrl);
			}
			else
			{
                HttpContext.Current.Response.Redirect(GetApplicationPath() + "/" + strUrl);
			}
		}

		public static void Redirect(String strUrl, string strBackUrl)
		{
			// Same flow as the bool overload with the given address in place of the current page;
			// an empty string redirects with no BackUrl.
			if (strBackUrl != string.Empty)
			{
				strUrl = strUrl.Replace("\r\n", "<BR>");

				string strCurAbsoluteUrl = strBackUrl;
				if (strCurAbsoluteUrl.IndexOf("BackUrl") > 0)
				{
					strCurAbsoluteUrl = strCurAbsoluteUrl.Substring(0, strCurAbsoluteUrl.IndexOf("BackUrl"));
					if (strCurAbsoluteUrl.IndexOf("&") > 0)
					{
						//去掉最后一个字符
						strCurAbsoluteUrl = strCurAbsoluteUrl.Substring(0, strCurAbsoluteUrl.Length - 1);
					}
				}

                string strRedirectUrl = AddBackUrlInfo(strUrl, strCurAbsoluteUrl);
				HttpContext.Current.Response.Redirect(GetApplicationPath() + "/" + strRedirectUrl);
			}
			else
			{
				HttpContext.Current.Response.Redirect(GetApplicationPath() + "/" + strUrl);
			}
		}

        public static void Redirect(String strUrl)
        {
            Redirect(strUrl, false);
        }

        public static void Back()
        {
            HttpContext.Current.Response.Redirect(GetBackUrl());
        }

		public static string GetBackUrl()
		{
			string strBackUrl = "";
			// A BackUrl of "A.aspx%3fx%3d1" is decoded, stripped of leading '/' or '\', and gives
			// "/ita/A.aspx?x=1", or "/A.aspx?x=1" at the root; without the parameter the result is
			// "".
			if (HttpContext.Current.Request.QueryString["BackUrl"] != null && HttpContext.Current.Request.QueryString["BackUrl"].ToString() != "")
			{
				string strEncodedBackUrl = HttpContext.Current.Request.QueryString["BackUrl"].ToString();
				string strDecodedBackUrl = UrlHelper.Decode(strEncodedBackUrl).TrimStart('/', '\\');
				strBackUrl = GetApplicationPath() + "/" + strDecodedBackUrl;
			}
			return strBackUrl;
		}

		public static void RedirectHomeErrorPage(string strErrorMessage)
		{
			RedirectErrorPage(strErrorMessage, true);
		}
		public static void RedirectHomeErrorPage(string strErrorMessage, string strBackUrl)
		{
			RedirectErrorPage(strErrorMessage, strBackUrl, true);
		}
		public static void RedirectErrorPage(string strErrorMessage)
		{
			RedirectErrorPage(strErrorMessage, false);
		}
		public static void RedirectErrorPage(string strErrorMessage, string strBackUrl)
		{
			RedirectErrorPage(strErrorMessage, strBackUrl, false);
		}
		public static void RedirectErrorPage(string strErrorMessage, bool isHomePage)
		{
			// isHomePage is written as "True" or "False", and the message is URL-encoded so its
			// own & or = cannot split the query; Redirect(url, true) makes the current page the
			// BackUrl.
			String strUrl = "Error.aspx?IsFromHome=" + isHomePage + "&ErrorMessage=" + UrlHelper.Encode(strErrorMessage);

			Redirect(strUrl, true);
		}
		public static void RedirectErrorPage(string strErrorMessage, string strBackUrl, bool isHomePage)
		{
			// Unlike the Redirect overloads, the given back address is attached as is, without
			// removing a BackUrl it may hold.
			string strUrl = "Error.aspx?IsFromHome=" + isHomePage + "&ErrorMessage=" + UrlHelper.Encode(strErrorMessage);

			strUrl = strUrl.Replace("\r\n", "<BR>");

            string strRedirectUrl = AddBackUrlInfo(strUrl, strBackUrl);
			HttpContext.Current.Response.Redirect(GetApplicationPath() + "/" + strRedirectUrl);
		}
		public static void RedirectFriendlyErrorPage(string strErrorMessage, string strBackUrl, string strHelpLinkUrl, bool isHomePage)
		{
			// The help link travels in the HereLink parameter, URL-encoded like the message.
			string strUrl = "Error.aspx?IsFromHome=" + isHomePage + "&ErrorMessage=" + UrlHelper.Encode(strErrorMessage) + "&HereLink=" + UrlHelper.Encode(strHelpLinkUrl);

			strUrl = strUrl.Replace("\r\n", "<BR>");

            string strRedirectUrl = AddBackUrlInfo(strUrl, strBackUrl);
			HttpContext.Current.Response.Redirect(GetApplicationPath() + "/" + strRedirectUrl);
		}

		public static string GetParameter(string strParameterName)
		{
			// A missing parameter gives "" rather than null.
			if (HttpContext.Current.Request.QueryString[strParameterName] != null)
				return HttpContext.Current.Request.QueryString[strParameterName].ToString();
			else
				return "";
		}

		public static string Encode(string strUrl)
		{
			strUrl = HttpUtility.UrlEncode(strUrl);
			return strUrl;
		}

		public static string Decode(string strUrl)
		{
			strUrl = HttpUtility.UrlDecode(strUrl);
			return strUrl;
		}

		public static string HtmlEncode(string strText)
		{
			// type in <a>xxx</a>yyy, and the text will display on webpage as it is "<a>xxx</a>yyy"
			strText = HttpUtility.HtmlEncode(strText);
			return strText;
		}

		public static string UrlDecode(string strText)
		{
			return System.Web.HttpUtility.HtmlEncode(strText);
		}

		//输入为绝对地址或相对地址均可
		private static string AddBackUrlInfo(string strRedirectUrl, string strBackUrl)
		{
			//如果当前路径以?结尾,去掉地址?
			if (strBackUrl.IndexOf("?") > 0 && strBackUrl.IndexOf("?") == (strBackUrl.Length - 1))
				strBackUrl = strBackUrl.Substring(0, strBackUrl.Length - 1);

			// Three cases: a target with '?' and '=' gets "&BackUrl=...", e.g. "Edit.aspx?Id=5"
			// and back "A.aspx?x=1" give "Edit.aspx?Id=5&BackUrl=A.aspx%3fx%3d1"; a target with
			// '?' but no '=' gets the value right after it; any other target gets "?BackUrl=...".
			// The joined string is then passed through UrlPathEncode.
			String strRedirectUrlWithBackUrl = "";
			string strBackUrlInfo = "BackUrl=" + Encode(strBackUrl);
			if (strRedirectUrl.IndexOf("?") > 0)
			{ // already has ?
				if (strRedirectUrl.IndexOf("=") > 0)
				{ // already has parameter=
					strRedirectUrlWithBackUrl = System.Web.HttpUtility.UrlPathEncode(strRedirectUrl + "&" + strBackUrlInfo);
				}
				else
				{
					strRedirectUrlWithBackUrl = System.Web.HttpUtility.UrlPathEncode(strRedirectUrl + strBackUrlInfo);
				}
			}
			else
			{
				strRedirectUrlWithBackUrl = System.Web.HttpUtility.UrlPathEncode(strRedirectUrl + "?" + strBackUrlInfo);
			}
			return strRedirectUrlWithBackUrl;
		}
	}
}
