namespace Dynamsoft.ITA.Business 
{
	using System.Web;
	using System.Web.Security;
	using Dynamsoft.ITA.Framework;

	/// <summary>
	/// 
	/// This class is designed for the workflow transition relation about issue type.
	/// 
	/// </summary>



	public class WorkflowTransitionNode {

		IssueTypeNode m_objIssueTypeNode;
		
		int m_iWorkflowTransitionId;
        string m_strTransitionName;

		int m_iOrigWorkflowStateId;
		/// <summary>
		/// The names are stored alongside the ids as given. Nothing here checks that a name matches
		/// its id.
		/// </summary>
		string m_strOrigWorkflowStateName;

		int m_iDestWorkflowStateId;
		string m_strDestWorkflowStateName;
		
		FieldNodeArray m_aryFieldNodeArray;

		/// <summary>
		/// Constructor
		/// </summary>
		public WorkflowTransitionNode( IssueTypeNode objIssueTypeNode,
				int iWorkflowTransitionId,
                string strTransitionName,
	            int iOrigWorkflowStateId,
	            string strOrigWorkflowStateName,
	            int iDestWorkflowStateId,
	            string strDestWorkflowStateName
		   ) 
		{
			m_objIssueTypeNode = objIssueTypeNode;
	
			m_iWorkflowTransitionId = iWorkflowTransitionId;
			m_strTransitionName = strTransitionName;
			m_iOrigWorkflowStateId = iOrigWorkflowStateId;
			m_strOrigWorkflowStateName = strOrigWorkflowStateName;
			m_iDestWorkflowStateId = iDestWorkflowStateId;
			m_strDestWorkflowStateName = strDestWorkflowStateName;
			
            // The field list always starts empty and is never null. Callers fill it through
            // GetFieldNodeArray.
            m_aryFieldNodeArray = new FieldNodeArray();
		}


		/// <summary>
		/// Returns the issue type node object that the workflow is bind to.
		/// </summary>
		public IssueTypeNode GetIssueTypeNode() {
			return m_objIssueTypeNode;
		}
		/// <summary>
		/// Returns the transition node id
		/// </summary>
		public int GetWorkflowTransitionId() {
			return m_iWorkflowTransitionId;
		}
		/// <summary>
		/// Returns the transition name
		/// </summary>
		public string GetTransitionName() {
			return m_strTransitionName;
		}
		/// <summary>
		/// Returns the orig state id
		/// </summary>
		public int GetOrigWorkflowStateId() {
			return m_iOrigWorkflowStateId;
		}

		/// <summary>
		/// Returns the orig state name
		/// </summary>
		public string GetOrigWorkflowStateName() {
			return m_strOrigWorkflowStateName;
		}

		/// <summary>
		/// Returns the dest state id
		/// </summary>
		public int GetDestWorkflowStateId() {
			return m_iDestWorkflowStateId;
		}

		/// <summary>
		/// Returns the dest state name
		/// </summary>
		public string GetDestWorkflowStateName() {
			return m_strDestWorkflowStateName;
		}

		/// <summary>
		/// Returns the field list object array that the transition have bind.
		/// </summary>
		public FieldNodeArray GetFieldNodeArray() {
			return m_aryFieldNodeArray;
		}
		
	}
}
