namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumEmailBodyFormat.
	/// </summary>
	public enum EnumEmailBodyFormat
	{
		/// <summary>
		/// No explicit values: PLAINTEXT is 0 and HTML is 1.
		/// </summary>
		PLAINTEXT,
		HTML
	}
}
