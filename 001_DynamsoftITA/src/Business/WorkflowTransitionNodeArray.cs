using System.Collections.Generic;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Array of WorkflowTransitionNode objects
	/// </summary>
	public class WorkflowTransitionNodeArray : System.Collections.CollectionBase
	{
		/// <summary>
		/// Add a WorkflowTransitionNode.
		/// </summary>
		/// <param name="objWorkflowTransitionNode"></param>
		public void Add(WorkflowTransitionNode objWorkflowTransitionNode)
		{
			List.Add(objWorkflowTransitionNode);
		}

		/// <summary>
		/// Gets a WorkflowTransitionNode.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public WorkflowTransitionNode Get(int index)
		{
			return (WorkflowTransitionNode)List[index];
		}

		/// <summary>
		/// Gets index of a node according to its WorkflowTransitionId
		/// </summary>
		/// <param name="iWorkflowTransitionId"></param>
		/// <returns></returns>
		public int GetIndexByFieldId(int iWorkflowTransitionId)
		{
			// Starts at -1 and increments before the test, so the first node is index 0. Despite
			// the name, it matches on the transition id, not a field id; returns -1 when nothing
			// matches.
			int iIndex = -1;

			foreach(WorkflowTransitionNode objWorkflowTransitionNode in List)
			{
				iIndex ++;

				if (objWorkflowTransitionNode.GetWorkflowTransitionId() == iWorkflowTransitionId)
					return iIndex;
			}

			return -1;
		}
	}
}
