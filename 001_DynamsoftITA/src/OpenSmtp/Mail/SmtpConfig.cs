/*
 * Holds process-wide SMTP and logging settings as static fields, and its private constructor
 * prevents instances, so all values are read and set through the type itself.
 */
using System;
using System.IO;
using System.Net.Mail;

namespace OpenSmtp.Mail
{
	/// <summary>
	/// Summary description for SmtpConfig.
	/// </summary>
	public class SmtpConfig
	{
		private SmtpConfig() { }
		public static string SmtpHost = "localhost";
		public static int SmtpPort = 25;
		public static bool LogToText = true;
		public static string LogPath = "../SmtpLog.txt";
		public static long LogMaxSize = 1048576; // 1 MB
		/// <summary>
		/// Read once, when the type is first initialized.
		/// </summary>
		public static string TempPath = Path.GetTempPath();
		public static bool VerifyAddresses = false;

		public static readonly string Version = @"Issue Tracking Anywhere";
		internal static string X_MAILER_HEADER = "X-Mailer: DynamSoft.com";
	}
}
