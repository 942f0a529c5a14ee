using System;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for IssueHistoryPopulate.
	/// </summary>
	public class IssueHistoryPopulate
	{
		private long m_lIssueId;
		private DbProvider m_objDbProvider;

		public IssueHistoryPopulate(long lIssueId, DbProvider objDbProvider)
		{
			m_lIssueId= lIssueId;
			m_objDbProvider = objDbProvider;
		}

		/// <summary>
		/// Get the history info for show in historyevents table
		/// </summary>
		/// <returns></returns>
		public DataResultTable GetEditHistoryInfo()
		{
			IssueNotificationEmails objINE = new IssueNotificationEmails(m_objDbProvider);
			return objINE.GetEditHistoryInfo(m_lIssueId);			
		}
		/// <summary>
		/// Get the history Detail for show in history pop up windows
		/// </summary>
		/// <param name="lRev"></param>
		/// <returns></returns>
		public DataResultTable GetEditHistoryDetail(long lRev, bool isHtmlView)
		{
			IssueNotificationEmails objINE = new IssueNotificationEmails(m_objDbProvider);
			return objINE.GetEditHistoryDetail(m_lIssueId, lRev, isHtmlView);			
		}

		/// <summary>
		/// Get the created by for show Issue Detail in CreateBy field
		/// </summary>
		/// <returns></returns>
		public string GetCreatedBy()
		{
			// Reads revision 1, the issue's first revision, which holds the creator.
			IssueHistory objIH = new IssueHistory(m_lIssueId, 1, m_objDbProvider);
			// return createBy
			string result  = objIH.GetCreatedBy();
			// The creator name is shown on the issue page, so HTML and script are filtered out
			// first.
			return Common.FilterHtmlAndScript(result);
		}

		/// <summary>
		/// Get the created date for show Issue Detail
		/// </summary>
		/// <returns></returns>
		public string GetCreatedDate()
		{
			// Uses revision 1 as well, so the date is the creation time, not the last edit.
			IssueHistory objIH = new IssueHistory(m_lIssueId, 1, m_objDbProvider);
			//return the created date of Issue
			object dtCreate = objIH.GetCreatedDate();			
			string result = null;

			// A missing date displays as empty text rather than failing.
			if (dtCreate == null)
			{
				result = "";
			}
			else
			{
				try
				{
					DateTimeHelper dtHelper = new DateTimeHelper();
					// Any failure in the cast or the local-time conversion also yields empty text,
					// so a bad stored value never breaks the detail page.
					DateTime dt_tmp = (DateTime)dtCreate;
					DateTime DevelopTime = dtHelper.ToLocalDateTime(dt_tmp);
					result = dtHelper.ToDateTimeString(DevelopTime);
				}
				catch (Exception)
				{
					result = "";
				}
			}

			return result;
		}

		/// <summary>
		/// Get the content of first revision for show Issue Detail in historyDetail
		/// </summary>
		/// <returns></returns>
		public DataResultTable GetCreateDetail(bool isHtmlView)
		{
			IssueNotificationEmails objINE = new IssueNotificationEmails(m_objDbProvider);
			return objINE.GetCreateDetail(m_lIssueId, isHtmlView);			
		}

	}
}
