/*
 * Lets the user edit the name and description of one project or project template, plus the active
 * flag of a project. The IsTemplate query parameter picks the mode, and ProjectOrTemplateId picks
 * the record. Page_Load runs on every request: it clears the error label, sets up the tree view,
 * and shows or hides controls by mode. Only the first, non-postback request calls MyLoadData to
 * fill the fields from the database. btnSave_Click then calls SaveInfo to write the typed values
 * back. Each database method opens its own DbProvider and closes it in finally. An EnumFlag
 * outcome recorded in the try/catch then decides which redirect, if any, follows.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for ProjectSetting.
	/// </summary>
	public class ProjectSetting : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.HtmlControls.HtmlTextArea txtDescription;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.CheckBox chkIsActive;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlAnchor btnSaveAsNewTemplate;
		protected System.Web.UI.WebControls.Label lblIsActive;
		protected System.Web.UI.HtmlControls.HtmlInputText txtName;
		protected Dynamsoft.ITA.Web.TreeView tvwProject;

		/// <summary>
		/// Only the exact string "True" selects template mode; "true", an empty value or any other
		/// text selects project mode.
		/// </summary>
		private bool GetIsTemplate()
		{
			if(UrlHelper.GetParameter("IsTemplate")=="True")
			{
				return true;

			}
			else
			{
				return false;
			}
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The label is reset on each request so that only errors raised during this request
			// are shown.
			lblErrMessage.Text="";
			// This runs before the IsPostBack check, so the tree is set up on postbacks as well as
			// on the first request.
			LoadTreeData();
			if(GetIsTemplate())
			{
				btnSaveAsNewTemplate.Visible=false;
				chkIsActive.Visible=false;
				lblIsActive.Visible=false;
				lblPageTitle.Text = HttpUtility.HtmlEncode("Project Template Setting");
			}
			else
			{
				lblPageTitle.Text = HttpUtility.HtmlEncode("Project Setting");
				// The link carries the same IsTemplate and ProjectOrTemplateId values, URL-encoded
				// by GetUrlParameter_withProject.
				btnSaveAsNewTemplate.HRef="ProjectSaveAsNewTemplate.aspx?"+GetUrlParameter_withProject();
			}
			// Fields are loaded only on the first request. On a postback the values the user typed
			// stay in the controls for SaveInfo to read.
			if(!IsPostBack)
			{
				MyLoadData();
			}
		}
		private void MyLoadData()
		{
			DbProvider dbProvider=null;
			EnumFlag isOperationSuccessful=EnumFlag.Init;

			try
			{
				dbProvider=new DbProvider();


				//check whether user has globle permission to operation on project template
				bool bHasGlobalPermission=false;
				// CheckGlobalPermission reports a missing permission by throwing. Any exception in
				// this block, including from GetCurrentUser or the User lookup, leaves
				// bHasGlobalPermission false and only hides the template button.
				try
				{
					User objUserForCheck=new User(AccountController.GetCurrentUser().GetUserId(),dbProvider);

					objUserForCheck.CheckGlobalPermission(EnumGlobalPermissionType.enumProjectTemplatesManagement);
					bHasGlobalPermission=true;
				}
				catch
				{
				}
				


				if(!bHasGlobalPermission)
				{
					btnSaveAsNewTemplate.Visible=false;
				}


				if(GetIsTemplate())
				{

					// int.Parse throws on a missing or non-numeric id. That exception reaches the
					// general catch and ends as a SystemException redirect.
					ProjectTemplate objProjectTemplate=new ProjectTemplate(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),dbProvider);
					txtName.Value=objProjectTemplate.GetName();
					txtDescription.Value=objProjectTemplate.GetDescription();
				}
				else
				{
					Project objProject=new Project(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),dbProvider);
					txtName.Value=objProject.GetName();

					txtDescription.Value=objProject.GetDescription();
					// Only projects carry an active flag; in template mode Page_Load has already
					// hidden the checkbox.
					chkIsActive.Checked=objProject.GetIsActive();
				}

				isOperationSuccessful=EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
				isOperationSuccessful=EnumFlag.ITAException;
				// Only the three not-exist codes lead to a redirect to Admin.aspx. Any other
				// ITAException leaves its message on the page.
				if(ex.GetExceptionEnum()==EnumITAException.enumProjectNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectOrTemplateNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectTemplateNotExist)
				{
					isOperationSuccessful=EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				if(GetIsTemplate())
				{
					lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
				}
				else
				{
					lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
				}



				isOperationSuccessful=EnumFlag.SystemException;
			}
			finally
			{
				// The connection is closed before either redirect below, so it is released on
				// every outcome.
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
				if(isOperationSuccessful==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/ProjectManage.aspx?"+GetUrlParameter_withProject());
				}
				if(isOperationSuccessful==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
				}

			}
		}

		/// <summary>
		/// Rebuilds the current request's identifying parameters, e.g.
		/// "IsTemplate=True&amp;ProjectOrTemplateId=12". It is used by the template link and by
		/// redirects that return to the ProjectManage page for the same item.
		/// </summary>
		private string GetUrlParameter_withProject()
		{
			string strUrl = "";
			strUrl += "IsTemplate=" + HttpUtility.UrlEncode(UrlHelper.GetParameter("IsTemplate"));
			strUrl += "&ProjectOrTemplateId=" + HttpUtility.UrlEncode(UrlHelper.GetParameter("ProjectOrTemplateId"));
			return strUrl;
		}
		/// <summary>
		/// Failures here only set the error label; the page keeps rendering without a redirect.
		/// </summary>
		private void LoadTreeData()
		{

			try
			{

				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_ProjectSetting,int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),GetIsTemplate()));

			}
			catch(ITAException ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			SaveInfo();
		}
		/// <summary>
		/// The stored name is read before SetInfo so that an error message can quote the record
		/// being edited. Both SetInfo paths store the description HTML-decoded.
		/// </summary>
		private void SaveInfo()
		{
			DbProvider dbProvider=null;
			string name="";

			EnumFlag isOperationSuccessful=EnumFlag.Init;

			try
			{

				dbProvider=new DbProvider();
				if(GetIsTemplate())
				{
					ProjectTemplate objProjectTemplate=new ProjectTemplate(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),dbProvider);
					name=objProjectTemplate.GetName();

					objProjectTemplate.SetInfo(txtName.Value,HttpUtility.HtmlDecode(txtDescription.Value));




				}
				else
				{
					Project objProject=new Project(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),dbProvider);
					name=objProject.GetName();






					objProject.SetInfo(txtName.Value,HttpUtility.HtmlDecode(txtDescription.Value),chkIsActive.Checked);
				}
				isOperationSuccessful=EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				if(GetIsTemplate())
				{
					// If loading the record itself failed, name is still empty, giving e.g. Error
					// editing project template "": followed by the message.
					lblErrMessage.Text=ERRORMESSAGEPREFIX_ProjectTemplateEDIT+"\""+HttpUtility.HtmlEncode(name)+"\": "+ex.Message;
				}
				else
				{
					lblErrMessage.Text=ERRORMESSAGEPREFIX_ProjectEDIT+"\""+HttpUtility.HtmlEncode(name)+"\": "+ex.Message;
				}
				// An ITAException other than not-exist keeps the user on the page with the message
				// and no redirect.
				isOperationSuccessful=EnumFlag.ITAException;

				if(ex.GetExceptionEnum()==EnumITAException.enumProjectNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectOrTemplateNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectTemplateNotExist)
				{
					isOperationSuccessful=EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
				isOperationSuccessful=EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
				if(isOperationSuccessful==EnumFlag.Success)
				{
					// A successful save returns to ProjectManage for the same project or template.
					UrlHelper.Redirect("ProjectManage/ProjectManage.aspx?"+GetUrlParameter_withProject());
				}
				else if(isOperationSuccessful==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
				else if(isOperationSuccessful==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
				}

			}
		}


		/// <summary>
		/// Prefixes for the edit error messages built in SaveInfo.
		/// </summary>
		private string ERRORMESSAGEPREFIX_ProjectTemplateEDIT="Error editing project template ";
		private string ERRORMESSAGEPREFIX_ProjectEDIT="Error editing project ";
		private string ERRORPREFIX="Error: ";

	}
}
