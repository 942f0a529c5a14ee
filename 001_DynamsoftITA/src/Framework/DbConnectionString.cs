using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for DbConnectionString.
	/// </summary>
	[XmlRoot("dbConnectionString")]
	public struct DbConnectionString
	{
			/// <summary>
			/// Read from the "value" attribute of the element.
			/// </summary>
			[XmlAttribute("value")]
			public string Value;
	}
}
