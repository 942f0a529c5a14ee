/*
 * Edits one workflow transition: its name, origin state and destination state. Every request,
 * postbacks included, resolves the transition id from the query string, loads the owning issue
 * type and its project or template into fields, and points the navigation tree at the transition
 * node. Only the first request fills the two state lists. The destination list depends on the
 * selected origin, so it is rebuilt after the origin list is first filled and again whenever the
 * origin changes. Each step opens and closes its own DbProvider and writes errors to
 * lblErrMessage, redirecting to Admin.aspx for most missing-object errors.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// TransitionEdit 的摘要说明。
	/// </summary>
	public class TransitionEdit : System.Web.UI.Page
	{
		private string ERRORMESSAGEPREFIX = "Error editing transition ";
		private string ERRORPREFIX = "Error: ";
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.DropDownList ddlOriState;
        protected System.Web.UI.WebControls.DropDownList ddlDesState;
        protected System.Web.UI.WebControls.LinkButton btnSave;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
		
		protected System.Web.UI.HtmlControls.HtmlInputText txtTransition;
		/// <summary>
		/// Set by GetParameter on every request and used by the tree, the save redirect and the
		/// cancel link.
		/// </summary>
		private int m_iIssueTypeId;		
		private int m_iProjectOrTemplateId;
		protected TreeView tvwProject;
		/// <summary>
		/// Stays true until GetParameter reads the issue type's template flag; LoadTreeData passes
		/// it to the tree.
		/// </summary>
		private bool m_isTemplate = true;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
		}

		/// <summary>
		/// GetParameter must run before LoadTreeData, which needs the issue type and project ids it
		/// fills. Both run before click events, so btnSave and btnCancel see these fields already
		/// set.
		/// </summary>
		private void Initialize()
		{
			lblPageTitle.Text = "Edit Transition";
			ClearErrorInformation();
			GetParameter();
			LoadTreeData();
			// On postbacks the lists are not rebuilt here, so the event handlers read the
			// selections that were posted back.
			if(!IsPostBack)
			{
				InitialDdlValue();
			}
		}

		private void InitialDdlValue()
		{
			EnumFlag iFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;
			string strCurrentToEditTransitionName = "";
			WorkflowStateArray arrStates = new WorkflowStateArray();
			try
			{
				ddlOriState.Items.Clear();
				objDbProvider = new DbProvider();
				WorkflowTransition wftTransitionCurrent = new WorkflowTransition(GetTransitionId(),objDbProvider);
				arrStates = wftTransitionCurrent.GetOrigStatesForEdit();
				strCurrentToEditTransitionName = wftTransitionCurrent.GetTransitionName();
				txtTransition.Value = strCurrentToEditTransitionName;
				WorkflowTransitions wftCurrentTransitions = new WorkflowTransitions(m_iIssueTypeId,objDbProvider);
				// A blank item with value "0" is offered when the issue type has no start
				// transition or this transition's origin id is 0, so an origin of 0 can be shown
				// and chosen.
				if(wftCurrentTransitions.GetStartTransition() == null || wftTransitionCurrent.GetOrigWorkflowStateId() == 0)
				{
					ddlOriState.Items.Add(new ListItem("","0"));
				}
				foreach(WorkflowState wftState in arrStates)
				{
					ddlOriState.Items.Add(new ListItem(wftState.GetStateName(),wftState.GetWorkflowStateId().ToString()));
				}
				// Selects the item that matches the stored origin id and stops there; earlier
				// items are deselected and later ones are left untouched. With no match nothing is
				// selected, and the list shows its first item.
				foreach(ListItem liItem in ddlOriState.Items)
				{
					if(liItem.Value == wftTransitionCurrent.GetOrigWorkflowStateId().ToString())
					{
						liItem.Selected = true;
						break;
					}
					else
					{
						liItem.Selected = false;
					}
				}
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
				// An ITAException of any other kind leaves the flag at Init, so the message is
				// shown without a redirect.
				if (ite.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					iFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
				}
				else if (iFlag == EnumFlag.SystemException)
				{
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/TransitionList.aspx?TransitionId=" + GetTransitionId());
				}
			}
			// Runs after the finally block, so the destination list is built from whatever origin
			// ended up selected above.
			SetDestState();
		}

		private void SetDestState()
		{
			EnumFlag iFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;
			string strCurrentToEditTransitionName = "";
			try
			{
				objDbProvider = new DbProvider();
				// Rebuilds the destination items first, because the stored destination can only be
				// selected among the states returned for the current origin.
				RefreshDestStatusDropdownList();
				WorkflowTransition wftTransitionCurrent = new WorkflowTransition(GetTransitionId(),objDbProvider);
				strCurrentToEditTransitionName = wftTransitionCurrent.GetTransitionName();
				// If the stored destination is not among those states, nothing is selected
				// explicitly.
				foreach(ListItem liItem in ddlDesState.Items)
				{
					if(liItem.Value == wftTransitionCurrent.GetDestWorkflowStateId().ToString())
					{
						liItem.Selected = true;
						break;
					}
					else
					{
						liItem.Selected = false;
					}
				}
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
				if (ite.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					iFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.NotExistException)
				{
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
				else if (iFlag == EnumFlag.SystemException)
				{
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/TransitionList.aspx?TransitionId=" + GetTransitionId());
				}
			}
		}

		private void RefreshDestStatusDropdownList()
		{
			EnumFlag iFlag = EnumFlag.Init;
			WorkflowStateArray arrStates = new WorkflowStateArray();
			DbProvider objDbProvider = null;
			try
			{
				// Cleared first so that repeated calls, from SetDestState and from each origin
				// change, do not pile up items.
				ddlDesState.Items.Clear();
				objDbProvider = new DbProvider();
				WorkflowTransition wftTransitionCurrent = new WorkflowTransition(GetTransitionId(),objDbProvider);
				string strOrigStateId = ddlOriState.SelectedValue;
				// SelectedValue is empty only when the origin list has no items, and the
				// destination list then stays empty. The blank origin item passes 0, and so does a
				// non-numeric value.
				if(strOrigStateId!="")
				{
					int iOrigStatusId = 0;
					try
					{
						iOrigStatusId = Convert.ToInt32(strOrigStateId);
					}
					catch(Exception)
					{
					}
					arrStates = wftTransitionCurrent.GetDestStatesForEdit(iOrigStatusId);
				}
				foreach(WorkflowState wftState in arrStates)
				{
					ddlDesState.Items.Add(new ListItem(wftState.GetStateName(),wftState.GetWorkflowStateId().ToString()));
				}
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
				if (ite.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					iFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.NotExistException)
				{
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
				else if (iFlag == EnumFlag.SystemException)
				{
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/TransitionList.aspx?TransitionId=" + GetTransitionId());
				}
			}
		}

		private void ClearErrorInformation()
		{
			lblErrMessage.Text = "";
		}

		private void LoadTreeData()
		{
			try
			{
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_TransitionEdit,m_iProjectOrTemplateId,m_isTemplate,m_iIssueTypeId,GetTransitionId(),0));
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
            this.ddlOriState.SelectedIndexChanged += new System.EventHandler(this.ddlOriState_SelectedIndexChanged);
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void EditTransition()
		{
			DbProvider objDbProvider = null;
			string strCurrentTransitionName = "";
			EnumFlag iFlag = EnumFlag.Init;
			try
			{
				// Empty selections raise ITAExceptions that are not not-exist kinds, so they reach
				// the catch below without a redirect and the message appears on the page.
				if(ddlOriState.SelectedValue == "")
				{
					throw new ITAException(EnumITAException.enumTransitionOrigStateNotExist);
				}
				if(ddlDesState.SelectedValue == "")
				{
					throw new ITAException(EnumITAException.enumTransitionDestStateNotExist);
				}

				objDbProvider = new DbProvider();
				// A failed conversion leaves the id at 0; the blank origin item also yields 0.
				int iOrgWorkflowStateId = 0;
				try
				{
					iOrgWorkflowStateId = Convert.ToInt32(ddlOriState.SelectedValue);
				}
				catch(Exception)
				{
				}
				int iDestWorkflowStateId = 0;
				try
				{
					iDestWorkflowStateId = Convert.ToInt32(ddlDesState.SelectedValue);
				}
				catch(Exception)
				{
				}
				WorkflowTransition wftTransitionCurrent = new WorkflowTransition(GetTransitionId(),objDbProvider);
				// Read before saving so an error message can quote the current name, e.g. Error
				// editing transition "Resolve": <message>.
				strCurrentTransitionName = wftTransitionCurrent.GetTransitionName();
				wftTransitionCurrent.SetTransitionInfo(txtTransition.Value.Trim(),iOrgWorkflowStateId,iDestWorkflowStateId);
				iFlag = EnumFlag.Success;
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(strCurrentTransitionName) + "\": " + ite.Message;
				iFlag = EnumFlag.ITAException;
				// enumTransitionNotExist is not in this list, so a missing transition at save time
				// is reported on the page rather than redirected.
				if (ite.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					iFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.Success)
				{
					// Returns to the transition list of the issue type found by GetParameter.
					UrlHelper.Redirect("ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + m_iIssueTypeId);
				}
				else if (iFlag == EnumFlag.SystemException)
				{
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + m_iIssueTypeId);
				}
				else if (iFlag == EnumFlag.NotExistException)
				{
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}
		}

		/// <summary>
		/// Returns 0 when TransitionId is absent, empty, non-numeric or outside the int range; for
		/// example, "12" gives 12 and "abc" gives 0.
		/// </summary>
		private int GetTransitionId()
		{
			int iTransitionId = 0;
			if(UrlHelper.GetParameter("TransitionId") != null && UrlHelper.GetParameter("TransitionId") != "")
			{
				try
				{
					iTransitionId = Convert.ToInt32(UrlHelper.GetParameter("TransitionId"));
				}
				catch(Exception)
				{
				}
			}
			return iTransitionId;
		}

		/// <summary>
		/// Walks from the transition to its issue type, then to that issue type's project or
		/// template, filling the three fields that the tree and redirects rely on. Fields not
		/// reached before a failure keep their defaults of 0 and true.
		/// </summary>
		private void GetParameter()
		{
			EnumFlag iFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				WorkflowTransition wftTransitionCurrent = new WorkflowTransition(GetTransitionId(),objDbProvider);
				m_iIssueTypeId = wftTransitionCurrent.GetIssueTypeId();
				IssueType itTypeCurrent = new IssueType(m_iIssueTypeId,objDbProvider);
				m_iProjectOrTemplateId = itTypeCurrent.GetProjectOrTemplateId();
				m_isTemplate = itTypeCurrent.GetIsProjectTemplate();
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
				iFlag = EnumFlag.ITAException;
				if (ite.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					iFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.NotExistException)
				{
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
				else if (iFlag == EnumFlag.SystemException)
				{
                    // The loaders return to the list by TransitionId, while save and cancel use
                    // IssueTypeId.
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/TransitionList.aspx?TransitionId=" + GetTransitionId());
				}
			}
		}

		/// <summary>
		/// Rebuilds the destination choices for the newly selected origin; because the list is
		/// cleared, the previous destination selection is not kept.
		/// </summary>
		private void ddlOriState_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RefreshDestStatusDropdownList();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Relies on m_iIssueTypeId having been set by GetParameter during Page_Load.
			UrlHelper.Redirect("ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + m_iIssueTypeId);		
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			EditTransition();
		}
	}
}
