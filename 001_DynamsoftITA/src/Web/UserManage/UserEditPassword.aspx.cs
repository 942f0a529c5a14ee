/*
 * Sets a new password for the user whose id is in the UserId request parameter. Each load parses
 * the id, then reads the user name and the password policy limits through a fresh DbProvider that
 * is closed afterwards. Invalid ids, missing users and non-ITA failures go to the error page with
 * a link back to the user list. Save checks that both entries match, calls User.SetPassword and
 * returns to the list. ITA errors stay on the page, with %d and %h in the message filled from the
 * policy.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web.UserManage
{
	/// <summary>
	/// UserEditPassword
	/// </summary>
    //UserManage-UserEditPassword
	public class UserEditPassword : System.Web.UI.Page
	{
		#region Controls And Variables

		private string ERRORMESSAGEPEFIX="Error editing user ";
		private string ERRORPREFIX="Error: ";

		/// <summary>
		/// Filled by Page_Load, which runs before btnSave_Click on a postback; they stay 0 if
		/// loading failed.
		/// </summary>
		private int m_iPasswordMinLength=0;
		private int m_iPasswordMaxDay=0;
		private int m_iPasswordHistoryCount=0;

		/// <summary>
		/// Stays -1 until parsed; any id not above zero sends the user to the error page.
		/// </summary>
		private int m_iUserIdToEdit=-1;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputText txtPassword;
		protected System.Web.UI.HtmlControls.HtmlInputText txtRetypepassword;
		protected System.Web.UI.HtmlControls.HtmlInputText txtUserName;

		#endregion

		#region Page_Load

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The boxes are cleared only on first display; on postback they must keep the typed
			// values for btnSave_Click.
			if(!this.Page.IsPostBack)
			{
                txtPassword.Value="";
                txtRetypepassword.Value="";	
			}

			try
			{
				m_iUserIdToEdit=Convert.ToInt32(this.Page.Request.Params["UserId"]);
			}
			catch(Exception ex)
			{
				// Reached for a non-numeric UserId; a missing one converts to 0 instead and is
				// caught by the id check below.
				UrlHelper.RedirectErrorPage(  ex.Message,"UserManage/UserList.aspx") ;
			}
			
			EnumFlag myException=EnumFlag.Init;
			DbProvider objDbProvider=null;

			if(m_iUserIdToEdit>0)
			{ 
				try
				{
					objDbProvider=new DbProvider();

					User objUser=new User(m_iUserIdToEdit,objDbProvider);
					
					this.txtUserName.Value=objUser.GetUserName();

					UserPasswordPolicy objUPR=new UserPasswordPolicy(objDbProvider);
					m_iPasswordMinLength=objUPR.GetPasswordMinLength();
					m_iPasswordMaxDay=objUPR.GetPasswordMaxDay();	
					m_iPasswordHistoryCount=objUPR.GetPasswordHistoryCount();
				}
				catch(ITAException ex)
				{
					lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message) ;
					// Other ITA errors only show the message and leave the page open; a missing
					// user is upgraded to a redirect.
					myException=EnumFlag.ITAException;

					if(ex.GetExceptionEnum()==EnumITAException.enumUserNotExist)
					{
						myException=EnumFlag.NotExistException;
					}
				}
				catch(Exception ex )
				{
					lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message) ;
					myException=EnumFlag.SystemException;
				}
				finally
				{
					// The connection is closed before any redirect, whatever the outcome.
					if(objDbProvider!=null)
					{
						objDbProvider.CloseConnection();
					}

					if(myException==EnumFlag.SystemException ||myException==EnumFlag.NotExistException)
					{
						UrlHelper.RedirectErrorPage( lblErrMessage.Text,"UserManage/UserList.aspx");
					}
				}
			}
			else
			{
				UrlHelper.RedirectErrorPage( "Error: invalid user id!","UserManage/UserList.aspx");
			}
		}

		#endregion		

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

		#region Event Handler
		//Save edited password
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			DbProvider objDbProvider=null;
			EnumFlag myException=EnumFlag.Init;
			string strUserName="";
            
			try
			{
				objDbProvider=new DbProvider();

				Business.User objUser=new Business.User(m_iUserIdToEdit,objDbProvider);

				AccountController.GetCurrentUser();

				strUserName=objUser.GetUserName();

				// A mismatch is raised as an ITAException so it follows the same path as policy
				// errors: message shown, boxes cleared, page kept.
				if(txtPassword.Value!=this.txtRetypepassword.Value)
				{
					throw new ITAException(" passwords don't match");
				}

				objUser.SetPassword(txtPassword.Value);

				myException=EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				string strErrMessage=ex.Message;
				// Policy messages can carry %d and %h. They are replaced with the minimum length
				// and history count read in Page_Load, so with a minimum length of 8, %d becomes
				// 8.
				strErrMessage=strErrMessage.Replace("%d",this.m_iPasswordMinLength.ToString());
				strErrMessage=strErrMessage.Replace("%h",this.m_iPasswordHistoryCount.ToString());
				// strUserName is still empty if the user could not be loaded, giving Error editing
				// user "": followed by the message.
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORMESSAGEPEFIX +"\""+ strUserName +"\": "+ strErrMessage);

				//Clear user input
				txtPassword.Value="";
				txtRetypepassword.Value="";

				myException=EnumFlag.ITAException;

				if(ex.GetExceptionEnum()==EnumITAException.enumUserNotExist)
				{
					myException=EnumFlag.NotExistException;
				}
			}
			catch(Exception ex )
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message) ;

				myException=EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
				}

				// Success returns to the list, and missing users or system errors go to the error
				// page. Other ITA errors fall through, so the page redraws with the message.
				if(myException==EnumFlag.Success)
				{
					UrlHelper.Redirect("UserManage/UserList.aspx");	
				}
				else if(myException==EnumFlag.SystemException ||myException==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"UserManage/UserList.aspx");
				}
			}
		}

		//Back to user list
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("UserManage/UserList.aspx");
		}

		#endregion
	}//end class
}//end namespace
