/*
 * Shared enums for sort order, image names, tree node events and types, and time intervals, plus
 * the database provider contract. IDatabaseProvider is the boundary through which statements
 * become ADO.NET connections, commands and data adapters.
 */
using System.Data;

namespace Dynamsoft.ITA.Framework
{
	public enum EnumOrderType
	{
		enumAscending					= 0,
		enumDescending					= 1,
	}

	public enum EnumImageName
	{
		enumDefaultImage	= 1, 
		enumView  			= 2, 
		enumConfigure		= 3, 
		enumUpdate			= 4, 
		enumCopy			= 5, 
		enumDelete			= 6, 

		enumExternal		= 7, 
		enumGuest		    = 8,         
        enumInternal        = 9,	
	}

    public enum enumTreeEventType
    {       
        none = 1,
        url = 2,
        JsEvent = 3,
        JsEventAndUrl= 4,
    }
    public enum enumTreeNodeType
    {
        common = 1,        
    }

	public enum EnumInterval
	{
		enumDay		  = 1, 
		enumWeek      = 2, 
		enumMonth	  = 3, 
		enumYear      = 4, 
		enumHour      = 5,
	}

	/// <summary>
	/// Every data call takes the connection and transaction as arguments, so an implementation
	/// works inside whatever transaction the caller opened. Add, Update and Delete return bool,
	/// while AddReturnId returns a long, and CreateDataAdapter builds an adapter from a command
	/// made by CreateCommand.
	/// </summary>
	public interface IDatabaseProvider
	{	
		bool Add(IDbConnection dbConnection, IDbTransaction dbTransaction, AddStatement sqlStatement);

		long AddReturnId(IDbConnection dbConnection, IDbTransaction dbTransaction, AddStatement sqlStatement);

		bool Update(IDbConnection dbConnection, IDbTransaction dbTransaction, UpdateStatement sqlStatement);

		bool Delete(IDbConnection dbConnection, IDbTransaction dbTransaction, DeleteStatement sqlStatement);
	
		IDbConnection GetConnection();

		IDbCommand CreateCommand(IDbConnection dbConnection, IDbTransaction dbTransaction, SqlStatement sqlStatement);

		IDataAdapter CreateDataAdapter(IDbCommand sqlCmd);
	}

}
