/*
 * Holds one outgoing notification email: its notification id, subject, body, HTML flag and
 * recipient addresses, all set once by the constructor and read back through getters.
 */
using System;
using OpenSmtp.Mail;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for Email.
	/// </summary>
	public class Email
	{
		private Int64 m_lNotificationEmailId = 0;
		private string m_strEmailSubject = null;
		private string m_strEmailBody = null;
		private bool m_isHTML = false;
		/// <summary>
		/// The array reference is stored as given and handed back by GetReceiveEmailAddress, so a
		/// change to its elements is seen by the caller and by this object alike.
		/// </summary>
		private OpenSmtp.Mail.EmailAddress[] m_aryReceiveEmailAddress = null;

		public Email(Int64 lNotificationEmailId, string strEmailSubject, string strEmailBody, bool isHTML, OpenSmtp.Mail.EmailAddress[] aryReceiveEmailAddress)
		{
			m_lNotificationEmailId = lNotificationEmailId;
			m_strEmailSubject = strEmailSubject;
			m_strEmailBody = strEmailBody;
			m_isHTML = isHTML;
			m_aryReceiveEmailAddress = aryReceiveEmailAddress;
		}

		public Int64 GetNotificationEmailId()
		{
			return m_lNotificationEmailId;;
		}

		public string GetEmailSubject()
		{
			return m_strEmailSubject;
		}

		public string GetEmailBody()
		{
			return m_strEmailBody;
		}

		public bool IsHTML()
		{
			return m_isHTML;
		}

		public OpenSmtp.Mail.EmailAddress[] GetReceiveEmailAddress()
		{
			return m_aryReceiveEmailAddress;
		}
	}
}
