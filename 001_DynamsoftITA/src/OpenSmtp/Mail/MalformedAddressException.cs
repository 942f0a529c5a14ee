/*
 * An ApplicationException subtype with two constructors, one taking just a message and one that
 * also keeps an inner exception.
 */
using System;

namespace OpenSmtp.Mail
{
	/// <summary>
	/// Summary description for MalformedAddressException.
	/// </summary>
	public class MalformedAddressException: ApplicationException
	{
		public MalformedAddressException(string message):base(message)
		{
		}

		public MalformedAddressException(string message, Exception inner):base(message, inner)
		{
		}
	}
}
