/*
 * Holds a workflow state's id, name, sequence id and left-to-right position, with getters for all
 * four and setters only for the sequence id and position.
 */
namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	/// <summary>
	/// Summary description for State.
	/// </summary>
	public class State
	{
		#region Filed members
		private string m_strStateName;
		private int m_iSequenceId;
		private int m_iStateId;
		private int m_iStateSN;//the left to right order in the WorkFlow

		#endregion
		#region Get Methods and SetMethods
		public string GetStateName()
		{
			return m_strStateName;
		}
		public int GetSequenceId()
		{
			return m_iSequenceId;
		}
		public int GetStateId()
		{
			return m_iStateId;
		}
		public int GetStateSN()
		{
			return m_iStateSN;
		}
		public void setSequenceId(int iSequenceId)
		{
			m_iSequenceId = iSequenceId;
		}
		public void SetStateSN(int iStateSN)
		{
			m_iStateSN = iStateSN;
		}
		#endregion	
		#region construct
		public State()
		{
		}
		/// <summary>
		/// The sequence id starts equal to the state id and can only change through setSequenceId.
		/// The id and name have no setters, so they stay as constructed.
		/// </summary>
		public State (
			int iStateId,
			string strStateName)
		{
			this.m_iStateId = iStateId;
			this.m_iSequenceId = iStateId;
			this.m_strStateName = strStateName;
		}
		#endregion
	}
}
