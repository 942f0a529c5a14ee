using System;
using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for DbConfigs.
	/// </summary>
	[XmlRoot("dbConfigs")]
	[Serializable()]

	public class DbConfigs
	{
		/// <summary>
		/// Contains sql statements for the database entered in app.config file.
		/// </summary>
		[XmlElement("dbConfig")]
		public DbConfig dbConfig;	
	}
}
