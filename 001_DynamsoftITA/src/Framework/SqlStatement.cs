/*
 * Carries a SQL text together with its parameter collection, and lets callers add parameters or
 * append more SQL after construction.
 */
using System.Text;

namespace Dynamsoft.ITA.Framework
{
	public class SqlStatement
	{
		private string m_strSql;
		private DbParamCollection m_aryParamCollection; 

		public SqlStatement(  StringBuilder strSql  )
		{
			m_aryParamCollection = new DbParamCollection();
			m_strSql = strSql.ToString();
		}

		public SqlStatement( string strSql)
		{
			m_aryParamCollection = new DbParamCollection();
			m_strSql = strSql;
		}

		public SqlStatement( string strSql, DbParamCollection aryParamCollection )
		{
			// A null collection is replaced by an empty one, so AddDbParameter and
			// GetParamCollection never meet null; a non-null collection is stored as given, not
			// copied.
			if( aryParamCollection != null )
			{
				m_aryParamCollection = aryParamCollection;
			}
			else 
			{
				m_aryParamCollection = new DbParamCollection();
			}
			m_strSql = strSql;
		}

		public void AddDbParameter( DbParameter objDbParam  )
		{
			m_aryParamCollection.Add( objDbParam );
		}

		public DbParamCollection GetParamCollection()
		{
			return m_aryParamCollection;	
		}

		public string GetSql()
		{
			return m_strSql;
		}

		public void AppendSql( string strSql )
		{
			// A null text is treated as an empty start, so appending "x" gives "x".
			if( m_strSql != null )
			{
				m_strSql += strSql;
			}
			else
			{
				m_strSql = strSql;
			}
		}
	}
}
