/*
 * Creates a group from a name and a description. Save calls AddGroup, which inserts the group
 * through Groups. In the finally block it closes the connection, then redirects to a confirmation
 * page on success or to the error page on an unexpected exception. An ITAException leaves the user
 * on the form with the encoded message shown.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for GroupAdd.
	/// </summary>
	public class GroupAdd : System.Web.UI.Page
	{
		#region Delegation Objects
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		#endregion

        #region Constant String Definations
        /// <summary>
        /// Used for ITAException messages; ERRORPREFIX is used for any other exception.
        /// </summary>
        private string ERRORMESSAGEPREFIX="Error adding group: ";
        private string ERRORPREFIX="Error: ";
        #endregion

		protected HtmlInputText txtName;
		protected HtmlTextArea txtDescription;

        private void Page_Load(object sender, System.EventArgs e)
		{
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
			btnSave.Click += new System.EventHandler(this.btnSave_Click);
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("GroupManage/GroupList.aspx");
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			AddGroup();
		}

		private void AddGroup()
		{
			DbProvider objDbProvider=null;
			EnumFlag flag=EnumFlag.Init;
			try
			{
				objDbProvider=new DbProvider();

                Groups objGroups=new Groups(objDbProvider);

				// Only the description is HtmlDecoded; the name is passed as typed.
				objGroups.AddGroup(txtName.Value,HttpUtility.HtmlDecode(txtDescription.Value));

				flag=EnumFlag.Success;
			}
			catch( ITAException exp )
			{
				// This flag matches neither redirect branch in finally, so the page stays on the
				// form and shows the message.
				flag=EnumFlag.ITAException;
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + exp.Message);
			}
			catch( Exception exp )
			{
				flag=EnumFlag.SystemException;
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				// The connection is closed before either redirect, so it is released whichever
				// path follows.
				if( objDbProvider != null )
				{
					objDbProvider.CloseConnection();
				}
				if(flag==EnumFlag.Success)
				{
					UrlHelper.Redirect("GroupManage/GroupAddInfo.aspx");
				}
				else if(flag==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text ,"GroupManage/GroupList.aspx");
				}
			}
		}
	}
}
