/*
 * Confirmation page that removes a field's configuration either from an issue type or from a
 * workflow transition, chosen by the IsFromIssueType query parameter. Every request runs
 * Initialize from Page_Load, postbacks included. Load fires before button events, so GetParameter
 * has already filled the issue type, transition and project or template ids before btnYes_Click
 * deletes anything. The redirect back to the field list is built from those ids. Each database
 * step opens its own DbProvider and closes it in finally. ITAExceptions switch the page to an
 * error view, "not exist" kinds redirect to Admin.aspx, and other exceptions go to the error page
 * with a return link to the field list.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
namespace Dynamsoft.ITA.Web
{
	public class FieldRemove : System.Web.UI.Page
	{
		/// <summary>
		/// Used only when deletion fails; the quoted field name follows it.
		/// </summary>
		private string ERRORMESSAGEPREFIX = "Error deleting field ";
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;

		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;

		private string ERRORPREFIX = "Error: ";
		protected TreeView tvwProject;
		/// <summary>
		/// Filled by GetParameter. In issue-type mode m_iTransitionId is 0, and if GetParameter
		/// fails the ids stay 0 and m_isTemplate stays true.
		/// </summary>
		private int m_iIssueTypeId;
		private int m_iProjectOrTemplateId;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
		private int m_iTransitionId;
		private bool m_isTemplate = true;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
		}

		private void Initialize()
		{
			// The order matters. The labels are reset first so later error handlers can override
			// them, and GetParameter must set the ids before the tree and any redirect URLs use
			// them.
			ClearErrorInformation();
			GetParameter();
			LoadTreeData();
			InitialMessage();

		}

		private void InitialMessage()
		{
			// Loads the field configuration and its owner again by id to build the prompt,
			// HTML-encoding both names.
			EnumFlag enumFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;
			string sFieldName = "";
			try
			{
				objDbProvider = new DbProvider();
				if (IsFromIssueType())
				{
					FieldInIssueType objFieldInIssueType = new FieldInIssueType(GetFieldConfigurationId(), objDbProvider);
					IssueType objIssueType = new IssueType(objFieldInIssueType.GetIssueTypeId(), objDbProvider);
					sFieldName = objFieldInIssueType.GetField().GetFieldName();
					lblComfirm.Text = "Remove the field \"" + HttpUtility.HtmlEncode(sFieldName) + "\" from the issue type \"" + HttpUtility.HtmlEncode(objIssueType.GetName()) + "\"?";
				}
				else
				{
					FieldInTransition objFieldInTransition = new FieldInTransition(GetFieldConfigurationId(), objDbProvider);
					WorkflowTransition objTransition = new WorkflowTransition(objFieldInTransition.GetWorkflowTransitionId(), objDbProvider);
					sFieldName = objFieldInTransition.GetField().GetFieldName();
					lblComfirm.Text = "Remove the field \"" + HttpUtility.HtmlEncode(sFieldName) + "\" from the transition \"" + HttpUtility.HtmlEncode(objTransition.GetTransitionName()) + "\"?";
				}

			}
			catch (ITAException objECCException)
			{
				lblComfirm.Text = ERRORPREFIX + objECCException.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				enumFlag = EnumFlag.ITAException;
				// These kinds mean the field, transition, issue type or project is gone, so the
				// user is sent to Admin.aspx rather than back to the field list.
				if (objECCException.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
					objECCException.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
					objECCException.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception objException)
			{
				lblComfirm.Text = ERRORPREFIX + objException.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				// Other ITAExceptions do not redirect; the page stays in its error view with Yes
				// hidden and No relabelled "Return".
				if (enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?" + this.GetUrlParameter_withFieldConfiguration());
				}
				else if (enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
				}
			}
		}

		/// <summary>
		/// Builds the query string for the field list from ids set by GetParameter, for example
		/// issue type 12 gives "IssueTypeId=12&amp;IsFromIssueType=1", and transition 7 gives
		/// "TransitionId=7&amp;IsFromIssueType=0".
		/// </summary>
		private string GetUrlParameter_withFieldConfiguration()
		{
			string sUrlPara = "";
			if (IsFromIssueType())
			{
				sUrlPara += "IssueTypeId=" + m_iIssueTypeId;

				sUrlPara += "&IsFromIssueType=1";

			}
			else
			{
				sUrlPara += "TransitionId=" + m_iTransitionId;

				sUrlPara += "&IsFromIssueType=0";

			}
			return sUrlPara;
		}

		/// <summary>
		/// Points the tree at the issue type's field node or the transition's field-rules node.
		/// Failures only fill lblErrMessage and do not redirect.
		/// </summary>
		private void LoadTreeData()
		{
			try
			{
				if (IsFromIssueType())
				{
					tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId));
				}
				else
				{
					tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, m_iTransitionId, 0));
				}
			}
			catch (ITAException objECCException)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objECCException.Message);
			}
			catch (Exception objException)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objException.Message);
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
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
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?" + this.GetUrlParameter_withFieldConfiguration());
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteFieldConfiguration();
		}

		/// <summary>
		/// Reads the field name before Delete so a failure message can name the field; if the
		/// lookup itself throws, the name stays empty.
		/// </summary>
		private void DeleteFieldConfiguration()
		{
			EnumFlag enumFlag = EnumFlag.Init;
			string sFieldName = "";
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				if (IsFromIssueType())
				{
					FieldInIssueType objFieldInIssueType = new FieldInIssueType(GetFieldConfigurationId(), objDbProvider);
					sFieldName = objFieldInIssueType.GetField().GetFieldName();
					objFieldInIssueType.Delete();
				}
				else
				{
					FieldInTransition objFieldInTransition = new FieldInTransition(GetFieldConfigurationId(), objDbProvider);
					sFieldName = objFieldInTransition.GetField().GetFieldName();
					objFieldInTransition.Delete();
				}
				// Reached only if Delete returned without throwing; only this flag leads back to
				// the field list by plain redirect.
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException objECCException)
			{
				lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(sFieldName) + "\": " + objECCException.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				enumFlag = EnumFlag.ITAException;
			}
			catch (Exception objException)
			{
				lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(sFieldName) + "\": " + objException.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				// Unlike the load path, no "not exist" case is singled out here: an ITAException
				// of any kind leaves the page on its error view.
				if (enumFlag == EnumFlag.Success)
				{
					UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?" + this.GetUrlParameter_withFieldConfiguration());
				}
				else if (enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?" + this.GetUrlParameter_withFieldConfiguration());
				}
			}
		}

		/// <summary>
		/// Returns 0 when the parameter is missing, empty or not a valid Int32, for example "abc"
		/// or "2147483648".
		/// </summary>
		private int GetFieldConfigurationId()
		{
			int iFieldConfigurationId = 0;
			if (UrlHelper.GetParameter("FieldConfigurationId") != null && UrlHelper.GetParameter("FieldConfigurationId") != "")
			{
				try
				{
					iFieldConfigurationId = Convert.ToInt32(UrlHelper.GetParameter("FieldConfigurationId"));
				}
				catch (System.Exception)
				{
				}
			}
			return iFieldConfigurationId;
		}

		/// <summary>
		/// Puts the page back in its confirmation look on every request before any error handler
		/// can change it.
		/// </summary>
		private void ClearErrorInformation()
		{
			lblErrMessage.Text = "";
			lblPageTitle.Text = "Confirmation";
			imgIcon.Src = "../../images/warningIcon.gif";
		}

		/// <summary>
		/// In transition mode the transition's own issue type is used. The issue type then gives
		/// the owning project or template and whether it is a template, which the tree needs.
		/// </summary>
		private void GetParameter()
		{
			EnumFlag enumFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				if (this.IsFromIssueType())
				{
					FieldInIssueType objFieldInIssueType = new FieldInIssueType(GetFieldConfigurationId(), objDbProvider);
					m_iIssueTypeId = objFieldInIssueType.GetIssueTypeId();
					m_iTransitionId = 0;
				}
				else
				{
					FieldInTransition objFieldInTransition = new FieldInTransition(GetFieldConfigurationId(), objDbProvider);
					m_iIssueTypeId = objFieldInTransition.GetIssueTypeId();
					m_iTransitionId = objFieldInTransition.GetWorkflowTransitionId();
				}
				IssueType objIssueType = new IssueType(m_iIssueTypeId, objDbProvider);
				m_iProjectOrTemplateId = objIssueType.GetProjectOrTemplateId();
				this.m_isTemplate = objIssueType.GetIsProjectTemplate();
			}
			catch (ITAException objECCException)
			{
				lblComfirm.CssClass = "fontred14B";
				lblComfirm.Text = ERRORPREFIX + objECCException.Message;
				btnYes.Visible = false;
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				btnNo.Text = "Return";
				enumFlag = EnumFlag.ITAException;
				if (objECCException.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
					objECCException.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
					objECCException.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					objECCException.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception objException)
			{
				lblComfirm.Text = ERRORPREFIX + objException.Message;
				enumFlag = EnumFlag.SystemException;

			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				if (enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?" + GetUrlParameter_withFieldConfiguration());
				}
				else if (enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
				}
			}
		}

		/// <summary>
		/// Defaults to issue-type mode. A missing, empty or unparsable value gives true, and "1"
		/// gives true; any other integer, such as "0", "2" or "-1", gives false.
		/// </summary>
		private bool IsFromIssueType()
		{
			bool IsFromIssueType = true;
			if (UrlHelper.GetParameter("IsFromIssueType") != null && UrlHelper.GetParameter("IsFromIssueType") != "")
			{
				try
				{
					int iIsFromIssueType = Convert.ToInt32(UrlHelper.GetParameter("IsFromIssueType"));
					if (iIsFromIssueType == 1)
					{
						IsFromIssueType = true;
					}
					else
					{
						IsFromIssueType = false;
					}
				}
				catch (System.Exception)
				{
				}
			}
			return IsFromIssueType;
		}
	}
}
