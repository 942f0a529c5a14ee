namespace OpenSmtp.Mail
{
	using System;

	/// <summary>
	/// Summary description for ParseException.
	/// </summary>
	public class ParseException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ParseException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public ParseException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ParseException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="inner">The inner.</param>
		public ParseException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
