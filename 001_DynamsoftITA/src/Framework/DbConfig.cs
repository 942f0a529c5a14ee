/*
 * XML-serializable database settings: type, server address and connection string, each carrying
 * its string in a value attribute.
 */
using System;
using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for DbConfig.
	/// </summary>
	[Serializable]
	[XmlRoot("dbConfig")]	
	public struct DbConfig
	{
			public DbType dbType;
	
			public DbServerIP dbServerIP;
			
			public DbConnectionString dbConnectionString;
	}
}
