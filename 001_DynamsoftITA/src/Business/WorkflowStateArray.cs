using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Summary description for WorkflowStateArray.
    /// </summary>
    public class WorkflowStateArray : CBase
    {
        public WorkflowStateArray()
        {
        }

        ///<summary>
        /// Add a workflow state to the array
        ///</summary>
        ///
        public void Add(WorkflowState objWorkflowState)
        {
            // Nulls are refused here, so Get never returns null for an added element.
            if (null == objWorkflowState)
            {
                throw new System.ArgumentNullException("objWorkflowState", "'objWorkflowState' argument cannot be null.");
            }

            List.Add(objWorkflowState);
        }

        ///<summary>
        /// get value based on index
        ///</summary>
        ///
        public WorkflowState Get(int index)
        {
            return (WorkflowState)List[index];
        }

        ///<summary>
        /// Set object in the specified index.
        ///</summary>
        /// 
        public void Set(int index, WorkflowState objWorkflowState)
        {
            // Indexes outside 0 to Count-1 are ignored without error, unlike Get, which throws on
            // a bad index. Null can be stored through Set.
            if (index >= 0 && index < Count)
            {
                List[index] = objWorkflowState;
            }
        }

    }
}
