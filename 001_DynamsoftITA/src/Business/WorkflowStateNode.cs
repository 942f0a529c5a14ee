namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Tree node for one workflow state, linked to the issue type node it belongs to.
	/// </summary>
	public class WorkflowStateNode
	{
		/// <summary>
		/// The values are stored as given. The issue type node may be null, since nothing here
		/// checks it.
		/// </summary>
		public WorkflowStateNode(IssueTypeNode objIssueTypeNode, int iWorkflowStateId, string strStateName)
		{
			m_objIssueTypeNode = objIssueTypeNode;
			m_iWorkflowStateId = iWorkflowStateId;
			m_strStateName = strStateName;
		}

		/// <summary>
		/// Get the identifier of the work flow state.
		/// </summary>
		public int GetWorkflowStateId()
		{
			return m_iWorkflowStateId;
		}

		/// <summary>
		/// Get name of the state.
		/// </summary>
		public string GetStateName()
		{
			return m_strStateName;
		}

		/// <summary>
		/// Get the issue type node of the work flow state.
		/// </summary>
		public IssueTypeNode GetIssueTypeNode()
		{
			return m_objIssueTypeNode;
		}

		private int m_iWorkflowStateId;
		private string m_strStateName;
		private IssueTypeNode m_objIssueTypeNode;
	}
}
