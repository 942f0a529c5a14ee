/*
 * Confirmation page for deleting one of the user's favorites, identified by the FavoriteId query
 * parameter. Page_Load parses the id on every request, postbacks included, so the button handlers
 * read the id it stored. It then shows a prompt naming the favorite. Yes deletes the favorite and
 * returns to the favorites list through the base page's RefreshTreeAndRedirect; No returns with a
 * plain redirect. Each database step opens its own DbProvider and closes it in finally.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	public class MyFavoriteRemove : HomeBasePage
	{
		private string ERRORDELETEMESSAGEPREFIX = "Error deleting favorite ";
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;

		protected System.Web.UI.WebControls.Label lblPageTitle;
		private string ERRORPREFIX = "Error: ";
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;

		/// <summary>
		/// Set by Page_Load before either button handler runs, since Load fires before postback
		/// events.
		/// </summary>
		private int iFavoriteId = 0;



		private void Page_Load(object sender, System.EventArgs e)
		{
			// int.Parse throws if FavoriteId is missing or not an integer, and nothing in this
			// method catches it.
			iFavoriteId = int.Parse(UrlHelper.GetParameter("FavoriteId"));
			InitHelpLink();
			initLable();
		}

		private void initLable()
		{

			DbProvider objDbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				objDbProvider = new DbProvider();
				MyFavorite iMyFavorite = new MyFavorite(iFavoriteId, objDbProvider);
				// The whole sentence, name included, is HTML-encoded before it goes into the
				// label.
				lblComfirm.Text = HttpUtility.HtmlEncode("Delete the favorite \"" + iMyFavorite.GetName() + "\" from my favorites?");
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException objECCException)
			{
				lblComfirm.Text = ERRORPREFIX + objECCException.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../images/errorIcon.gif";
				enumFlag = EnumFlag.ITAException;
				if (objECCException.GetExceptionEnum() == EnumITAException.enumFavoritesNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception objException)
			{
				lblComfirm.Text = ERRORPREFIX + objException.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				// Every failure kind ends in the same redirect to the favorites list, so only
				// success leaves the page showing the prompt.
				if (enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectHomeErrorPage(lblComfirm.Text, "MyFavorites/MyFavoriteList.aspx");
				}
				else if (enumFlag == EnumFlag.ITAException)
				{
					UrlHelper.RedirectHomeErrorPage(lblComfirm.Text, "MyFavorites/MyFavoriteList.aspx");
				}
				else if (enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectHomeErrorPage(lblComfirm.Text, "MyFavorites/MyFavoriteList.aspx");
				}
			}
		}


		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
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
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnYes_Click(object sender, System.EventArgs e)
		{

			DbProvider objDbProvider = null;
			string iFavoriteName = "";
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				objDbProvider = new DbProvider();
				MyFavorite iMyFavorite = new MyFavorite(iFavoriteId, objDbProvider);
				// The name is read before Delete so a failure message can quote it.
				iFavoriteName = iMyFavorite.GetName();
				iMyFavorite.Delete();
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException objECCException)
			{
				lblComfirm.Text = ERRORDELETEMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(iFavoriteName) + "\": " + objECCException.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../images/errorIcon.gif";
				enumFlag = EnumFlag.ITAException;
				if (objECCException.GetExceptionEnum() == EnumITAException.enumFavoritesNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception objException)
			{
				// This message starts with the plain error prefix and does not include the
				// favorite's name.
				lblComfirm.Text = ERRORPREFIX + objException.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				// A plain ITAException that is not "not exist" does not redirect; the page stays
				// on its error view with a Return button.
				if (enumFlag == EnumFlag.Success)
				{
					// Success goes through the base page's RefreshTreeAndRedirect, whereas No uses
					// a plain redirect.
					RefreshTreeAndRedirect("MyFavorites/MyFavoriteList.aspx");
				}
				else if (enumFlag == EnumFlag.SystemException ||
					enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectHomeErrorPage(lblComfirm.Text, "MyFavorites/MyFavoriteList.aspx");
				}
			}
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("MyFavorites/MyFavoriteList.aspx");
		}

	}
}
