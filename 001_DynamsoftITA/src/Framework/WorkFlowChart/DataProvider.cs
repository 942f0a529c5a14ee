using System;
using System.Collections;
using System.Xml;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	/// <summary>
	/// Reads the states and transitions out of the workflow xml loaded by DataController
	/// (&lt;workflow&gt;&lt;states&gt;&lt;state name id/&gt;...&lt;transitions&gt;&lt;transition id
	/// fromstateid tostateid/&gt;), and the appearance settings loaded by ConfigController. Each
	/// call builds new objects, so callers may change them.
	/// </summary>
	public class DataProvider
	{
		public DataProvider()
		{
		}

		/// <summary>
		/// The states as State objects, in document order.
		/// </summary>
		public static ArrayList GetStateList()
		{
			ArrayList aryStates = new ArrayList();
			foreach (XmlElement xmlState in GetWorkFlowDocument().SelectNodes("/workflow/states/state"))
			{
				aryStates.Add(new State(int.Parse(xmlState.GetAttribute("id")), xmlState.GetAttribute("name")));
			}
			return aryStates;
		}

		/// <summary>
		/// The transitions as Transition objects, in document order.
		/// </summary>
		public static ArrayList GetTransitionList()
		{
			ArrayList aryTransitions = new ArrayList();
			foreach (XmlElement xmlTransition in GetWorkFlowDocument().SelectNodes("/workflow/transitions/transition"))
			{
				aryTransitions.Add(new Transition(int.Parse(xmlTransition.GetAttribute("id")),
					int.Parse(xmlTransition.GetAttribute("fromstateid")),
					int.Parse(xmlTransition.GetAttribute("tostateid"))));
			}
			return aryTransitions;
		}

		/// <summary>
		/// The customize configuration whose id attribute is iAppearId.
		/// </summary>
		public static CustomizeConfig GetCustomizeConfig(int iAppearId)
		{
			CustomizeConfigs objCustomizeConfigs = ConfigController.GetCustomizeConfigs();
			if (objCustomizeConfigs != null && objCustomizeConfigs.CustomizeConfig != null)
			{
				foreach (CustomizeConfig objCustomizeConfig in objCustomizeConfigs.CustomizeConfig)
				{
					if (objCustomizeConfig.id == iAppearId.ToString())
					{
						return objCustomizeConfig;
					}
				}
			}
			throw new WorkFlowException(EnumWorkFlowException.enumLoadAppearanceError);
		}

		private static XmlDocument GetWorkFlowDocument()
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(DataController.xmlContent);
			return xmlDocument;
		}
	}
}
