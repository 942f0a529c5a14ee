/*
 * Exposes three static strings, not readonly, each holding its own field name; the empty
 * constructor does nothing.
 */
namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	/// <summary>
	/// WorkFlowChart ¿ØÖÆµÄÒ»Ð©³£Á¿¡£
	/// </summary>
	public class ConstString
	{
		public ConstString()
		{
		}

		public static string state = "state" ;
		public static string transition = "transition" ;
		public static string workflow = "workflow" ;
	}
}
