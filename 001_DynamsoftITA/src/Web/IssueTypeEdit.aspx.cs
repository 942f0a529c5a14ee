/*
 * Edits the name and description of the issue type given by the IssueTypeId URL parameter. Each
 * request resets the title and error label and points the navigation tree at the issue types of
 * the project or template named in the URL. Only the first request loads the stored values into
 * the inputs. Saving writes the inputs back and returns to the issue type list with the same
 * IsTemplate and ProjectOrTemplateId parameters. A missing issue type leads to an error page that
 * returns to Admin.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Page for editing an issue type.
	/// </summary>
	public class IssueTypeEdit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;

		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;

		protected System.Web.UI.HtmlControls.HtmlInputText txtName;
		protected System.Web.UI.HtmlControls.HtmlTextArea txtDescription;

		protected TreeView tvwProject;

		private const string ERRORMESSAGEPREFIX = "Error editing issue type ";
		private const string ERRORPREFIX = "Error: ";

		#region "Boolean GetIsTemplate()"
		/// <summary>
		/// Get IsTemplate param from the url
		/// </summary>
		private bool GetIsTemplate()
		{
			// Only the exact, case-sensitive string "True" counts; a missing or different value
			// gives false.
			if(UrlHelper.GetParameter("IsTemplate")=="True")
				return true;
			return false;
		}
		#endregion "Boolean GetIsTemplate()"
		#region "void Page_Load()"
		private void Page_Load(object sender, System.EventArgs e)
		{
			lblPageTitle.Text = HttpUtility.HtmlEncode("Edit Issue Type");			
			lblErrMessage.Text="";

			LoadTreeData();

			if(!IsPostBack)
				MyInit();

		}
		#endregion "void Page_Load()"
		#region "void MyInit()"
		/// <summary>
		/// If IssueTypeId is missing or not numeric, int.Parse throws a SystemException. That takes
		/// the second catch and leads to an error page that returns to the issue type list.
		/// </summary>
		private void MyInit()
		{
			DbProvider objProvider = null;
			EnumFlag enumflag = EnumFlag.Init;
			try
			{
				objProvider = new DbProvider();
				IssueType objIssueType = new IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")), objProvider);
				
				txtName.Value = objIssueType.GetName();
				txtDescription.Value = objIssueType.GetDescription();

				enumflag = EnumFlag.Success;
				
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				// Other ITA errors leave their message in the label without redirecting.
				if(ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist )
				{
					enumflag = EnumFlag.NotExistException;
				}
				else
				{
					enumflag = EnumFlag.ITAException;
				}
			}
			catch(SystemException ex1)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + ex1.Message);
				enumflag = EnumFlag.SystemException;
			}
			finally
			{
				if(objProvider != null)
					objProvider.CloseConnection();
				if(enumflag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/IssueTypeManage/IssueTypeList.aspx?" + GetUrlParameter_withProject());
				}
				else if(enumflag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}
		}
		#endregion "void MyInit() "
		#region "string GetUrlParameter_withProject()"
		/// <summary>
		/// Get the parameter information of project
		/// </summary>
		/// <returns>parameter:IsTemplate, and ProjectOrTemplateId</returns>
		private string GetUrlParameter_withProject()
		{
			string strRequestParameter = "";
			// Copies both values as they are from the current URL, for example
			// "IsTemplate=True&ProjectOrTemplateId=5"; a null or empty value produces an empty
			// assignment.
			strRequestParameter += "IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
			strRequestParameter += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
			return strRequestParameter;
		}
		#endregion "string GetUrlParameter_withProject()"

		#region "void LoadTreeData()"
		private void LoadTreeData()
		{
			try
			{
				// int.Parse throws on a missing or non-numeric ProjectOrTemplateId. The generic
				// catch turns that into a label message instead of failing the page.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypesManagement, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate()));
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}
		#endregion "void LoadTreeData()"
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

		#region btnSave Click
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			SaveInfo();
		}
		#endregion

		#region btnCancel Click
		private void btnCancel_Click(object sender, System.EventArgs e)
		{			
			UrlHelper.Redirect("ProjectManage/IssueTypeManage/IssueTypeList.aspx?" + GetUrlParameter_withProject());
		}
		#endregion

		#region "void SaveInfo()"
		/// <summary>
		/// Reloads the issue type and keeps its current name before saving, so an error message can
		/// name it. If loading fails, the name stays empty and the message shows empty quotes.
		/// </summary>
		private void SaveInfo()
		{
			DbProvider	objProvider = null;
			string strObjectName = "";
			EnumFlag enumflag = EnumFlag.Init;
			try
			{
				objProvider = new	DbProvider();
				IssueType objIssueType = new IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")), objProvider);
				strObjectName = objIssueType.GetName();
				// The description is HTML-decoded before it is stored; the name is passed as
				// typed.
				objIssueType.SetIssueTypeInfo(txtName.Value, HttpUtility.HtmlDecode(txtDescription.Value));
				
				enumflag = EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(strObjectName)+ "\": " + ex.Message ;
				if(ex.GetExceptionEnum()==EnumITAException.enumIssueTypeNotExist)
				{
					enumflag = EnumFlag.NotExistException;
				}
				else
				{
					enumflag = EnumFlag.ITAException;
				}
			}
			catch(Exception ex2)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex2.Message);
				enumflag = EnumFlag.SystemException;
			}
			finally
			{
				if(objProvider != null)
					objProvider.CloseConnection();
				// Success and not-exist both redirect. A plain ITAException falls through, so the
				// page stays with the message. A system error uses the error page overload without
				// a return address.
				if(enumflag == EnumFlag.Success)
				{
					UrlHelper.Redirect("ProjectManage/IssueTypeManage/IssueTypeList.aspx?" + GetUrlParameter_withProject());
				}
				else if(enumflag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
				else if(enumflag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
			}

		}
		#endregion "void SaveInfo()"
	}
}
