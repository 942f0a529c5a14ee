namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Built-in field ids that EnumSystemAndCommonField does not hold. Originated Email takes 15,
	/// the one id that EnumSystemAndCommonField leaves out.
	/// </summary>
	public enum EnumIssueBuildInFieldId
	{
		enumOriginatedEmail = 15
	}
}
