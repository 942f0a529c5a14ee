/*
 * Lets the user rename one saved favorite, named by the FavoriteId query parameter, while its
 * destination is shown read-only. The destination is reloaded on every request, but the name is
 * loaded only on the first request, so a postback keeps what the user typed. Saving checks that
 * the new name is not blank, stores it through MyFavorite.SetFavoriteInfo and, on success,
 * refreshes the tree and returns to the favorites list. A missing favorite or an unexpected error
 * sends the user to the home error page with the favorites list as the way back; other business
 * errors stay on this page.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for MyFavoriteRename.
	/// </summary>
	public class MyFavoriteRename : Dynamsoft.ITA.Web.HomeBasePage
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputText txtDestiny;
		protected System.Web.UI.HtmlControls.HtmlInputText txtFavoriteName;

		private int iFavoriteId;
		private string ERRORPREFIX="Error: ";
		private string ERROREDITMESSAGEPREFIX="Error editing favorite ";//Error editing favorite "{0}":{1}
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.lblErrMessage.Text="";
			// Browsers do not post back a disabled input, which is why initDestText fills it again
			// on every request rather than only on the first.
			txtDestiny.Attributes.Add("disabled","true");

			this.iFavoriteId=int.Parse(UrlHelper.GetParameter("FavoriteId"));//transfer parameter
			initDestText();
			if(!this.Page.IsPostBack)
			{	
				InitHelpLink();
				initNameText();				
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
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void initDestText()
		{			
			DbProvider objDbProvider=null;
			EnumFlag efRtn=EnumFlag.Init;
			try
			{
				objDbProvider=new DbProvider();
				MyFavorite objMyFavorite=new MyFavorite(this.iFavoriteId,objDbProvider);

				this.txtDestiny.Value=objMyFavorite.GetDestination();//Initialize destination
			}

			catch(ITAException ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				efRtn=EnumFlag.ITAException;
				// Here a missing favorite, query or project all count as not existing, while
				// initNameText reacts only to a missing favorite. Any other ITAException leaves
				// the message on the page without redirecting.
				if(ex.GetExceptionEnum()==EnumITAException.enumFavoritesNotExist||ex.GetExceptionEnum()==EnumITAException.enumQueryNotExist||ex.GetExceptionEnum()==EnumITAException.enumProjectNotExist)
				{
					efRtn=EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				efRtn=EnumFlag.SystemException;
			}			
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
				}
				
				// The redirect comes after the connection is closed and carries the encoded
				// message already placed in lblErrMessage.
				if(efRtn==EnumFlag.SystemException||efRtn==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,"MyFavorites/MyFavoriteList.aspx");
				}
			}
		}
		
		private void initNameText()
		{			
			DbProvider objDbProvider=null;
			EnumFlag efRtn=EnumFlag.Init;
			try
			{
				objDbProvider=new DbProvider();
				MyFavorite objMyFavorite=new MyFavorite(this.iFavoriteId,objDbProvider);
				this.txtFavoriteName.Value=objMyFavorite.GetName();//Initialize name	
				efRtn=EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				efRtn=EnumFlag.ITAException;
				if(ex.GetExceptionEnum()==EnumITAException.enumFavoritesNotExist)
				{
					efRtn=EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				efRtn=EnumFlag.SystemException;
			}			
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
				}
				
				if(efRtn==EnumFlag.SystemException||efRtn==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,"MyFavorites/MyFavoriteList.aspx");
				}
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{	
			DbProvider objDbProvider=null;
			string strOldName="";
			EnumFlag efRtn=EnumFlag.Init;
			try
			{
				objDbProvider=new DbProvider();
				// The blank-name check runs before the favorite is loaded. When it throws,
				// strOldName is still empty, so the label reads Error editing favorite "":
				// followed by the exception message.
				this.CheckShortCutName();//check shortcut name
				MyFavorite objMyFavorite=new MyFavorite(this.iFavoriteId,objDbProvider);
				strOldName=objMyFavorite.GetName();
				objMyFavorite.SetFavoriteInfo(this.txtFavoriteName.Value);																				
				efRtn=EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				this.lblErrMessage.Text=ERROREDITMESSAGEPREFIX +"\""+ HttpUtility.HtmlEncode(strOldName)+"\": " + ex.Message;
				efRtn=EnumFlag.ITAException;
				if(ex.GetExceptionEnum()==EnumITAException.enumFavoritesNotExist)
				{
					efRtn=EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				efRtn=EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
				}
				
				// Only an ITAException other than a missing favorite, such as the blank-name case,
				// leaves the user on the page to correct the name.
				if(efRtn==EnumFlag.Success)
				{											
					this.RefreshTreeAndRedirect("MyFavorites/MyFavoriteList.aspx");
				}
				else if(efRtn==EnumFlag.SystemException||efRtn==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,"MyFavorites/MyFavoriteList.aspx");
				}
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("MyFavorites/MyFavoriteList.aspx");
		}

		private void CheckShortCutName()
		{
			// Trim makes a name made only of spaces count as blank, raising enumFavoritesNameEmpty
			// for btnSave_Click to catch.
			if(this.txtFavoriteName.Value.Trim()==""||this.txtFavoriteName.Value.Trim()==null)
			{
				throw new ITAException(EnumITAException.enumFavoritesNameEmpty);
			}			
		}
	}
}
