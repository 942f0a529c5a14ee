using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Typed list of WorkflowTransition objects on top of CBase's untyped List. Add rejects null,
	/// but Set does not check for it.
	/// </summary>
	public class WorkflowTransitionArray : CBase
	{
		#region Method
		#region Public Method
		#region Array
		/// <summary>
		/// Add objWorkflowTransition to the array
		/// </summary>
		/// <param name="objWorkflowTransition">Workflow transition object</param>
		public void Add (WorkflowTransition objWorkflowTransition)
		{
			if(objWorkflowTransition == null)
			{ 
				throw new ArgumentNullException("objWorkflowTransition",
					"'objWorkflowTransition' argument cannot be null.");
			}
			// Null is rejected above, so anything added through Add can be cast back in Get.
			List.Add(objWorkflowTransition);
		}

		/// <summary>
		/// Get one object from the array.
		/// </summary>
		/// <param name="index">The index of the object.</param>
		/// <returns>The object with the specified array index.</returns>
		public WorkflowTransition Get(int index)
		{
			// A bad index throws from the underlying list; Set, by contrast, quietly ignores one.
			return (WorkflowTransition)List[index];
		}

		/// <summary>
		/// Set one object in the array
		/// </summary>
		/// <param name="index">The index of the object to be set</param>
		/// <param name="objWorkflowTransition">The new object</param>
		public void Set(int index, WorkflowTransition objWorkflowTransition)
		{
			// An index outside 0..Count-1 is ignored without error, so Set never grows the list.
			if(index >= 0 && index < Count)
			{
				List[index] = objWorkflowTransition;
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
