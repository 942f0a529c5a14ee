namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumFieldRuleType.
	/// </summary>
	public enum EnumFieldRuleType
	{
		/// <summary>
		/// Field rule: Required.
		/// </summary>
		enumRequired = 1,

		/// <summary>
		/// Field rule: Empty.
		/// </summary>
		enumEmpty	= 2,
		
		/// <summary>
		/// Field rule: Read Only.
		/// </summary>
		enumReadOnly	= 3,

		/// <summary>
		/// Field rule: Allow Values.
		/// </summary>
		enumAllowValues	= 4,

		/// <summary>
		/// Field rule: Default.
		/// </summary>
		enumDefault	= 5,

		/// <summary>
		/// Field rule: Copy.
		/// </summary>
		enumCopy	= 6,

		/// <summary>
		/// Field rule: Server Default.
		/// </summary>
		enumServerDefault = 7,

		/// <summary>
		/// Field rule: When.
		/// </summary>
		enumWhen = 8,

		/// <summary>
		/// Field rule: When not.
		/// </summary>
		enumWhenNot = 9
	}
}
