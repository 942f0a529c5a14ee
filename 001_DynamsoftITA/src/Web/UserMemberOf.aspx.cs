/*
 * Moves a user, given by the ViewUserId request value, between two list boxes: the groups the user
 * is in and the groups the user is not in. Page_Load parses the id on every request into
 * m_iUserId, which every button handler reads, and on first load fills both lists. Each move
 * handler opens its own DbProvider, adds or removes memberships one group at a time, and then, in
 * finally, reloads both lists, closes the provider and redirects to the error page only after a
 * non-ITAException failure. ITAException failures are shown in lblErrMessage on the page.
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
	/// <summary>
	/// Summary description for UserMemberOf.
	/// </summary>
	public class UserMemberOf : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnReturn;
		protected System.Web.UI.WebControls.ListBox lstGroupTheUserNotIn;
		protected System.Web.UI.WebControls.ListBox lstGroupTheUserIn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblUserMemberOf;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnToRight;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnAllToRight;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnToLeft;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnAllToLeft;

		/// <summary>
		/// Indexed by operation: 0 for loading the user, 1 for adding to a group, 2 for removing
		/// from one; entries 1 and 2 open a quote that the handlers close after the group name.
		/// </summary>
		private string[] ERRORMESSAGEPEFIX = { "Error editing user ",
												 "Error adding user to group \"",
												 "Error removing user from group \""};
		private string ERRORPREFIX = "Error: ";
		/// <summary>
		/// Stays -1 until Page_Load parses the request; on first load any value of zero or less is
		/// rejected as an invalid user id.
		/// </summary>
		private int m_iUserId = -1;

		private void Page_Load(object sender, System.EventArgs e)
		{			
			try 
			{				
				// An absent ViewUserId converts to 0, which the first-load check below turns into
				// the "invalid user id" error page; non-numeric text throws instead.
				m_iUserId = Convert.ToInt32(this.Page.Request.Params["ViewUserId"]);
			}
			catch(Exception exp2)
			{
				UrlHelper.RedirectErrorPage(exp2.Message, "UserManage/UserList.aspx");
			}

			DbProvider provider = null;
			EnumFlag enumFlagValue = EnumFlag.Init;
			string strUserName = "";

			// The lists are filled only on first load. On postbacks the list box state carries
			// them, and each handler reloads them itself, while the old message is cleared.
			if(!IsPostBack)
			{
				if(m_iUserId > 0)
				{
					try
					{
						provider = new DbProvider();
						User objUser = new User(m_iUserId, provider);
						strUserName = objUser.GetUserName();
						lblUserMemberOf.InnerText = "User \"" + objUser.GetUserName() + "\" Is Member of:";
						LoadListItems(objUser);
					}
					catch(ITAException exp)
					{
						// An ITAException stays on the page as a message; strUserName is still
						// empty if the User constructor failed.
						lblErrMessage.Text = ERRORMESSAGEPEFIX[0] + "\"" + HttpUtility.HtmlEncode(strUserName) + "\" :" + exp.Message;
					}
					catch(Exception exp)
					{
						// Any other exception sets the flag, so finally redirects to the error
						// page after the connection is closed.
						lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
						enumFlagValue = EnumFlag.SystemException;
					}
					finally
					{
						if(provider != null)
						{
							provider.CloseConnection();
						}

						if(enumFlagValue == EnumFlag.SystemException) // it is an System Error
						{
							UrlHelper.RedirectErrorPage(lblErrMessage.Text, "UserManage/UserList.aspx");
						}
					}
				}
				else
				{
					UrlHelper.RedirectErrorPage("Error: invalid user id!", "UserManage/UserList.aspx");
					return;
				}
			}
			else
			{
				lblErrMessage.Text = "";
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnReturn.Click += new System.EventHandler(this.btnReturn_Click);
			this.btnToRight.ServerClick += new System.EventHandler(this.btnToRight_ServerClick);
			this.btnAllToRight.ServerClick += new System.EventHandler(this.btnAllToRight_ServerClick);
			this.btnToLeft.ServerClick += new System.EventHandler(this.btnToLeft_ServerClick);
			this.btnAllToLeft.ServerClick += new System.EventHandler(this.btnAllToLeft_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion


		private void btnReturn_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("UserManage/UserList.aspx");
		}

		/// <summary>
		/// Clears both list boxes before refilling them, so repeated calls never duplicate entries.
		/// Each item shows the group name and carries the group id as a string, which the handlers
		/// convert back with Convert.ToInt32. When handlers call this from finally, objUser is null
		/// if creating it failed, and the handler's inner catch deals with whatever is thrown.
		/// </summary>
		private void LoadListItems(User objUser)
		{
			AssertHelper.AssertNotNull(objUser, "objUser");

			lstGroupTheUserIn.Items.Clear();
			lstGroupTheUserNotIn.Items.Clear();

			GroupArray Arr1 = objUser.GetGroupsTheUserIn();
			GroupArray Arr2 = objUser.GetGroupsTheUserNotIn();

			foreach(Group item in Arr1)
			{
				lstGroupTheUserIn.Items.Add(new ListItem(item.GetName(), item.GetGroupId().ToString()));
			}

			foreach(Group item1 in Arr2)
			{
				lstGroupTheUserNotIn.Items.Add(new ListItem(item1.GetName(), item1.GetGroupId().ToString()));
			}

		}

		/// <summary>
		/// Adds the user to every selected group in the not-in list. An empty selection throws an
		/// ITAException, so it is reported as a message and does not redirect.
		/// </summary>
		private void btnToRight_ServerClick(object sender, System.EventArgs e)
		{
			EnumFlag enumFlagValue = EnumFlag.Init;
			DbProvider provider = null;
			User objUser = null;

			// Starts as an empty item, so an error raised before the loop reaches a group still
			// builds a message, naming an empty group.
			ListItem selectedItem = new ListItem("");
			string strUserName = "";

			try
			{
				provider = new DbProvider();
				objUser = new User(m_iUserId, provider);
				strUserName = objUser.GetUserName();
				
				if(lstGroupTheUserNotIn.SelectedItem == null)
				{
					throw new ITAException("please select a group from \"Groups the user not in\" list");
				}

				int iGroupId = -1;
				foreach(ListItem item in lstGroupTheUserNotIn.Items)
				{
					if(item.Selected)
					{
						// Tracked on each pass so that an error message names the group being
						// processed when it failed.
						selectedItem = item;
						iGroupId = Convert.ToInt32(item.Value);
						Group objGroup = new Group(iGroupId, provider);
						objGroup.AddUserToGroup(m_iUserId);
					}
				}
				
			}
			catch(ITAException exp)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX[1] + HttpUtility.HtmlEncode(selectedItem.Text) + "\": " + exp.Message;
			}
			catch(Exception exp)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				enumFlagValue = EnumFlag.SystemException;
			}
			finally
			{
				// The lists are reloaded even after a failure, so they show what the database now
				// holds; this runs before CloseConnection, while the provider objUser was built
				// with is still open.
				try
				{
					LoadListItems(objUser);
				}
				catch(ITAException exp)
				{
					lblErrMessage.Text = ERRORMESSAGEPEFIX[0] + "\"" + HttpUtility.HtmlEncode(strUserName) + "\" :" + exp.Message;
				}
				catch(Exception exp)
				{
					lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
					enumFlagValue = EnumFlag.SystemException;
				}

				if(provider != null)
				{
					provider.CloseConnection();
				}

				// Only non-ITAException failures, from the move or from the reload, reach the
				// error page.
				if(enumFlagValue == EnumFlag.SystemException) // it is an System Error
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
			}
		}

		/// <summary>
		/// Ignores the selection and adds the user to every group in the not-in list, in list
		/// order; an empty list changes nothing and only reloads.
		/// </summary>
		private void btnAllToRight_ServerClick(object sender, System.EventArgs e)
		{
			EnumFlag enumFlagValue = EnumFlag.Init;
			DbProvider provider = null;
			User objUser = null;

			ListItem selectedItem = new ListItem("");
			string strUserName = "";

			try
			{		
				provider = new DbProvider();
				objUser = new User(m_iUserId, provider);
				strUserName = objUser.GetUserName();

				int iGroupId = -1;
				foreach(ListItem item in lstGroupTheUserNotIn.Items)
				{
					selectedItem = item;
					iGroupId = Convert.ToInt32(item.Value);
					Group objGroup = new Group(iGroupId, provider);
					objGroup.AddUserToGroup(m_iUserId);
				}
			}
			catch(ITAException exp)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX[1] + HttpUtility.HtmlEncode(selectedItem.Text) + "\": " + exp.Message;			
			}
			catch(Exception exp)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				enumFlagValue = EnumFlag.SystemException;
			}
			finally
			{
				try
				{
					LoadListItems(objUser);
				}
				catch(ITAException exp)
				{
					lblErrMessage.Text = ERRORMESSAGEPEFIX[0] + "\"" + HttpUtility.HtmlEncode(strUserName) + "\" :" + exp.Message;
				}
				catch(Exception exp)
				{
					lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
					enumFlagValue = EnumFlag.SystemException;
				}

				if(provider != null)
				{
					provider.CloseConnection();
				}

				if(enumFlagValue == EnumFlag.SystemException) // it is an System Error
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
			}
		}

		/// <summary>
		/// Mirror of btnToRight_ServerClick: it removes the user from each selected group in the in
		/// list and reports failures with the removal prefix.
		/// </summary>
		private void btnToLeft_ServerClick(object sender, System.EventArgs e)
		{
			EnumFlag enumFlagValue = EnumFlag.Init;
			DbProvider provider = null;
			User objUser = null;

			ListItem selectedItem = new ListItem("");
			string strUserName = "";

			try
			{
				provider = new DbProvider();
				objUser = new User(m_iUserId, provider);
				strUserName = objUser.GetUserName();
				
				if(lstGroupTheUserIn.SelectedItem == null)
				{
					throw new ITAException("please select a group from \"Groups the user in\" list");
				}

				int iGroupId = -1;
				foreach(ListItem item in lstGroupTheUserIn.Items)
				{
					if(item.Selected)
					{
						selectedItem = item;
						iGroupId = Convert.ToInt32(item.Value);
						Group objGroup = new Group(iGroupId, provider);
						objGroup.DeleteUserInGroup(m_iUserId);
					}
				}
			}
			catch(ITAException exp)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX[2] + HttpUtility.HtmlEncode(selectedItem.Text) + "\": " + exp.Message;
			}
			catch(Exception exp)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				enumFlagValue = EnumFlag.SystemException;
			}
			finally
			{
				try
				{
					LoadListItems(objUser);
				}
				catch(ITAException exp)
				{
					lblErrMessage.Text = ERRORMESSAGEPEFIX[0] + "\"" + HttpUtility.HtmlEncode(strUserName) + "\" :" + exp.Message;
				}
				catch(Exception exp)
				{
					lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
					enumFlagValue = EnumFlag.SystemException;
				}

				if(provider != null)
				{
					provider.CloseConnection();
				}

				if(enumFlagValue == EnumFlag.SystemException) // it is an System Error
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
			}
		}

		/// <summary>
		/// Removes the user from every group in the in list except two cases: the item whose text
		/// is exactly "Everyone", and the "Administrators" group when the user is an admin. Both
		/// tests compare names exactly, with case.
		/// </summary>
		private void btnAllToLeft_ServerClick(object sender, System.EventArgs e)
		{
			EnumFlag enumFlagValue = EnumFlag.Init;
			DbProvider provider = null;
			User objUser = null;

			ListItem selectedItem = new ListItem("");
			string strUserName = "";

			try
			{
				provider = new DbProvider();
				objUser = new User(m_iUserId, provider);
				strUserName = objUser.GetUserName();

				int iGroupId = -1;
				foreach(ListItem item in lstGroupTheUserIn.Items)
				{
					// Skipped items leave selectedItem unchanged, so an error names the last group
					// actually tried.
					if(item.Text != "Everyone")
					{
						selectedItem = item;
						iGroupId = Convert.ToInt32(item.Value);
						Group objGroup = new Group(iGroupId, provider);

						// keep an administrator in the Administrators group
						if((objGroup.GetName() == "Administrators") && (objUser.GetIsAdmin()))
						{
							continue;
						}

						objGroup.DeleteUserInGroup(m_iUserId);
					}
					
				}
			}
			catch(ITAException exp)
			{
				lblErrMessage.Text = ERRORMESSAGEPEFIX[2] + HttpUtility.HtmlEncode(selectedItem.Text) + "\": " + exp.Message;
			}
			catch(Exception exp)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				enumFlagValue = EnumFlag.SystemException;
			}
			finally
			{
				try
				{
					LoadListItems(objUser);
				}
				catch(ITAException exp)
				{
					lblErrMessage.Text = ERRORMESSAGEPEFIX[0] + "\"" + HttpUtility.HtmlEncode(strUserName) + "\" :" + exp.Message;
				}
				catch(Exception exp)
				{
					// Here a reload failure other than ITAException goes straight to the error
					// page with the raw message and does not set the flag.
					UrlHelper.RedirectErrorPage(exp.Message);
				}

				if(provider != null)
				{
					provider.CloseConnection();
				}

				if(enumFlagValue == EnumFlag.SystemException) // it is an System Error
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
			}
		}
	}
}
