namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumControlState.
	/// </summary>
	public enum EnumControlState
	{
		/// <summary>
		/// enumView is 0, so an unset value means view mode.
		/// </summary>
		enumView = 0,
		enumEdit = 1,	
		enumCreate = 2
	}
}
