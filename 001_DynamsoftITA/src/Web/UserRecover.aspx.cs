/*
 * Asks for confirmation before restoring a deleted user whose id comes from the UserId request
 * parameter. Page_Load parses the id into m_iUserIdToRecover on every request and shows the user's
 * name. RecoverUser, run by the Yes button, reads that field on the postback; this works because
 * Load is raised before the click event. No goes back to the recover list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	public class UserRecover : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
		private string ERRORMESSAGEPREFIX = "Error recovering user ";
		private string ERRORPREFIX = "Error: ";
		
		/// <summary>
		/// Stays -1 until Page_Load parses it; any value of 0 or less is treated as an invalid id.
		/// </summary>
		private int m_iUserIdToRecover = -1;	
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			
			// get userId from param
			try
			{
				// A missing parameter converts to 0 and takes the invalid-id branch below; a
				// non-numeric one throws and goes to the error page.
				m_iUserIdToRecover = Convert.ToInt32(this.Page.Request.Params["UserId"]);
			}
			catch(Exception ex)
			{
				lblComfirm.Text = ERRORPREFIX + ex.Message;
				UrlHelper.RedirectErrorPage(lblComfirm.Text, "UserManage/UserRecover.aspx");
			}
			
			EnumFlag flag = EnumFlag.Init;
			DbProvider provider = null;
			if(m_iUserIdToRecover > 0)
			{
				try
				{
					provider = new DbProvider();
					User user = new User(m_iUserIdToRecover, provider);
					// The user name is html-encoded because the label renders its text as HTML.
					lblComfirm.Text = "Recover the user \"" + HttpUtility.HtmlEncode(user.GetUserName()) + "\"?";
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
		
					// A missing user or an unexpected error leaves the page; other ITAExceptions
					// keep it open with the message shown in the confirmation label.
					if(flag == EnumFlag.SystemException || flag == EnumFlag.NotExistException)
					{
						UrlHelper.RedirectErrorPage(lblComfirm.Text, "UserManage/UserRecoverList.aspx");
					}
				}					
			}
			else
			{
				UrlHelper.RedirectErrorPage(HttpUtility.HtmlEncode("Error: invalid user id!"), "UserManage/UserRecoverList.aspx");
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
			UrlHelper.Redirect("UserManage/UserRecoverList.aspx");
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			RecoverUser();
		}

		private void RecoverUser()
		{
			EnumFlag flag = EnumFlag.Init;
			DbProvider provider = null;
			// Read before RecoverDeletedUser so that an ITAException can name the user; if loading
			// the user fails, it stays empty and the message shows empty quotes.
			string UserName="";
			try
			{
				provider = new DbProvider();
		
				User user = new User(m_iUserIdToRecover, provider);
				UserName=user.GetUserName();
				user.RecoverDeletedUser();
				flag = EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				// A known failure turns the page into an error view: the Yes button is hidden, No
				// becomes Return, and the title and icon change.
				lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" +HttpUtility.HtmlEncode(UserName)+"\"" + ": " + ex.Message;
				lblComfirm.CssClass="fontred14B";
				this.btnYes.Visible=false;
				this.btnNo.Text="Return";
				this.lblPageTitle.Text="Sorry";
				this.imgIcon.Src="../images/errorIcon.gif";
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
			
					// Success goes to the info page with the same id, so UserId 42 leads to
					// UserRecoverInfo.aspx?UserId=42; a missing user or a system error goes to the
					// error page instead.
					if(flag == EnumFlag.Success)
					{
						//redirect
						UrlHelper.Redirect("UserManage/UserRecoverInfo.aspx?UserId=" + m_iUserIdToRecover);
					}
					else if(flag == EnumFlag.SystemException || flag == EnumFlag.NotExistException)
					{
						UrlHelper.RedirectErrorPage(lblComfirm.Text, "UserManage/UserRecoverList.aspx");
					}
				}
		}
	}
}
