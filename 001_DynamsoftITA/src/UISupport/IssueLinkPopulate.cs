/*
 * Loads the linking-issue table for one issue and passes each row's Title and Description through
 * Common.DisplayMultiLineString. The results are written back into the same rows before the table
 * is returned.
 */
using System.Data.SqlClient;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	public class IssueLinkPopulate
	{
		private long m_lIssueId;

		private DbProvider m_objDbProvider;

		public IssueLinkPopulate(long lIssueId, DbProvider objDbProvider)
		{
			m_lIssueId = lIssueId;
			m_objDbProvider = objDbProvider;
		}

		public DataResultTable GetLinkingIssuesInfo()
		{
			IssueLinks issueLinks = new IssueLinks(m_lIssueId, m_objDbProvider);

			DataResultTable issueList = issueLinks.GetLinkingIssuesInfo();
			// A null table is returned as null, and an empty one comes back unchanged.
			if (issueList != null)
			{
				foreach(DataResultRow dataResultRow in issueList.GetRows())
				{
					string title = dataResultRow.GetString("Title");
					string titleWithLineBreak = Dynamsoft.ITA.Framework.Common.DisplayMultiLineString(title);
					dataResultRow.SetValue("Title", titleWithLineBreak);

					string description = dataResultRow.GetString("Description");
					string descriptionWithLineBreak = Dynamsoft.ITA.Framework.Common.DisplayMultiLineString(description);
					dataResultRow.SetValue("Description", descriptionWithLineBreak);					
				}
			}
			
			return issueList;
		}
	}
}
