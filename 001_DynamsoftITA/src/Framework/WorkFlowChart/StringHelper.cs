/*
 * Escapes the five XML special characters in a string so it can be placed in XML text or attribute
 * values.
 */
using System;
namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	public class StringHelper
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public StringHelper() {}

        public static string Replace(string strOrigionString)
		{
			// Ampersands are replaced first; if done later, the '&' in "&lt;" would turn into
			// "&amp;lt;".
			string strReturnString=strOrigionString.Replace("&", "&amp;");
			strReturnString = strReturnString.Replace("<", "&lt;");
			strReturnString = strReturnString.Replace(">", "&gt;");
			strReturnString = strReturnString.Replace("'", "&apos;");
			strReturnString = strReturnString.Replace("\"", "&quot;");
			return strReturnString;
		}

	}
}
