using System;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for DBTYPE.
	/// </summary>
	public enum DBTYPE
	{
		/// <summary>
		/// Members have no explicit values, so reordering them changes their numbers.
		/// </summary>
		BigInt,
		Char,
		VarChar,
		Boolean,
		Int,
		TinyInt,
		SmallInt,
		Decimal,
		Image,
		Text,
		Float,
		Double,
		NChar,
		NVarChar,
		NText,
		DateTime,
		SmallDateTime
	}
}
