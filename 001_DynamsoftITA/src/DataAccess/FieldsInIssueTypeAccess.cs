/*
 * Lists the fields configured for one issue type by reading the ITA_V_FieldsInIssueType view
 * through a DbProvider. The issue type id is fixed at construction. Both public queries call
 * GetSelectFromView and differ only in the ORDER BY column, FieldId or Name. Each query returns
 * five field columns for rows matching that id and the issue-type FromType value.
 */
using Dynamsoft.ITA.Framework;
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
	public class FieldsInIssueTypeAccess
	{

        
		//private variables
		private int m_iIssueTypeId;
		private DbProvider m_objDbProvider;

        // Constructors
        public FieldsInIssueTypeAccess(int iIssueTypeId, DbProvider objDbProvider)
		{
			// The provider is required here, and the id is stored as given without any range
			// check.
			AssertHelper.AssertNotNull(objDbProvider, "DbProvider");

			m_iIssueTypeId = iIssueTypeId;
			m_objDbProvider = objDbProvider;
		}

		// Public

        public DataResultTable GetFields()
		{
			AssertHelper.AssertNotNull(m_objDbProvider, "DbProvider");

            // Ordered by FieldId, so rows come back in id order.
            return m_objDbProvider.SelectTable(GetSelectFromView(FieldAccess.FieldId));
		}

		public DataResultTable GetFieldsOrderByName()
		{
			AssertHelper.AssertNotNull(m_objDbProvider, "DbProvider");

			return m_objDbProvider.SelectTable(GetSelectFromView(FieldAccess.Name));		
		}

		public static string GetViewName()
		{
			return "ITA_V_FieldsInIssueType"; // this name must much the database
		}


		/// <summary>
		/// strOrderBy is appended as it is after ORDER BY, so it must be a column of the view.
		/// </summary>
		private SqlStatement GetSelectFromView(string strOrderBy)
		{
            StringBuilder sbdSQL = new StringBuilder("SELECT ");
            //Get value of columns
            sbdSQL.AppendFormat("{0},", FieldAccess.FieldId);
            sbdSQL.AppendFormat("{0},", FieldAccess.Name);
            sbdSQL.AppendFormat("{0},", FieldAccess.DataType);
            sbdSQL.AppendFormat("{0},", FieldAccess.DigitNum);
			sbdSQL.AppendFormat("{0}", FieldAccess.CanAddRules);
			sbdSQL.AppendFormat(" FROM {0}", GetViewName());
			sbdSQL.AppendFormat(" WHERE {0}={1}", FieldConfigurationAccess.IssueTypeOrStateOrTransitionId, m_iIssueTypeId);
			// The FromType condition keeps only rows recorded with the enumIssueType value, so
			// m_iIssueTypeId is matched only as an issue type id.
			sbdSQL.AppendFormat(" AND {0}={1}", FieldConfigurationAccess.FromType, (int)EnumFieldsConfigurationFromType.enumIssueType);
			sbdSQL.AppendFormat(" ORDER BY {0}", strOrderBy);

			SqlStatement sqlSelectFromView = new SqlStatement(sbdSQL.ToString());

			return sqlSelectFromView;
		}
	}
}
