using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Confirmation page for deleting a user (the user list's Delete icon); the user id comes from
	/// the "UserId" request parameter and is read again on every request, postbacks included.
	/// </summary>
	public class UserDelete : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
		private string ERRORMESSAGEPREFIX = "Error deleting user ";
		private string ERRORPREFIX = "Error: ";

		private int m_iUserIdToDelete = -1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// get userId from param
			try
			{
				m_iUserIdToDelete = Convert.ToInt32(this.Page.Request.Params["UserId"]);
			}
			catch(Exception ex)
			{
				lblComfirm.Text = ERRORPREFIX + ex.Message;
				UrlHelper.RedirectErrorPage(lblComfirm.Text, "UserManage/UserList.aspx");
			}

			EnumFlag flag = EnumFlag.Init;
			DbProvider provider = null;
			if(m_iUserIdToDelete > 0)
			{
				try
				{
					provider = new DbProvider();
					User user = new User(m_iUserIdToDelete, provider);
					lblComfirm.Text = "Delete the user \"" + HttpUtility.HtmlEncode(user.GetUserName()) + "\"?";
				}
				catch(ITAException ex)
				{
					lblComfirm.Text = ERRORPREFIX + ex.Message;
					flag = EnumFlag.ITAException;
					if(ex.GetExceptionEnum() == EnumITAException.enumUserNotExist)
					{
						flag = EnumFlag.NotExistException;
					}
				}
				catch(Exception ex)
				{
					lblComfirm.Text = ERRORPREFIX + ex.Message;
					flag = EnumFlag.SystemException;
				}
				finally
				{
					if(provider != null)	//to ensure it is closed
					{
						provider.CloseConnection();
					}

					if(flag == EnumFlag.SystemException || flag == EnumFlag.NotExistException)
					{
						UrlHelper.RedirectErrorPage(lblComfirm.Text, "UserManage/UserList.aspx");
					}
				}
			}
			else
			{
				UrlHelper.RedirectErrorPage(HttpUtility.HtmlEncode("Error: invalid user id!"), "UserManage/UserList.aspx");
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

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			//redirect
			UrlHelper.Redirect("UserManage/UserList.aspx");
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteUser();
		}

		/// <summary>
		/// Deletes the user; User.Delete refuses the administrator, which is shown here as an
		/// error view with Yes hidden and No turned into "Return".
		/// </summary>
		private void DeleteUser()
		{
			EnumFlag flag = EnumFlag.Init;
			DbProvider provider = null;
			string UserName = "";
			try
			{
				provider = new DbProvider();

				User user = new User(m_iUserIdToDelete, provider);
				UserName = user.GetUserName();
				user.Delete();
				flag = EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(UserName) + "\"" + ": " + ex.Message;
				lblComfirm.CssClass = "fontred14B";
				this.btnYes.Visible = false;
				this.btnNo.Text = "Return";
				this.lblPageTitle.Text = "Sorry";
				this.imgIcon.Src = "../images/errorIcon.gif";
				flag = EnumFlag.ITAException;
				if(ex.GetExceptionEnum() == EnumITAException.enumUserNotExist)
				{
					flag = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblComfirm.Text = ERRORPREFIX + ex.Message;
				flag = EnumFlag.SystemException;
			}
			finally
			{
				if(provider != null)	//to ensure it is closed
				{
					provider.CloseConnection();
				}

				if(flag == EnumFlag.Success)
				{
					UrlHelper.Redirect("UserManage/UserList.aspx");
				}
				else if(flag == EnumFlag.SystemException || flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "UserManage/UserList.aspx");
				}
			}
		}
	}
}
