/*
 * XML-serializable root element that holds a repeated list of CustomizeConfig entries.
 */
using System;
using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	[Serializable]
	[XmlRoot("CustomizeConfigs")]
	public class CustomizeConfigs
	{
		[XmlElement("CustomizeConfig")]
		public CustomizeConfig[] CustomizeConfig;
	}
}
