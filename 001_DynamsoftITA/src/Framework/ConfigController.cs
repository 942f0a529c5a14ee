/*
 * Keeps the database configuration as a process-wide DbConfigs object, deserialized from XML on
 * first use. SetXmlContent must supply the XML before the first GetDbConfigs call; later calls
 * return the cached object, so XML set afterwards is not read.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework
{
	public class ConfigController
	{
		private static volatile DbConfigs dbConfigs = null;
		private static string xmlContent;

		public static void SetXmlContent(string xmlContent)
		{
			ConfigController.xmlContent = xmlContent;
		}

		private ConfigController()
		{
		}

		public static DbConfigs GetDbConfigs()
		{		
			if ( dbConfigs == null )
			{
				lock ( typeof( ConfigController ) )
				{   
					// The second check inside the lock stops two threads that both saw null from
					// loading twice.
					if( dbConfigs == null )
					{
						LoadDbConfigs();
						AssertHelper.AssertNotNull( dbConfigs, "ConfigController.dbConfigs" );
					}
				}
			}
			return dbConfigs;
		}

		private static void LoadDbConfigs()
		{
			// Without XML set, loading fails with the connection-failure exception.
			if (xmlContent == null) {
				throw new ITAException(EnumITAException.enumDbConnectionFail);
			}
			StringReader tr = new StringReader(xmlContent);
			XmlTextReader responseReader = new XmlTextReader(tr);
			responseReader.XmlResolver = null;
			XmlSerializer s = null;
			try
			{
				s = new XmlSerializer( typeof( DbConfigs ) );
			}
			catch( System.SystemException e )
			{
				throw new ITAException( " connecting configfile", e );
			}
			dbConfigs = (DbConfigs) s.Deserialize(responseReader);
		}
	}
}
