using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for DbServerIP.
	/// </summary>
	[XmlRoot("dbServerIP")]
	public struct DbServerIP
	{
			/// <summary>
			/// Read from the "value" attribute of the element.
			/// </summary>
			[XmlAttribute("value")]
			public string Value;
	}
}
