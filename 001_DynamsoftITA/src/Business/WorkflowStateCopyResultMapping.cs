namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for WorkflowStateCopyResultMapping.
	/// </summary>
	public struct WorkflowStateCopyResultMapping
	{
		/// <summary>
		/// Pairs a source workflow state id with the id of its copy.
		/// </summary>
		public int SourceWorkflowStateId;
		public int TargetWorkflowStateId;
	}
}
