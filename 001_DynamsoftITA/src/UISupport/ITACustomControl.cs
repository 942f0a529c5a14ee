namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Base class of the custom controls shown on issue pages.
	/// </summary>
	public abstract class ITACustomControl : System.Web.UI.UserControl
	{
		protected ITACustomControl()
		{
		}

		/// <summary>
		/// Each subclass implements all three. The create call has no issue id yet, only project
		/// and issue type.
		/// </summary>
		public abstract void FireLoadedControlEventWhenCreateIssue(int iProjectId,int iIssueTypeId);

		public abstract void FireLoadedControlEventWhenEditIssue(long lIssueId);

		public abstract void FireLoadedControlEventWhenViewIssue(long lIssueId);
	}//end class
}//end namespace
