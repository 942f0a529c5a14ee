using System;

namespace OpenSmtp.Mail
{
    /// <summary>
    /// Exception thrown when there are unexpected responses from the remote server while communicating with
    /// an SMTP server
    /// </summary>
    public class SmtpException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the SmtpException class
        /// </summary>
        /// <param name="message">The message the exception provides</param>
		public SmtpException(string message):base (message){}

        /// <summary>
        /// Initializes a new instance of the SmtpException class
        /// </summary>
        /// <param name="message">The message the exception provides</param>
        /// <param name="inner">An inner exception</param>
        public SmtpException(string message, Exception inner):base (message, inner){}
    }
}
