// Stand-in for the missing part of the vendored OpenSmtp.Mail library (src/OpenSmtp holds the
// rest): EmailAddress, MailMessage and Smtp, with only the members this project calls. The mail
// is sent through System.Net.Mail.SmtpClient.
using System.Collections;
using System.Net;

namespace OpenSmtp.Mail
{
	/// <summary>
	/// A mail address with an optional display name.
	/// </summary>
	public class EmailAddress
	{
		// Internal fields behind the properties; code in this assembly reads "address" directly.
		internal string address;
		internal string name;

		public EmailAddress(string address) : this(address, null)
		{
		}

		public EmailAddress(string address, string name)
		{
			this.address = address;
			this.name = name;
		}

		public string Address
		{
			get { return address; }
		}
	}

	/// <summary>
	/// A message with an HTML body.
	/// </summary>
	public class MailMessage
	{
		internal EmailAddress from;
		internal string subject;
		internal string htmlBody;
		internal ArrayList recipients = new ArrayList();
		internal ArrayList recipientTypes = new ArrayList();

		public MailMessage()
		{
		}

		public void AddRecipient(EmailAddress address, AddressType type)
		{
			recipients.Add(address);
			recipientTypes.Add(type);
		}

		public EmailAddress From
		{
			get { return from; }
			set { from = value; }
		}

		public string Subject
		{
			get { return subject; }
			set { subject = value; }
		}

		public string HtmlBody
		{
			get { return htmlBody; }
			set { htmlBody = value; }
		}
	}

	/// <summary>
	/// Sends a MailMessage through an SMTP server, logging in when a user name is given.
	/// </summary>
	public class Smtp
	{
		private string host;
		private int port;
		private string username;
		private string password;

		public Smtp(string host, int port)
		{
			this.host = host;
			this.port = port;
		}

		public Smtp(string host, string username, string password, int port) : this(host, port)
		{
			this.username = username;
			this.password = password;
		}

		public void SendMail(MailMessage msg)
		{
			using (System.Net.Mail.MailMessage netMessage = new System.Net.Mail.MailMessage())
			{
				netMessage.From = new System.Net.Mail.MailAddress(msg.from.address, msg.from.name);
				for (int i = 0; i < msg.recipients.Count; i++)
				{
					EmailAddress recipient = (EmailAddress)msg.recipients[i];
					System.Net.Mail.MailAddress netAddress = new System.Net.Mail.MailAddress(recipient.address, recipient.name);
					switch ((AddressType)msg.recipientTypes[i])
					{
						case AddressType.Cc:
							netMessage.CC.Add(netAddress);
							break;
						case AddressType.Bcc:
							netMessage.Bcc.Add(netAddress);
							break;
						default:
							netMessage.To.Add(netAddress);
							break;
					}
				}
				netMessage.Subject = msg.subject;
				netMessage.Body = msg.htmlBody;
				netMessage.IsBodyHtml = true;

				using (System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(host, port))
				{
					if (username != null)
					{
						client.Credentials = new NetworkCredential(username, password);
					}
					client.Send(netMessage);
				}
			}
		}
	}
}
