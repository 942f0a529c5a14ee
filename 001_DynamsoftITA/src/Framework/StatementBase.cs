/*
 * Holds what add, update and delete statements share: a table name, a condition string and a
 * parameter collection created empty in the constructor. The three subclasses add no members, so
 * only their type tells them apart; UserPasswordPolicyAccess, for one, fills an UpdateStatement
 * and passes it to DbProvider.Update.
 */
namespace Dynamsoft.ITA.Framework
{
	public abstract class StatementBase
	{
		private string m_strTableName;
		/// <summary>
		/// Null until SetCondition is called; UserPasswordPolicyAccess sets it to bare text without
		/// a WHERE keyword, such as "UserPasswordPolicyId=7".
		/// </summary>
		private string m_strCondition;
		private DbParamCollection m_aryParamCollection;
		
		public StatementBase()
		{
			m_aryParamCollection = new DbParamCollection();
		}
  
		public string GetTableName()
		{
			return m_strTableName;
		}

		public void SetTableName( string strTableName )
		{
			m_strTableName = strTableName;
		}

		public string GetCondition()
		{
			return m_strCondition;
		}

		public void SetCondition( string strCondition )
		{
			m_strCondition = strCondition;
		}

		public void AddDbParameter( DbParameter objDbParam )
		{
			m_aryParamCollection.Add( objDbParam );
		}

		public DbParamCollection GetParamCollection()
		{
			return m_aryParamCollection;
		}
		
	}

	public class AddStatement : StatementBase
	{
		public AddStatement()
		{
		}
	}

	public class UpdateStatement : StatementBase
	{	
		public UpdateStatement()
		{
		}
	}

	public class DeleteStatement : StatementBase
	{
		public DeleteStatement()
		{
		}
	}


}
