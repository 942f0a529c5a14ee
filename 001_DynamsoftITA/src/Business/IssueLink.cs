/*
 * Holds one link from a starting issue to a linked issue, with a description and the database
 * provider it came from. The link is built either by reading the row for a link id through
 * LinkAccess, or directly from values the caller supplies. After construction it exposes only read
 * accessors. ITA errors raised while loading are logged and rethrown, wrapped with the context
 * "constructing link".
 */
using System;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// IssueLink类摘要。
	/// </summary>
	public class IssueLink
	{
		private long m_lLinkId;
		private long m_lIssueId;
		private long m_lLinkingIssueId;
		/// <summary>
		/// Starts as an empty string, but both constructors overwrite it; the value constructor
		/// stores whatever is passed, including null.
		/// </summary>
		private string m_strDescription = "";
		/// <summary>
		/// Stored so that GetDbProvider hands callers the same connection this link was read with.
		/// </summary>
		private DbProvider m_objDbProvider;

		/// <summary>
		/// 得到Link ID。
		/// </summary>
		/// <returns></returns>
		public long GetLinkId()
		{
			return m_lLinkId;
		}

		/// <summary>
		/// 得到创建链接的起始Issue ID。
		/// </summary>
		/// <returns></returns>
		public long GetIssueId()
		{
			return m_lIssueId;
		}

		/// <summary>
		/// 得到被起始Issue链接的Issue ID。
		/// </summary>
		/// <returns></returns>
		public long GetLinkingIssueId()
		{
			return m_lLinkingIssueId;
		}

		/// <summary>
		/// 得到链接的描述。
		/// </summary>
		/// <returns></returns>
		public string GetDescription()
		{
			return m_strDescription;
		}

		/// <summary>
		/// 得到数据库联接提供者。
		/// </summary>
		/// <returns></returns>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// 生成实例对象。
		/// </summary>
		/// <param name="lLinkId"></param>
		/// <param name="objDbProvider"></param>
		public IssueLink(long lLinkId, DbProvider objDbProvider)
		{
			// ITA failures are logged and rethrown wrapped with "constructing link"; other system
			// errors are logged and rethrown as they are.
			try
			{
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				AssertHelper.Assert(lLinkId > 0, "LinkId should be a positive number.");
				
				//1. 创建数据存取层实例
				LinkAccess iaAccess = new LinkAccess(objDbProvider);
				
				//2. 根据Id查找数据库中对应的记录
				DataResultTable dtLink = iaAccess.SelectById(lLinkId);
				AssertHelper.AssertNotNull(dtLink, "DataResultTable dtLink cannot be null.");
				AssertHelper.Assert(dtLink.GetRows().Count == 1, "LinkId should be unique.");
				// An empty result is reported as a missing link rather than being read at row 0.
				if(dtLink.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumLinkIssueNotExist);
				}

				//3. 将记录中的值赋到实例对象相应的数据成员中
				DataResultRow drLink = dtLink.GetRow(0);
				m_lLinkId = drLink.GetInt64(LinkAccess.LinkId);
				m_lIssueId = drLink.GetInt64(LinkAccess.IssueId);
				m_lLinkingIssueId = drLink.GetInt64(LinkAccess.LinkingIssueId);
				m_strDescription = drLink.GetString(LinkAccess.Description);
				// The provider is assigned only after the row has been mapped, as the last step of
				// loading.
				m_objDbProvider = objDbProvider;
			}
			catch(ITAException ee)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw new ITAException("constructing link", ee);
			}
			catch(SystemException ee)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee;				
			}
		}

		/// <summary>
		/// 生成实例对象。
		/// </summary>
		/// <param name="lLinkId"></param>
		/// <param name="lIssueId"></param>
		/// <param name="lLinkIssueId"></param>
		/// <param name="strDescription"></param>
		/// <param name="objDbProvider"></param>
		public IssueLink(long lLinkId, long lIssueId, long lLinkIssueId, string strDescription, DbProvider objDbProvider)
		{
			// No database read happens here: the ids only need to be positive, and the description
			// is not checked.
			AssertHelper.Assert(objDbProvider != null, "DbProvider can not be null.");
			AssertHelper.Assert(lLinkId > 0, "LinkId should be a positive number.");
			AssertHelper.Assert(lIssueId > 0, "IssueId should be a positive number.");
			AssertHelper.Assert(lLinkIssueId > 0, "LinkIssueId should be a positive number.");
			
			//1. 将生成对象实例时传进来的值赋到实例对象相应的数据成员中
			m_lLinkId = lLinkId;
			m_lIssueId = lIssueId;
			m_lLinkingIssueId = lLinkIssueId;
			m_objDbProvider = objDbProvider;
			m_strDescription = strDescription;
		}
	}
}
