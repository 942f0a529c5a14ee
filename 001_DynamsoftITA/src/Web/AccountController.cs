/*
 * Handles sign-in state for the web app. Login loads the user, weighs active and admin status
 * against license checks, then stores the User in session, writes remember-me and encrypted
 * user-name cookies, issues the Forms authentication cookie and picks a landing URL.
 * AutoLoginByUserName reuses Login without a password when the cookies show the user chose to be
 * remembered, and LogOut clears the session and the auth cookie and can also reset the saved
 * cookies. The static helpers read and write the session slots and cookies that other pages share.
 * Every cookie is written through AddCookie, whose ';' escaping the cookie getters reverse.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	public class AccountController
	{

		/// <summary>
		/// Session key holding the logged-in User object; GetCurrentUser, GetCurrentUserId,
		/// SetCurrentUser and LogOut all use it.
		/// </summary>
		private const string Account_Key = "_User_";
		private const string Screen_Width = "_ScreenWidth_";
		private const string AccountID_Key = "_UserId_";
		/// <summary>
		/// Session key for a "True"/"False" string that each successful login sets to "True" and
		/// ClearEnterHomeFirstTimeWhenLoginInfo sets to "False".
		/// </summary>
		private const string Account_EnterHomeFirstTimeWhenLogin = "_UserEnterHomeFirstTimeWhenLogin_";

		private const string URL_Login = "~/Login.aspx";
		private const string URL_DefaultRedirect = "~/Home.aspx";

		/// <summary>
		/// Cookie name for the encrypted user name. ProtectUserName also puts it in the ticket's
		/// UserData, and GetUserNameFromCookie accepts only tickets carrying it.
		/// </summary>
		private const string USER_NAME = "_UNTTAA_";
		/// <summary>
		/// Remember-me cookie values; AutoLoginByUserName compares the cookie with BOOL_TRUE
		/// exactly.
		/// </summary>
		protected const string BOOL_TRUE = "TRUE";
		private const string BOOL_FALSE = "FALSE";

		private const string USER_REMEMBER = "_RMTTAA_";
		private const string THE_LAST_ISSUE_LIST_PAGE = "_LPIILTTA_";
		/// <summary>
		/// Login compares the end of the Forms redirect URL with this value; a match sends the user
		/// to URL_DefaultRedirect instead.
		/// </summary>
		private const string URL_Default = "default.aspx";

		private Dynamsoft.ITA.Framework.DbProvider m_objDbProvider = null;
		private const string ORGANIZATION_Key = "_OGMLITSE_";

		/// <summary>
		/// Each value is a day count added to the current time for cookie and ticket expiry; for
		/// example, OneMonth makes a cookie expire 30 days from now.
		/// </summary>
		public enum enumDays : int { OneDay = 1, OneWeek = 7, OneMonth = 30, OneYear = 365 };
		private const string LEFT_FRAME_WIDTH_Key = "_ITA_FrameSeperator_";

		public AccountController(Dynamsoft.ITA.Framework.DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		public static void StoreOrganizationInCookies(string strOrganizationIdOrEmail)
		{
			AccountController.AddCookie(ORGANIZATION_Key, strOrganizationIdOrEmail, enumDays.OneMonth);
		}
		public static void SetScreenWidth(int iScreenWidth)
		{
			HttpContext.Current.Session[Screen_Width] = iScreenWidth;
		}
		/// <summary>
		/// Falls back to 1024 when SetScreenWidth has not stored a width in this session.
		/// </summary>
		public static int GetScreenWidth()
		{
			if (HttpContext.Current.Session[Screen_Width] != null)
			{
				return Convert.ToInt32(HttpContext.Current.Session[Screen_Width]);
			}
			else
			{
				return 1024;
			}
		}

		/// <summary>
		/// Returns null when no user is in session or the session value can't be cast; the
		/// exception is swallowed.
		/// </summary>
		public static Dynamsoft.ITA.Business.User GetCurrentUser()
		{
			Dynamsoft.ITA.Business.User loginUser = null;

			try
			{
				if (HttpContext.Current.Session[Account_Key] != null)
				{
					loginUser = (Dynamsoft.ITA.Business.User)HttpContext.Current.Session[Account_Key];
				}
			}
			catch { }

			return loginUser;
		}

		/// <summary>
		/// Only the exact string "True" counts; a missing value, "False" or any failure while
		/// reading yields false.
		/// </summary>
		public static bool GetIsEnterHomeFirstTimeWhenLogin()
		{
			try
			{
				if (HttpContext.Current.Session[Account_EnterHomeFirstTimeWhenLogin] != null)
				{
					string strFlag = HttpContext.Current.Session[Account_EnterHomeFirstTimeWhenLogin] as string;
					if (strFlag == "True")
					{
						return true;
					}
				}
				
			}
			catch { 
			
			}
			return false;
		}
		public static void ClearEnterHomeFirstTimeWhenLoginInfo()
		{
			try
			{
				HttpContext.Current.Session[Account_EnterHomeFirstTimeWhenLogin] = "False";
			}
			catch (Exception exp)
			{
				string strTmp = exp.Message;
			}
		}
		/// <summary>
		/// Returns 0 when nobody is logged in or reading the session fails.
		/// </summary>
		public static int GetCurrentUserId()
		{
			int id = 0;

			try
			{
				if (HttpContext.Current.Session[Account_Key] != null)
				{
					id = ((Dynamsoft.ITA.Business.User)HttpContext.Current.Session[Account_Key]).GetUserId();
				}
			}
			catch { }

			return id;
		}

		public static void SetCurrentUser(Dynamsoft.ITA.Business.User objUser)
		{
			HttpContext.Current.Session[Account_Key] = objUser;
		}

		/// <summary>
		/// With isAutoLogin the User is built from the name alone and the password is ignored.
		/// Failures are reported by throwing ITAException, and on success the returned URL is the
		/// page to open next.
		/// </summary>
		public string Login(string userName, string password, bool isRememberMeNextTime, bool isAutoLogin)
		{
			string retUrl = null;

			Dynamsoft.ITA.Business.User loginUser = null;

			try
			{
				if (isAutoLogin)
				{
					loginUser = new Dynamsoft.ITA.Business.User(userName, m_objDbProvider);
				}
				else
				{
					loginUser = new Dynamsoft.ITA.Business.User(userName, password, m_objDbProvider);
				}
			}
			catch (ITAException exp)
			{
				if (exp.GetExceptionEnum() == EnumITAException.enumUserNotExist)
				{
					throw new ITAException(EnumITAException.enumUserNameOrPasswordInvalidAtLogin); 
				}
			}

			if (loginUser != null)
			{
				if (!loginUser.GetIsActive() && !loginUser.GetIsAdmin())
				{
					throw new ITAException(EnumITAException.enumUserInActiveLoginFail);
				}
				else if (!loginUser.GetIsActive() && loginUser.GetIsAdmin())
				{
					try
					{
						Dynamsoft.ITA.Business.Licenses licenses = new Licenses(m_objDbProvider);
						licenses.CheckLicenses();
						if (!loginUser.GetIsActive())
						{
							throw new ITAException(EnumITAException.enumUserInActiveLoginFail);
						}
					}
					catch (ITAException exp)
					{
						if (exp.GetExceptionEnum() == EnumITAException.enumLicenseCountError)
						{
							// Reactivates the admin in this User object before storing it, then
							// repeats the same session, cookie and redirect steps as the active
							// branch.
							loginUser.SetUserIsActive(true);
							AccountController.SetCurrentUser(loginUser);
							HttpContext.Current.Session[Account_EnterHomeFirstTimeWhenLogin] = "True";
							AccountController.AddCookie(USER_NAME, AccountController.ProtectUserName(loginUser.GetUserName()), enumDays.OneMonth);
							if (isRememberMeNextTime)
							{
								AccountController.AddCookie(USER_REMEMBER, BOOL_TRUE, enumDays.OneMonth);
							}
							else
							{
								AccountController.AddCookie(USER_REMEMBER, BOOL_FALSE, enumDays.OneMonth);
							}
							// A return URL ending in default.aspx is replaced by Home.aspx; any
							// other return URL is kept. The auth cookie is non-persistent in both
							// cases.
							if (FormsAuthentication.GetRedirectUrl(userName, false).EndsWith(URL_Default))
							{
								FormsAuthentication.SetAuthCookie(userName, false);
								retUrl = URL_DefaultRedirect;
							}
							else
							{
								FormsAuthentication.SetAuthCookie(userName, false);
								retUrl = FormsAuthentication.GetRedirectUrl(userName, false);
							}

							// An admin whose GeneralConfiguration still reports a first login is
							// sent to the setup wizard, which overrides the URL chosen above.
							if (loginUser.GetIsAdmin())
							{
								GeneralConfiguration gc = new GeneralConfiguration(m_objDbProvider);
								if (gc.GetIsFirstLogin())
								{
									//Wizard.aspx
									retUrl = UrlHelper.GetApplicationPath() + "/Wizard.aspx";
								}
							}
							return retUrl;
						}
						else
						{
							throw exp;
						}
					}
				}
				else if (loginUser.GetIsActive())
				{
					// Admins skip the license check. For other users, a throwing CheckLicenses
					// leaves Login before any session or cookie is written.
					if (!loginUser.GetIsAdmin())
					{
						Dynamsoft.ITA.Business.Licenses licenses = new Licenses(m_objDbProvider);
						licenses.CheckLicenses();
					}
					AccountController.SetCurrentUser(loginUser);
					HttpContext.Current.Session[Account_EnterHomeFirstTimeWhenLogin] = "True";
					AccountController.AddCookie(USER_NAME, AccountController.ProtectUserName(loginUser.GetUserName()), enumDays.OneMonth);
					if (isRememberMeNextTime)
					{
						AccountController.AddCookie(USER_REMEMBER, BOOL_TRUE, enumDays.OneMonth);
					}
					else
					{
						AccountController.AddCookie(USER_REMEMBER, BOOL_FALSE, enumDays.OneMonth);
					}

					if (FormsAuthentication.GetRedirectUrl(userName, false).EndsWith(URL_Default))
					{
						FormsAuthentication.SetAuthCookie(userName, false);
						retUrl = URL_DefaultRedirect;
					}
					else
					{
						FormsAuthentication.SetAuthCookie(userName, false);
						retUrl = FormsAuthentication.GetRedirectUrl(userName, false);
					}

					if (loginUser.GetIsAdmin())
					{
						GeneralConfiguration gc = new GeneralConfiguration(m_objDbProvider);
						if (gc.GetIsFirstLogin())
						{
							//Wizard.aspx
							retUrl = UrlHelper.GetApplicationPath() + "/Wizard.aspx";
						}
					}

				}
			}
			else
			{
				throw new ITAException(EnumITAException.enumUserNameOrPasswordInvalidAtLogin);
			}
			return retUrl;
		}

		/// <summary>
		/// Logs in without a password only when the remember cookie is exactly "TRUE" and the
		/// decrypted cookie name matches userName case-sensitively; for example, a cookie for
		/// "alice" does not log in "Alice". Otherwise it returns null and leaves the session
		/// untouched.
		/// </summary>
		public string AutoLoginByUserName(string userName)
		{
			string retUrl = null;
			string strCookieUserName = GetUserNameFromCookie();
			if (GetIsRememberFromCookie() == BOOL_TRUE
				&& !String.IsNullOrEmpty(userName)
				&& strCookieUserName != null
				&& String.Equals(strCookieUserName, userName, StringComparison.Ordinal))
			{
				retUrl = this.Login(userName, "", true, true);
			}
			return retUrl;
		}

		/// <summary>
		/// With isForever the remember, user-name and organization cookies are also reset, so the
		/// next visit won't auto-login. The session is cleared last, then the browser is sent to
		/// Login.aspx with action=logout.
		/// </summary>
		public void LogOut(bool isForever)
		{
			Dynamsoft.ITA.Business.User loginUser = (Dynamsoft.ITA.Business.User)HttpContext.Current.Session[Account_Key];

			if (isForever)
			{
				ClearUserCookies();
			}
			ClearEnterHomeFirstTimeWhenLoginInfo();
			FormsAuthentication.SignOut();
			HttpContext.Current.Session[AccountController.Account_Key] = null;
			HttpContext.Current.Session[AccountController.AccountID_Key] = null;
			HttpContext.Current.Session[AccountController.ITADB_SESSION] = null;
			HttpContext.Current.Session.Clear();
			HttpContext.Current.Response.Redirect("Login.aspx?action=logout");
		}

		/// <summary>
		/// Semicolons in the value are swapped for the token #$#&amp;$, which the getters turn back
		/// into ';'. The cookie is scoped to the application path and expires the given number of
		/// days from now.
		/// </summary>
		private static void AddCookie(string name, string val, enumDays days)
		{
			val = val.Replace(";", "#$#&$");
			HttpCookie cookie = new HttpCookie(name, val);
			cookie.Expires = DateTime.Now.AddDays((int)days);
			cookie.Path = HttpContext.Current.Request.ApplicationPath;
			HttpContext.Current.Response.Cookies.Add(cookie);
		}

		/// <summary>
		/// Wraps the name in a persistent Forms ticket that is valid for one month and tagged with
		/// USER_NAME in UserData, then returns the encrypted string stored in the cookie.
		/// </summary>
		private static string ProtectUserName(string userName)
		{
			FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, userName, DateTime.Now, DateTime.Now.AddDays((int)enumDays.OneMonth), true, USER_NAME);
			return FormsAuthentication.Encrypt(ticket);
		}

		/// <summary>
		/// Overwrites rather than expires the cookies: the remember flag becomes FALSE and the name
		/// and organization become empty, each still with a one-month lifetime.
		/// </summary>
		public void ClearUserCookies()
		{
			AccountController.AddCookie(USER_REMEMBER, BOOL_FALSE, enumDays.OneMonth);
			AccountController.AddCookie(USER_NAME, "", enumDays.OneMonth);
			AccountController.AddCookie(ORGANIZATION_Key, "", enumDays.OneMonth);
		}

		/// <summary>
		/// Returns the name from an unexpired ticket that carries the USER_NAME marker. An empty
		/// cookie, as ClearUserCookies leaves it, returns an empty string. A missing cookie, or a
		/// value that fails to decrypt or check, returns null.
		/// </summary>
		public static string GetUserNameFromCookie()
		{
			HttpCookie cookie = HttpContext.Current.Request.Cookies[USER_NAME];
			if (cookie != null)
				if (cookie.Value != null)
				{
					string userName = cookie.Value;
					userName = userName.Replace("#$#&$", ";");
					if (userName.Length == 0)
						return userName;
					try
					{
						FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(userName);
						if (ticket != null && !ticket.Expired && ticket.UserData == USER_NAME)
							return ticket.Name;
					}
					catch { }
					return null;
				}
			return null;
		}

		/// <summary>
		/// Returns the stored organization id or email with semicolons restored, an empty string
		/// after ClearUserCookies, or null when there is no cookie.
		/// </summary>
		public static string GetOrganizationFromCookie()
		{
			HttpCookie cookie = HttpContext.Current.Request.Cookies[ORGANIZATION_Key];
			if (cookie != null)
				if (cookie.Value != null)
				{
					string strValue = cookie.Value;
					strValue = strValue.Replace("#$#&$", ";");
					return strValue;
				}
			return null;
		}

		/// <summary>
		/// Returns the raw flag string (BOOL_TRUE or BOOL_FALSE when written by this class), or
		/// null.
		/// </summary>
		public static string GetIsRememberFromCookie()
		{
			HttpCookie cookie = HttpContext.Current.Request.Cookies[USER_REMEMBER];
			if (cookie != null)
				if (cookie.Value != null)
					return cookie.Value;
			return null;
		}

		/// <summary>
		/// Returns "0" when the cookie is absent.
		/// </summary>
		public static string GetLeftFrameWidthFromCookie()
		{
			HttpCookie cookie = HttpContext.Current.Request.Cookies[LEFT_FRAME_WIDTH_Key];
			if (cookie != null)
				if (cookie.Value != null)
				{
					string strValue = cookie.Value;
					strValue = strValue.Replace("#$#&$", ";");
					return strValue;
				}
			return "0";
		}


		public static string GetBoolTrue()
		{
			return BOOL_TRUE;
		}

		/// <summary>
		/// Session key that LogOut clears along with the user keys.
		/// </summary>
		private static string ITADB_SESSION = "_ITADB_SESSION";
	}
}
