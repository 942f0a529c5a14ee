using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for DbType.
	/// </summary>
	[XmlRoot("dbType")]
	public struct DbType
	{
			/// <summary>
			/// Read from the "value" attribute of the element.
			/// </summary>
			[XmlAttribute("value")]
			public string Value;
	}
}
