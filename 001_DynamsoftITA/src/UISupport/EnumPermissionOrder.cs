namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Slots of a transition permission grid row (TransitionPermissionPopulate); minusOne2 is the
	/// number of slots.
	/// </summary>
	public enum EnumPermissionOrder
	{
		permissionId = 0,
		user = 1,
		delete = 2,
		minusOne2 = 3
	}
}
