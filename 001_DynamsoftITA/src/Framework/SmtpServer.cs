using System.Web;
using System.Net.Mail;
using System.Net.Sockets;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	///  Class used to connect SmtpServer
	/// </summary>
	public class SmtpServer {
		/// <summary>
		/// Holds no state or members.
		/// </summary>
		public SmtpServer() {
		}
	}
}
