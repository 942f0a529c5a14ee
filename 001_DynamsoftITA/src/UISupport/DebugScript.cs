using System.Text;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Used to output script to HTML for debug 
	/// </summary>
	public class DebugScript
	{
		/// <summary>
		/// A Windows-style line break, CR followed by LF, appended between lines of generated
		/// script.
		/// </summary>
		public static string strEnter = "\r\n";

		/// <summary>
		/// Add a enter character to this script
		/// </summary>
		/// <param name="strb"></param>
		public static void AppendEnter(StringBuilder strb)
		{
			strb.Append(strEnter);
		}
	}
}
