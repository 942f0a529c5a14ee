using System.Collections;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	/// <summary>
	/// Summary description for WorkFlowData.
	/// </summary>
	public class WorkFlowData
	{
		/// <summary>
		/// The state list
		/// </summary>
		public ArrayList StateList;
		/// <summary>
		/// The transition list
		/// </summary>
		public ArrayList TransitionList;
    /// <summary>
		/// Initializes a new instance of the <see cref="WorkFlowData"/> class.
		/// </summary>
		public WorkFlowData()
		{
		}
	}
}
