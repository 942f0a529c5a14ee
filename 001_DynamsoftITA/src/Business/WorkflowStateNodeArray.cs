namespace Dynamsoft.ITA.Business
{

	using System;
	using System.Collections;
    

	/// <summary>
	/// WorkflowNodeArray define a array object to hold all the workflow indexs that have been seccussfully loaded.
	/// </summary>
	public class WorkflowStateNodeArray : CollectionBase
	{
		//a collection used to find state name is exist.
		private Hashtable m_hashStateName;

		public WorkflowStateNodeArray() {
			m_hashStateName = new Hashtable();
		}		

		/// <summary>
		/// Adds the specified workflow node to the end of the array.
		/// </summary>
		public void Add(WorkflowStateNode objWorkflowStateNode) {
			//mark the return int variable named index
			int index = List.Add(objWorkflowStateNode);
			//add the kv into hashstatename
			// State names may differ only in case; the first such state keeps the key.
			if (!m_hashStateName.Contains(objWorkflowStateNode.GetStateName().ToLower()))
			{
				m_hashStateName.Add(objWorkflowStateNode.GetStateName().ToLower(), index);
			}
		}

		/// <summary>
		/// Returns the workflow node at the specified index in the array.
		/// </summary>
		public WorkflowStateNode Get(int index) {
			return (WorkflowStateNode)List[index];
		}

		/// <summary>
		/// 
		/// Returns whether the state name has been occured in the indexarray.
		///
		/// </summary>
		/// <param name="strStateName"></param>
		/// <returns>bool, whether the state name has been occurred in the indexarray.</returns>
		/// 
		public bool Exists(string strStateName) {
			// The name is lowercased before the lookup. Passing null throws a
			// NullReferenceException.
			return m_hashStateName.Contains(strStateName.ToLower());
		}

		/// <summary>
		/// 
		/// Find the index of parameter StateName.
		/// 
		/// </summary>
		/// <param name="strStateName"></param>
		/// <returns>
		/// the index of parameter StateName.
		/// if not exist, return -1.
		/// </returns>
		public int GetIndexByStateName(string strStateName) {           
			int iIndex = -1;

			// Exists is checked first so that a missing name yields -1 instead of a failed cast of
			// a null entry.
			if (Exists(strStateName)) {
				iIndex = (int)m_hashStateName[strStateName.ToLower()];
			}

			return iIndex;
		}

		/// <summary>
		/// 
		/// Find the index of parameter WorkflowStateId.
		/// 
		/// </summary>
		/// <param name="iWorkflowStateId"></param>
		/// <returns>
		/// the index of parameter WorkflowStateId.
		/// if not exist, return -1.
		/// </returns>
		public int GetIndexByStateId(int iWorkflowStateId) {           
			// Starts at -1 and is incremented before the comparison, so the first node is index 0.
			// This is a linear scan, and the first match wins.
			int iIndex = -1;

            foreach(WorkflowStateNode objWorkflowStateNode in List) {
                iIndex ++;
				
				if (objWorkflowStateNode.GetWorkflowStateId() == iWorkflowStateId) {
					return iIndex;
				}
			}

			return -1;
		}

	}
}
