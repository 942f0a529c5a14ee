/*
 * Builds and runs SQL for the ITA_Favorite table through a DbProvider supplied at construction.
 * The reads share one private SELECT of the table's six columns, with no join, and the caller's
 * WHERE/ORDER BY fragment is appended to it. Inserts take the next id from SequenceAccess, while
 * updates and deletes each build a statement with a single condition. Rows can be removed singly
 * by id, for a whole owner, or by SourceId. The public static strings name the columns and also
 * serve as result aliases.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// Summary description for MyFavoritesAccess.
	/// </summary>
	public class MyFavoriteAccess
	{
		#region  Class data
		private DbProvider m_objDbProvider;
		#endregion Class data

		#region Property
		#endregion Property
		#region DataType Property
		#endregion DataType Property

		#region DataTable Property
		#endregion DataTable Property

		#region DataPath Property
		#endregion DataPath Property
			
		#region Other Property
		#endregion Other Property

		#region Constructors/Destructors
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public MyFavoriteAccess( DbProvider objDbProvider )
		{
			m_objDbProvider = objDbProvider;
		}
		#endregion Constructors/Destructors

		#region Dynamic properties declaration
		public static string FavoriteId = "FavoriteId";
		public static string FavoriteName = "FavoriteName";
		public static string FavoriteIcon = "FavoriteIcon";
		public static string Type = "Type";
		public static string SourceId = "SourceId";
		public static string OwnerId = "OwnerId";
		#endregion Dynamic properties declaration

		#region Methods
		public DataResultTable SelectByFavoriteId( int iFavoriteId )
		{
			// The id is an int, so it is written straight into the SQL text as a number.
			string strJoinFilter = " WHERE " + FavoriteId + " = " + iFavoriteId;
			SqlStatement sqlSelect = GetSelectStatement( strJoinFilter );
			
			return m_objDbProvider.SelectTable( sqlSelect );
		}

		public DataResultTable SelectAllMyFavoritesByOwnerId( int iUserId )
		{
			// Returns all favorites of the owner, ordered by FavoriteName.
			String strJoinFilter = " WHERE " + OwnerId + " = " + iUserId + " ORDER BY " + FavoriteName;
			SqlStatement sqlSelect = GetSelectStatement( strJoinFilter );
			
			return m_objDbProvider.SelectTable( sqlSelect );
		}

		public DataResultTable SelectByOwnerIdAndName( int iUserId, String strName )
		{
			// The owner id is written into the SQL text as a number, while the name is bound as a
			// parameter at the {0} placeholder.
			String strJoinFilter = " WHERE " + OwnerId + " = " + iUserId + " AND " + FavoriteName + " = {0} ";
			SqlStatement sqlSelect = GetSelectStatement( strJoinFilter );
            sqlSelect.AddDbParameter( new DbParameter( MyFavoriteAccess.FavoriteName, strName ) );
			return m_objDbProvider.SelectTable( sqlSelect );
		}

		public int Insert( String strFavoriteName, String strFavoriteIcon, int iType, int iSourceId, int iOwnerId )
		{
			// The new id comes from SequenceAccess before the row is added, and it is returned to
			// the caller.
			int iFavoriteId = SequenceAccess.GetNextId( GetTableName(), m_objDbProvider );
			AddStatement addStatement = new AddStatement();  

			addStatement.SetTableName( GetTableName() );
			addStatement.AddDbParameter( new DbParameter( FavoriteId, iFavoriteId ) );
			addStatement.AddDbParameter( new DbParameter( FavoriteName, DBTYPE.NVarChar, 256, strFavoriteName ) );
			// The icon is passed as NText with size 16, unlike the name, which is 256-character
			// NVarChar.
			addStatement.AddDbParameter( new DbParameter( FavoriteIcon, DBTYPE.NText, 16, strFavoriteIcon ) );
			addStatement.AddDbParameter( new DbParameter( Type, iType ) );
			addStatement.AddDbParameter( new DbParameter( SourceId, iSourceId ) );
			addStatement.AddDbParameter( new DbParameter( OwnerId, iOwnerId ) );
			
			m_objDbProvider.Add( addStatement );
			return iFavoriteId;
		}
		/// <summary>
		/// Each update method changes exactly one column and leaves the rest of the row as it was.
		/// </summary>
		public void UpdateFavoriteName( int iFavoriteId, String strFavoriteName )
		{
			UpdateStatement updateStatement = new UpdateStatement();  
			updateStatement.SetTableName( GetTableName() );
			updateStatement.SetCondition( FavoriteId +  " = " + iFavoriteId );
			updateStatement.AddDbParameter( new DbParameter( FavoriteName, DBTYPE.NVarChar, 256, strFavoriteName ) );

			m_objDbProvider.Update( updateStatement );
		}
		public void UpdateFavoriteIcon( int iFavoriteId, String strFavoriteIcon )
		{
			UpdateStatement updateStatement = new UpdateStatement();  
			updateStatement.SetTableName( GetTableName() );
			updateStatement.SetCondition( FavoriteId +  " = " + iFavoriteId );
			updateStatement.AddDbParameter( new DbParameter( FavoriteIcon, DBTYPE.NText, 16, strFavoriteIcon ) );

			m_objDbProvider.Update( updateStatement );
		}

		public void Delete( int iFavoriteId )
		{
			DeleteStatement deleteStatement = new DeleteStatement();
			deleteStatement.SetTableName( GetTableName() );
			deleteStatement.SetCondition( FavoriteId + " = " + iFavoriteId );

			m_objDbProvider.Delete( deleteStatement );
		}

		/// <summary>
		/// Removes every favorite owned by the user, not just one.
		/// </summary>
		public void DeleteByUserId( int iUserId )
		{
			DeleteStatement deleteStatement = new DeleteStatement();
			deleteStatement.SetTableName( GetTableName() );
			deleteStatement.SetCondition( OwnerId + " = " + iUserId );

			m_objDbProvider.Delete( deleteStatement );
		}

		/// <summary>
		/// Matches on SourceId alone, so every favorite whose SourceId equals the given id is
		/// removed, whatever its owner or Type.
		/// </summary>
		public void DeleteByQueryId( int iQueryId )
		{
			DeleteStatement deleteStatement = new DeleteStatement();
			deleteStatement.SetTableName( GetTableName() );
			deleteStatement.SetCondition( SourceId + " = " + iQueryId );

			m_objDbProvider.Delete( deleteStatement );
		}

        public static string GetTableName()
        {
            return "ITA_Favorite";
        }
		/// <summary>
		/// The fragment follows the table name after one space, so it should start with WHERE or
		/// ORDER BY, or be empty.
		/// </summary>
		private SqlStatement GetSelectStatement( string sqlJoinFilter )
		{
			StringBuilder stb = new StringBuilder("SELECT ");  
			stb.AppendFormat("{0}.{1} AS {1}, ",GetTableName(),FavoriteId);
			stb.AppendFormat("{0}.{1} AS {1}, ",GetTableName(),FavoriteName);
			stb.AppendFormat("{0}.{1} AS {1}, ",GetTableName(),FavoriteIcon);
			stb.AppendFormat("{0}.{1} AS {1}, ",GetTableName(),Type);
			stb.AppendFormat("{0}.{1} AS {1}, ",GetTableName(),SourceId);
			// The last column has no trailing comma, so FROM can follow it.
			stb.AppendFormat("{0}.{1} AS {1} ",GetTableName(),OwnerId);

			stb.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

			SqlStatement sqlSelect = new SqlStatement(stb);
			return sqlSelect;
		}
		#endregion Methods
	}
}
