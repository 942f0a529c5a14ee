/*
 * Asks for confirmation before removing one global permission assignment, named by the
 * GlobalPermissionAssignmentId query parameter. Page_Load loads the assignment, builds the
 * question from the user or group name and refuses the Administrators group; because it has no
 * postback check, it runs again before btnYes_Click on each postback. DeleteGlobalPermission then
 * deletes the assignment and returns to the list. Errors either switch the page into an error
 * display with only a Return button or redirect to the error page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for GlobalPermissionDelete.
	/// </summary>
	public class GlobalPermissionDelete : System.Web.UI.Page
	{
		private string ERRORPREFIX = "Error: ";
		private string ERRORMESSAGEPREFIX = "Error deleting global permission: ";

		/// <summary>
		/// Shows the confirmation question, or the error text once something fails; the error page
		/// redirects reuse its text.
		/// </summary>
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
		protected System.Web.UI.WebControls.Label lblPageTitle;


		private void Page_Load(object sender, System.EventArgs e)
		{
			DbProvider dbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();

				// int.Parse throws on a missing or non-numeric parameter, which is caught below as
				// a system error and sent to the error page.
				Dynamsoft.ITA.Business.GlobalPermission globalPermission = new Dynamsoft.ITA.Business.GlobalPermission(int.Parse(UrlHelper.GetParameter("GlobalPermissionAssignmentId")), dbProvider);

				int iUserOrGroupId = globalPermission.GetUserOrGroupId();

				if (globalPermission.GetIsUser() == true)
				{
					Dynamsoft.ITA.Business.User user = new Dynamsoft.ITA.Business.User(iUserOrGroupId, dbProvider);
					lblComfirm.Text = HttpUtility.HtmlEncode("Delete the user \""+user.GetUserName() +"\" from global permissions?");
				}
				else
				{
					Dynamsoft.ITA.Business.Group group = new Dynamsoft.ITA.Business.Group(iUserOrGroupId, dbProvider);
					// The Administrators group, matched by exact name, cannot be removed; the
					// thrown code is one of those treated as not-exist and so redirects to the
					// error page.
					if (group.GetName() == "Administrators")
					{
						throw new ITAException(EnumITAException.enumGlobalPermissionDeleteAdministrators);
					}
					lblComfirm.Text = HttpUtility.HtmlEncode("Delete the group \""+group.GetName()+"\" from global permissions?");
				}
				
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException itaExpn)
			{
				// Every ITAException turns the page into an error view: Yes hidden, No relabelled
				// Return, red text and the error icon.
				lblComfirm.Text = HttpUtility.HtmlEncode(ERRORPREFIX + itaExpn.Message);
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../images/errorIcon.gif";

				enumFlag = EnumFlag.ITAException;
				if (itaExpn.GetExceptionEnum() == EnumITAException.enumGlobalPermissionNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumGlobalPermissionAssignmentNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumGlobalPermissionDeleteAdministrators)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}
			catch(System.Exception systex)
			{
				lblComfirm.Text = ERRORPREFIX + systex.Message;
				enumFlag = EnumFlag.SystemException;

			}
			finally
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}

				// Only system errors and the three listed codes leave the page; other
				// ITAExceptions stay on the error view built above.
				if (enumFlag == EnumFlag.SystemException || enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "GlobalPermissionManage/GlobalPermissionList.aspx");
				}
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
			btnYes.Click += new System.EventHandler(this.btnYes_Click);
			btnNo.Click += new System.EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteGlobalPermission();
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("GlobalPermissionManage/GlobalPermissionList.aspx");
		}

		/// <summary>
		/// Reloads the assignment from the query string and deletes it; success goes back to the
		/// list.
		/// </summary>
		private void DeleteGlobalPermission()
		{
			DbProvider dbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();

				
				Dynamsoft.ITA.Business.GlobalPermission globalPermission = new Dynamsoft.ITA.Business.GlobalPermission(int.Parse(UrlHelper.GetParameter("GlobalPermissionAssignmentId")), dbProvider);
				
				globalPermission.Delete();
			
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException itaExpn)
			{
				lblComfirm.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + itaExpn.Message);
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../images/errorIcon.gif";

				enumFlag = EnumFlag.ITAException;
				// Here only GlobalPermissionNotExist escalates to the error page; other
				// ITAExceptions keep the error view on this page.
				if (itaExpn.GetExceptionEnum() == EnumITAException.enumGlobalPermissionNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}
			catch (System.Exception systemExpn)
			{
				lblComfirm.Text = ERRORPREFIX + systemExpn.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}

				if (enumFlag == EnumFlag.Success )
				{
					UrlHelper.Redirect("GlobalPermissionManage/GlobalPermissionList.aspx");
				}
				else if (enumFlag == EnumFlag.SystemException || enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "GlobalPermissionManage/GlobalPermissionList.aspx");
				}
			}
		}
	}
}
