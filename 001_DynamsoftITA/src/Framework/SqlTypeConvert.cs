/*
 * Maps the framework's DBTYPE enum to ADO.NET SqlDbType and back with two static switches; the
 * private constructor leaves only the static methods usable. A type with no case in a switch
 * throws ITAException naming the value.
 */
using System;
using System.Data;

namespace Dynamsoft.ITA.Framework
{
	public class SqlTypeConvert
	{
		public static SqlDbType From( DBTYPE a_Type )
		{
			// The VarChar start value is never returned as a fallback: every case assigns and the
			// default throws.
			SqlDbType ret = SqlDbType.VarChar;
			
			switch( a_Type )
			{
				case DBTYPE.BigInt:
					ret = SqlDbType.BigInt;break;
				case DBTYPE.NChar:
					ret = SqlDbType.NChar;break;
				case DBTYPE.Char:
					ret = SqlDbType.Char;break;
				case DBTYPE.VarChar:
					ret = SqlDbType.VarChar;break;
				case DBTYPE.NVarChar:
					ret = SqlDbType.NVarChar;break;
				case DBTYPE.Boolean:
					ret = SqlDbType.Bit;break;
				case DBTYPE.Int:
					ret = SqlDbType.Int;break;
				case DBTYPE.TinyInt:
					ret = SqlDbType.TinyInt;break;
				case DBTYPE.SmallInt:
					ret = SqlDbType.SmallInt;break;
				// Double and Float both map to SqlDbType.Float, and To maps Float back to Double,
				// so DBTYPE.Float goes in and DBTYPE.Double comes out.
				case DBTYPE.Double:
					ret = SqlDbType.Float;break;
				case DBTYPE.Float:
					ret = SqlDbType.Float;break;
				// Image is sent as SqlDbType.Binary, and To maps Binary back to Image.
				case DBTYPE.Image:
					ret = SqlDbType.Binary;break;
				case DBTYPE.Text:
					ret = SqlDbType.Text;break;
				case DBTYPE.NText:
					ret = SqlDbType.NText;break;
				// Read back through To, a Decimal column comes back as DBTYPE.Decimal.
				case DBTYPE.Decimal:
					ret = SqlDbType.Decimal;break;
				case DBTYPE.DateTime:
					ret = SqlDbType.DateTime;break;
				case DBTYPE.SmallDateTime:
					ret = SqlDbType.SmallDateTime;break;
				default:
				{
					string sMsg = string.Format("Error converting database type \"{0}\".", a_Type.ToString());
					throw new ITAException(sMsg);
				}
			}
			return ret;
		}

		public static DBTYPE To(SqlDbType sqlRet)
		{		
			DBTYPE ret = DBTYPE.VarChar;

			// Only the SqlDbType values listed here are accepted; others, such as Money or
			// UniqueIdentifier, reach the default and throw.
			switch( sqlRet )
			{
				case SqlDbType.BigInt:
					ret = DBTYPE.BigInt;break;
				case SqlDbType.Char:
					ret = DBTYPE.Char;break;
				case SqlDbType.NChar:
					ret = DBTYPE.NChar;break;
				case SqlDbType.VarChar:
					ret = DBTYPE.VarChar;break;
				case SqlDbType.NVarChar:
					ret = DBTYPE.NVarChar;break;
				case SqlDbType.Bit:
					ret = DBTYPE.Boolean;break;
				case SqlDbType.Int:
					ret = DBTYPE.Int;break;
				case SqlDbType.TinyInt:
					ret = DBTYPE.TinyInt;break;
				case SqlDbType.SmallInt:
					ret = DBTYPE.SmallInt;break;
				case SqlDbType.Float:
					ret = DBTYPE.Double;break;
				case SqlDbType.Binary:
					ret = DBTYPE.Image;break;
				case SqlDbType.Text:
					ret = DBTYPE.Text;break;
				case SqlDbType.NText:
					ret = DBTYPE.NText;break;
				case SqlDbType.Decimal:
					ret = DBTYPE.Decimal;break;
				case SqlDbType.DateTime:
					ret = DBTYPE.DateTime;break;
				case SqlDbType.SmallDateTime:
					ret = DBTYPE.SmallDateTime;break;
				default:
				{
					string sMsg = string.Format("Error converting database type \"{0}\".", sqlRet.ToString());
					throw new ITAException(sMsg);
				}
			}
			return ret;
		}

		private SqlTypeConvert()
		{
		}
	}


}
