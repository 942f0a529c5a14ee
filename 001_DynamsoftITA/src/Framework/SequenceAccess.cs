/*
 * Hands out the next id for a table by incrementing its counter row in ITA_Sequences inside a
 * provider transaction and returning the new value. The overload that takes a company code passes
 * only the table name on to the other overload.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for SequenceAccess.
	/// </summary>
	public class SequenceAccess
	{	
		public static int GetNextId( string strCompanyCode, string strTableName, DbProvider objDbPovider )
		{
			return GetNextId( strTableName, objDbPovider );
		}

		public static int GetNextId( string strTableName, DbProvider objDbPovider )
		{
			// Doubles single quotes so the name can sit inside the quoted SQL literal; for example
			// O'Name becomes O''Name.
			string strSafeTableName = strTableName == null ? null : strTableName.Replace( "'", "''" );
			// One UPDATE both increments MaxSequenceId and stores the new value in @tableID, then
			// SELECT returns it; a counter of 41 becomes 42 and 42 is returned. If no row has this
			// table name, @tableID stays NULL.
			SqlStatement objSqlStatement = new SqlStatement(
                string.Format(
				"Declare @tableID int Update ITA_Sequences SET @tableID=MaxSequenceId= MaxSequenceId +1 Where TableName= '{0}' SELECT @tableID as MaxSequenceId",                
                strSafeTableName ));

			int iMaxSequenceId = 0;
			IDataReader objDataReader = null;	
			try
			{
                // there's no return value for "update" statement in SqlServer.
                // so we have to execute two sentences in transaction,
                // and then return a result.
                objDbPovider.BeginTransaction( );

				objDataReader = objDbPovider.Read( objSqlStatement );
				if( !objDataReader.Read() )
				{
					AssertHelper.DebugWriteLine( "check the table name: " + strTableName );
					throw new ITAException( EnumITAException.enumSequenceNotFoundByTableName );
				}
				// A NULL value here means the UPDATE matched no counter row.
				if( objDataReader.IsDBNull( 0 ) )
				{
					AssertHelper.DebugWriteLine( "check the table name: " + strTableName );
					throw new ITAException( EnumITAException.enumSequenceGetMaxFail );
				}
				iMaxSequenceId = Convert.ToInt32( objDataReader["MaxSequenceId"] );
                // The reader is closed before the commit so no reader is left open on the provider
                // when the transaction ends.
                objDataReader.Close( );

                objDbPovider.CommitTransaction( );
			}
			catch( SystemException ex )
			{
				// On failure the transaction is rolled back, so the counter is not advanced, and
				// the exception is thrown again to the caller.
				if( objDbPovider != null )
					objDbPovider.RollbackTransaction( );
				throw ex;
			}			

			return iMaxSequenceId;
		}
	}
}
