/*
 * Lazily turns the XML text in xmlCustomize into a shared CustomizeConfigs object.
 * GetCustomizeConfigs loads it once, under a lock on the type. If deserialization fails, the error
 * is dropped, customizeConfigs stays null and the next call tries again.
 */
using System;
using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	public class ConfigController
	{
		public static volatile string xmlCustomize;
		public static volatile CustomizeConfigs customizeConfigs;
		public ConfigController()
		{
		}
		// Configurations
		public static CustomizeConfigs GetCustomizeConfigs()
		{
			if (customizeConfigs == null)
			{
				lock (typeof(ConfigController))
				{
					if (customizeConfigs == null)
					{
						LoadCustomizeConfigs();
					}
				}
			}
			return customizeConfigs;
		}
		public static void LoadCustomizeConfigs()
		{
			// xmlCustomize must be set first; a null string makes the StringReader constructor
			// throw outside the try.
			string content = xmlCustomize;
			System.IO.StringReader contentSR = new System.IO.StringReader(content);
			System.Xml.XmlTextReader tr = new System.Xml.XmlTextReader(contentSR);
			// A null resolver keeps the reader from fetching external entities or DTDs.
			tr.XmlResolver = null;
			XmlSerializer xs = null;
			
			try
			{
				xs = new XmlSerializer(typeof(CustomizeConfigs));
				customizeConfigs = (CustomizeConfigs)xs.Deserialize(tr);				
				
			}
			catch (Exception ex)
			{
				string strError = ex.Message;
			}
			contentSR.Close();
			tr.Close();
		}
	}
}
