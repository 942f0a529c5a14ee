/*
 * Renders the project or template administration tree into a Literal and highlights the node for
 * the current admin page. On each load, and on ReBind, Draw asks ProjectTreePopulate for the tree.
 * PerProcessing turns the TreeViewParameter into a node id string, and ProcessOpenNodes opens that
 * node and its ancestors before RenderTree writes the HTML. SetTreeViewParameter must be called
 * before Load, because every step reads that parameter.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	///		Summary description for TreeView.
	/// </summary>
	public class TreeView : System.Web.UI.UserControl
	{
		/// <summary>
		/// Receives the rendered tree HTML or an "Error: " message.
		/// </summary>
		protected System.Web.UI.WebControls.Literal litTree;
		private Dynamsoft.ITA.Framework.Tree m_objTree;
		private TreeViewParameter m_objTreeViewParameter;

		public void SetTreeViewParameter(TreeViewParameter objTreeViewParameter)
		{
			m_objTreeViewParameter = objTreeViewParameter;
		}

		/// <summary>
		/// Redraws with the current parameter, for a page that changes it after Load has already
		/// drawn the tree.
		/// </summary>
		public void ReBind()
		{
			Draw();
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			Draw();
		}

		/// <summary>
		/// Errors are shown inside the control instead of propagating. A missing project or
		/// template also sends the user to the error page, with Admin.aspx as the way back. A null
		/// parameter surfaces as a NullReferenceException, which is a SystemException, so it is
		/// shown as text too.
		/// </summary>
		private void Draw()
		{
			bool redirect = false;
			try
			{
				Dynamsoft.ITA.Framework.Tree objTreeView = LoadTreeData();
				m_objTree = objTreeView;
				if (m_objTree != null)
				{
					PerProcessing(ref m_objTree);
					litTree.Text = m_objTree.RenderTree(UrlHelper.GetApplicationPath() + "/");
				}
			}
			catch (ITAException exp)
			{
				if (exp.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| exp.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					redirect = true;
				}
				litTree.Text = "Error: " + exp.Message;
			}
			catch (System.SystemException exp)
			{
				litTree.Text = "Error: " + exp.Message;
			}

			if (redirect)
			{
				// Runs after the catch blocks, so the redirect carries the message already written
				// to litTree.
				UrlHelper.RedirectErrorPage(litTree.Text, "Admin.aspx");
			}
		}

		private void PerProcessing(ref Dynamsoft.ITA.Framework.Tree objTree)
		{
			string strSelectedNodeId = "";
			EnumTreeManageNodeType enumNodeType = m_objTreeViewParameter.TreeManageNodeType;
			switch (enumNodeType)
			{
				case EnumTreeManageNodeType.Project:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId;
					break;
				case EnumTreeManageNodeType.Project_ProjectSetting:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M0";
					break;
				case EnumTreeManageNodeType.Project_SecurityManagement:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M1";
					break;
				case EnumTreeManageNodeType.Project_IssueTypesManagement:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2";
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Manage:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId;
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U0";
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U0F" + m_objTreeViewParameter.FieldId;
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Workflow:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U1";
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_States:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U1W0";
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_States_State:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U1W0S" + m_objTreeViewParameter.StateId;
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U1W1";
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U1W1T" + m_objTreeViewParameter.TransitionId;
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_TransitionEdit:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U1W1T" + m_objTreeViewParameter.TransitionId + "K0";
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_SetPermission:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U1W1T" + m_objTreeViewParameter.TransitionId + "K1";
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U1W1T" + m_objTreeViewParameter.TransitionId + "K2";
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules_Field:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U1W1T" + m_objTreeViewParameter.TransitionId + "K2R" + m_objTreeViewParameter.TransitionFieldId;
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Form:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U2";
					break;
				case EnumTreeManageNodeType.Project_IssueTypeManage_Notification:
					strSelectedNodeId = "P" + m_objTreeViewParameter.ProjectOrTemplateId + "M2I" + m_objTreeViewParameter.IssueTypeId + "U3";
					break;
            }

			// Passes the same id twice: the first call finds the selected node itself, and later
			// calls climb through ParentId.
			ProcessOpenNodes(ref objTree, strSelectedNodeId, strSelectedNodeId);
		}

		/// <summary>
		/// Scans the flat NodeCollection for strSelectedNodeParentId, opens that node and sets its
		/// class ("selected" for the target, empty for ancestors), then recurses on its ParentId.
		/// Recursion stops as soon as no node has the sought id. If the target id is absent,
		/// nothing is opened.
		/// </summary>
		private void ProcessOpenNodes(ref Dynamsoft.ITA.Framework.Tree objTree, string strSelectedNodeId, string strSelectedNodeParentId)
		{
			//Open parent nodes recursively
			for (int i = 0; i < objTree.NodeCollection.Count; i++)
			{
				Dynamsoft.ITA.Framework.TreeNode objTreeNode = (Dynamsoft.ITA.Framework.TreeNode)objTree.NodeCollection[i];
				if (objTreeNode.Id == strSelectedNodeParentId)
				{
					objTreeNode.IsOpen = true;
					//Selected node
					if (objTreeNode.Id == strSelectedNodeId)
					{
						objTreeNode.CssClass = "selected";
					}
					else
					{
						objTreeNode.CssClass = "";
					}
					//get parent
					ProcessOpenNodes(ref objTree, strSelectedNodeId, objTreeNode.ParentId);
					// Stops scanning once a match is handled, so only the first node with a given
					// id is used.
					return;
				}
			}
		}


		/// <summary>
		/// Uses its own DbProvider and closes it in finally whether or not building the tree
		/// succeeds; exceptions go on to Draw.
		/// </summary>
		private Dynamsoft.ITA.Framework.Tree LoadTreeData()
		{
			DbProvider objDbProvider = null;
			Dynamsoft.ITA.Framework.Tree objTreeView = null;
			try
			{
				objDbProvider = new DbProvider();
				Dynamsoft.ITA.UISupport.ProjectTreePopulate objPopulate = new Dynamsoft.ITA.UISupport.ProjectTreePopulate(m_objTreeViewParameter.ProjectOrTemplateId, m_objTreeViewParameter.IsTemplate, objDbProvider);
				objTreeView = objPopulate.GetProjectTree();
			}
			catch (ITAException exp)
			{
				throw exp;
			}
			catch (System.Exception exp)
			{

				throw exp;
			}
			finally
			{
				if (objDbProvider != null)
					objDbProvider.CloseConnection();
			}
			return objTreeView;
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so Page_Load is attached to Load before the
		/// page raises it.
		/// </summary>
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
