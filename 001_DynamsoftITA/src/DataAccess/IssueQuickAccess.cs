/*
 * Answers three single-value lookups about issues, issue types and projects by building SQL text
 * with the integer id appended and reading at most one row from the DbProvider. Each method
 * returns -1 or null both when the provider returns no table and when no row matches, and asserts
 * that any match is unique.
 */
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class IssueQuickAccess
	{
		DbProvider m_objDbProvider = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="objDbProvider"></param>
		public IssueQuickAccess(DbProvider objDbProvider)
		{
			this.m_objDbProvider = objDbProvider;
		}

		/// <summary>
		/// Get project id.
		/// </summary>
		/// <param name="lIssueId"></param>
		/// <returns></returns>
		public int GetProjectId(long lIssueId)
		{
			// Reaches the project through the issue's issue type, joining ITA_Issue to
			// ITA_IssueType on IssueTypeId.
			string unsql="SELECT ProjectId From ITA_IssueType INNER JOIN ITA_Issue ON ITA_IssueType.IssueTypeId=ITA_Issue.IssueTypeId AND ITA_Issue.IssueId="+lIssueId;
			SqlStatement spltmt=new SqlStatement(unsql);
			DataResultTable rstbl=this.m_objDbProvider.SelectTable(spltmt);
			if(rstbl==null)
			{
				// A missing table and a missing issue both give -1, so callers cannot tell the two
				// apart.
				return -1;
			}
			int iProjectId=-1;
			int iRStbCount=rstbl.GetRows().Count;
			if(iRStbCount == 0)
			{
				iProjectId= -1;
			}
			else
			{
				AssertHelper.Assert(iRStbCount == 1, "Project name should be unique.");
				iProjectId=rstbl.GetRow(0).GetInt32("ProjectId");
			}
			return iProjectId;
		}

		public string GetProjectNameByIssueTypeId(int iIssueTypeId)
		{
			// Only active projects match (IsActive=1), so an issue type of an inactive project
			// returns null just like an unknown id.
			string strSql="SELECT ITA_Project.ProjectName AS ProjectName From ITA_Project Inner Join ITA_IssueType ON ITA_Project.IsActive=1 AND ITA_Project.ProjectId=ITA_IssueType.ProjectId And ITA_IssueType.IssueTypeId="+iIssueTypeId;
			SqlStatement spltmt=new SqlStatement(strSql);
			DataResultTable rstbl=this.m_objDbProvider.SelectTable(spltmt);
			if(rstbl==null)
			{
				return null;
			}
			string strProjectName;
			int iRStbCount=rstbl.GetRows().Count;
			if(iRStbCount == 0)
			{
				strProjectName= null;
			}
			else
			{
				AssertHelper.Assert(iRStbCount == 1, "Project name should be unique.");
				strProjectName=rstbl.GetRow(0).GetString("ProjectName");
			}
			return strProjectName;
		}

		public string GetIssueTypeName(int iIssueTypeId)
		{
			string strSql="SELECT IssueTypeName From ITA_IssueType Where IssueTypeId="+iIssueTypeId;
			SqlStatement spltmt=new SqlStatement(strSql);
			DataResultTable rstbl=this.m_objDbProvider.SelectTable(spltmt);
			if(rstbl==null)
			{
				return null;
			}
			string strIssueTypeName;
			int iRStbCount=rstbl.GetRows().Count;
			if(iRStbCount == 0)
			{
				strIssueTypeName= null;
			}
			else
			{
				AssertHelper.Assert(iRStbCount == 1, "Issue type should be unique.");
				strIssueTypeName=rstbl.GetRow(0).GetString("IssueTypeName");
			}
			return strIssueTypeName;
		}
	}
}
