/*
 * Shows a form for adding an issue type to the project or template named by the query string.
 * Every load clears the error label, sets the title and points the tree view at the issue-type
 * management node. Save opens a DbProvider and adds the issue type through IssueTypes. It closes
 * the connection and then picks a redirect from the recorded outcome. Cancel returns to the issue
 * type list with the same IsTemplate and ProjectOrTemplateId values.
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

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for IssueTypeAdd.
	/// </summary>
	public class IssueTypeAdd : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage; 
		protected System.Web.UI.HtmlControls.HtmlInputText txtName;
		protected System.Web.UI.HtmlControls.HtmlTextArea txtDescription;
		protected TreeView tvwProject;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnSave;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
        /// <summary>
        /// ERRORPREFIX prefixes general failures; ERRORMESSAGEPREFIX is used only for ITAException
        /// messages raised while adding.
        /// </summary>
        private string ERRORPREFIX = "Error: ";
        private string ERRORMESSAGEPREFIX = "Error adding issue type: ";

        /// <summary>
        /// The comparison is exact and case-sensitive, so "true" or "TRUE" gives false; only "True"
        /// selects template mode.
        /// </summary>
        private bool GetIsTemplate()
        {
            if (UrlHelper.GetParameter("IsTemplate") == "True")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		#region Main Method
		
		//Page_Load
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Page_Load runs before the Save and Cancel handlers on a postback, so the label is
			// emptied before AddIssueType can write a new message.
			lblErrMessage.Text = "";
			lblPageTitle.Text = HttpUtility.HtmlEncode("Add Issue Type");
			LoadTreeData();
		}

		// Get the Url parameter with Project or Template
		private string GetUrlParameter_withProject()
		{
			// Copies both values exactly as received, without encoding, e.g.
			// IsTemplate=True&ProjectOrTemplateId=7.
			string strParameter = "";
			strParameter+="IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
			strParameter+="&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
			return strParameter;
		}

		private void LoadTreeData()
		{
			try
			{
				// A ProjectOrTemplateId that is not a valid integer makes Int32.Parse throw; the
				// general catch shows that message instead of the tree.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypesManagement,
					Int32.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate()));
			}
			catch(ITAException ITAe)
			{
				lblErrMessage.Text =HttpUtility.HtmlEncode( ERRORPREFIX + ITAe.Message);				
			}
			catch(Exception e)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnSave.ServerClick += new System.EventHandler(this.btnSave_ServerClick);
			this.btnCancel.ServerClick += new System.EventHandler(this.btnCancel_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		///  Add IssueType
		/// </summary>
		private void AddIssueType()
		{
			DbProvider dbPro=null;
			// The flag records how the try block ended, so the finally block can close the
			// connection first and then choose where to go.
			EnumFlag enumReturnFlag = EnumFlag.Init;
			int issueTypeId = 0;
			try
			{
				dbPro = new DbProvider();
				IssueTypes issueTypes = new IssueTypes(Int32.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), dbPro);
				// The description is HTML-decoded before storing; the name is passed through
				// unchanged.
				issueTypeId = issueTypes.AddIssueType(txtName.Value, HttpUtility.HtmlDecode(txtDescription.Value));
				enumReturnFlag = EnumFlag.Success;
			}
			catch(ITAException ITAe)
			{
				lblErrMessage.Text = ERRORMESSAGEPREFIX + ITAe.Message;
				enumReturnFlag = EnumFlag.ITAException;
			}
			catch(Exception me)
			{			
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + me.Message);
				enumReturnFlag = EnumFlag.SystemException;				
			}
			finally
			{
				// Close Transaction and Database connection.
				if (dbPro != null)
				{
					// Runs on every outcome, including failures, so the connection is closed
					// before any redirect.
					dbPro.CloseConnection();
				}

				if (enumReturnFlag == EnumFlag.Success)
				{
					// With IsTemplate=True, ProjectOrTemplateId=7 and new id 15, the target is
					// IssueTypeManage.aspx?IsTemplate=True&ProjectOrTemplateId=7&IssueTypeId=15.
					UrlHelper.Redirect("ProjectManage/IssueTypeManage/IssueTypeManage.aspx?" +GetUrlParameter_withProject() +"&IssueTypeId="+issueTypeId);
				}
				else if (enumReturnFlag == EnumFlag.SystemException)
				{
					// Only non-ITA exceptions leave the page. An ITAException keeps the form
					// displayed with its message so the user can correct the input.
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
			}
		}

		private void btnSave_ServerClick(object sender, System.EventArgs e)
		{
			AddIssueType();
		}

		private void btnCancel_ServerClick(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/IssueTypeManage/IssueTypeList.aspx?" +GetUrlParameter_withProject());
		}
	}
}
