using System;
using System.Collections;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.UISupport
{
	///<summary>
	///	Summary description for DistinctIssueTypeNamePopulate.
	///</summary>
	public class DistinctIssueTypeNamePopulate
	{
		#region Member
		private DbProvider m_objDbProvider;
		#endregion

		#region	Construction Function
		/// <summary>
		/// Construct DistinctIssueTypeNamePopulate from DbProvider
		/// </summary>
		/// <param name="objDbProvider">Used to operate the database</param>
		/// <exception cref="ITAException">
		///	If Construct Failed when accessing the database
		/// </exception>
		/// <exception cref="SystemException">
		///	If Construct Failed when accessing the database
		/// </exception>
		public DistinctIssueTypeNamePopulate( DbProvider objDbProvider )
		{
			// The provider is only stored here; its connection is opened and closed by the caller.
			m_objDbProvider = objDbProvider;
		}
		#endregion
		
		#region Export functions
		/// <summary>
		/// get the collection of issue types with distinct name
		/// </summary>
		/// <exception cref="ITAException">
		///	If Construct Failed when accessing the database
		/// </exception>
		/// <exception cref="SystemException">
		///	If Construct Failed when accessing the database
		/// </exception>
		public ArrayList GetDistinctIssueTypeName()
		{
			// Stays empty when the query returns null or no rows, so callers get an empty list
			// rather than null.
			ArrayList arisslist_dis = new ArrayList();
			try
			{
				IssueTypeAccess objIssueType = new IssueTypeAccess(m_objDbProvider);
				DataResultTable dataResultTable = objIssueType.SelectByDistinctIssueTypeName();

				// Rows are added in the order the query returns them, with no sorting or extra
				// de-duplication here.
				if( dataResultTable != null && dataResultTable.GetRows().Count > 0)
				{
					foreach( DataResultRow dataResultRow in dataResultTable.GetRows() )
						arisslist_dis.Add( dataResultRow.GetString(IssueTypeAccess.IssueTypeName ) );
				}
			}
			catch (ITAException ite)
			{
				// Logs and rethrows; because the exception is rethrown by name, the stack trace
				// restarts at this line.
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ite.Message);
				throw ite;
			}
			catch (SystemException se)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), se.Message);
				throw se;
			}

			return arisslist_dis;
		}
		#endregion
	}
}
