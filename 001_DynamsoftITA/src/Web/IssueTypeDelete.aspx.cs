/*
 * Shows a confirmation page for deleting one issue type, chosen by the IssueTypeId query
 * parameter, next to a project tree built from ProjectOrTemplateId and IsTemplate. On first load
 * MyInit puts the issue type's name into the prompt. The Yes button needs two clicks: the first
 * shows a stronger warning and sets a ViewState flag, and the second calls DeleteIssueType. Each
 * database step opens its own DbProvider and closes it in finally, and only then picks a redirect
 * from an EnumFlag. It goes back to the issue type list on success or a system error, and to
 * Admin.aspx when the issue type does not exist.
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
using Dynamsoft.ITA.WebControls;

namespace Dynamsoft.ITA.Web
{
	public class IssueTypeDelete : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected TreeView tvwProject;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
	
		/// <summary>
		/// Prefix for delete failures; DeleteIssueType appends the quoted, HTML-encoded issue type
		/// name and the exception text.
		/// </summary>
		string ERRORMESSAGEPREFIX = "Error deleting issue type ";  
		string ERRORPREFIX = "Error: ";

		/// <summary>
		/// Only the exact, case-sensitive string "True" gives true; "true", an empty value or
		/// anything else gives false.
		/// </summary>
		private bool GetIsTemplate()
		{
			string strIsTemplate = UrlHelper.GetParameter("IsTemplate");
			if (strIsTemplate == "True")
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Stored in ViewState so the first Yes click is remembered on the postback of the second;
		/// an absent entry converts to false, so every fresh page starts unconfirmed.
		/// </summary>
		private bool IsConfirm
		{
			get
			{
				return Convert.ToBoolean(ViewState["HasConfirm"]);
			}
			set
			{
				ViewState["HasConfirm"] = value;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{	
			// Cleared on every request, so the prompt is blank unless MyInit or a handler sets it
			// again later in this request.
			lblComfirm.Text = "";

			// Runs on postbacks as well as first load, before MyInit.
			LoadTreeData();

			if(!Page.IsPostBack)
			{
				MyInit();
			}

			
		}


		/// <summary>
		/// The name is HTML-encoded because the label renders its text as markup. The flag starts
		/// at Init and changes only in a catch, so a successful lookup leaves it at Init and
		/// finally redirects nowhere.
		/// </summary>
		private void MyInit()
		{
			EnumFlag enumFlagValue = EnumFlag.Init;

			DbProvider provider = null;

			try
			{				
				provider = new DbProvider();
				// A non-numeric IssueTypeId makes int.Parse throw FormatException, a
				// SystemException, which ends in the error-page redirect to the list.
				IssueType issueType = new IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")), provider);
				lblComfirm.Text = "Delete the issue type \"" + HttpUtility.HtmlEncode(issueType.GetName())  + "\"?";
			}
			catch(ITAException exp)
			{
				lblComfirm.Text = ERRORPREFIX + exp.Message;
                lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				// Only the not-exist case is redirected in finally; any other ITAException leaves
				// this error view on the page with Yes hidden.
				if(exp.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist)
				{
					enumFlagValue = EnumFlag.NotExistException;
				}
				else
				{
					enumFlagValue = EnumFlag.ITAException;
				}
			}
			catch(SystemException exp)
			{
				// Unlike the ITAException branch, no controls are changed here, because finally
				// sends this text to the error page.
				lblComfirm.Text = ERRORPREFIX + exp.Message;
				enumFlagValue = EnumFlag.SystemException;
			}
			finally
			{
				if(provider != null)
				{
					provider.CloseConnection();
				}

				// The redirects run only after the connection above has been closed.
				if(enumFlagValue == EnumFlag.SystemException) // it is an System Error
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/IssueTypeManage/IssueTypeList.aspx?" + GetUrlParameter_withProject());
				}
				if(enumFlagValue == EnumFlag.NotExistException) // it is an not exist Error
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
				}
			}
		}

		/// <summary>
		/// Builds the query string for returning to the list. For example, IsTemplate=True and
		/// ProjectOrTemplateId=7 give "IsTemplate=True&amp;ProjectOrTemplateId=7".
		/// </summary>
		private string GetUrlParameter_withProject()
		{
			string urlParameter = "";
			urlParameter += "IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
			urlParameter += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
			return urlParameter;
		}


		/// <summary>
		/// Failures here only set lblErrMessage and the page still renders. A non-numeric
		/// ProjectOrTemplateId reaches the general catch through int.Parse.
		/// </summary>
		private void LoadTreeData()
		{
			try
			{	
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypesManagement,
					int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate()));
			}
			catch(ITAException exp)
			{
				lblErrMessage.Text = "Error: " + exp.Message;
			}
			catch(Exception exp)
			{
				lblErrMessage.Text = exp.Message;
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
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/IssueTypeManage/IssueTypeList.aspx?" + GetUrlParameter_withProject());
		}

		/// <summary>
		/// The first click sets IsConfirm and shows a warning that mentions issues only for a
		/// project and not for a template. The second click, which reads IsConfirm back from
		/// ViewState, performs the delete.
		/// </summary>
		private void btnYes_Click(object sender, System.EventArgs e)
		{
			if(IsConfirm == false)
			{
				IsConfirm = true;
				string strMessage = "issue type's configuration and issues";
				if (GetIsTemplate())
				{
					strMessage = "issue type's configuration";
				}
				lblComfirm.Text = "Warning: <br>&nbsp;&nbsp;&nbsp;&nbsp;all of this " + strMessage + " will be deleted. <br>&nbsp;&nbsp;&nbsp;&nbsp;Delete it? ";
			}
			else
			{
				DeleteIssueType();
			}
		}

		/// <summary>
		/// Deletes the issue type and chooses where to go next, in the same pattern as MyInit, but
		/// it also handles success and catches every Exception type.
		/// </summary>
		private void DeleteIssueType()
		{
			EnumFlag enumFlagValue = EnumFlag.Init;
			string strIssueTypeName = "";

			DbProvider provider = null;

			try
			{				
				provider = new DbProvider();
				IssueType issueType = new IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")), provider);
				// The name is read before Delete so a failure message can quote it; if the
				// constructor fails first, the message quotes an empty name.
				strIssueTypeName = issueType.GetName();
				issueType.Delete();
				// Set only after Delete returns, so any exception leaves the flag at an error
				// value.
				enumFlagValue = EnumFlag.Success;
			}
			catch(ITAException exp)
			{
				lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(strIssueTypeName)  + "\": " + exp.Message;
                lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				if(exp.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist)
				{
					enumFlagValue = EnumFlag.NotExistException;
				}
				else
				{
					enumFlagValue = EnumFlag.ITAException;
				}

			}
			catch(Exception exp)
			{
				lblComfirm.Text = ERRORPREFIX + exp.Message;
				enumFlagValue = EnumFlag.SystemException;
			}
			finally
			{
				if(provider != null)
				{
					provider.CloseConnection();
				}
                // An ITAException other than not-exist matches no branch, so the page stays with
                // the error view shown.
                if (enumFlagValue == EnumFlag.Success) // Success
				{
					UrlHelper.Redirect("ProjectManage/IssueTypeManage/IssueTypeList.aspx?" + GetUrlParameter_withProject());
				}
				else if(enumFlagValue == EnumFlag.SystemException) // it is an System Error
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/IssueTypeManage/IssueTypeList.aspx?" + GetUrlParameter_withProject());
				}
				else if(enumFlagValue == EnumFlag.NotExistException) // it is an not exist Error
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
				}
			}
		}

	}
}
