using System;
using System.ComponentModel;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// DataResultRow.
	/// </summary>
	[Serializable()]
	public class DataResultRow : ICustomTypeDescriptor
	{
		#region Private members		
		private DataResultTable m_dtResultTable; //Associated result table.
		private Object[] m_objColumnValues; //Column's values.
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="dtResultTable"> </param>
		public DataResultRow( DataResultTable dtResultTable )
		{
			m_dtResultTable = dtResultTable;
			// The value array length is fixed from the column count at construction; columns added
			// to the table later have no slot in an existing row.
			m_objColumnValues = new Object[dtResultTable.GetColumns().GetColumnCount( )];
		}		
		#endregion       

		#region Public methods
		/// <summary>
		/// Return data table.
		/// </summary>
		/// <returns></returns>
		public DataResultTable GetTable( )
		{
			return m_dtResultTable;
		}

		/// <summary>
		/// GetColumns().
		/// </summary>
		/// <returns></returns>
		public DataResultColumns GetColumns( )
		{
			return m_dtResultTable.GetColumns();
		}

		/// <summary>
		/// Get column value by int index.
		/// </summary>
		/// <param name="columnIndex"></param>
		/// <returns></returns>
		public object GetValue( int columnIndex )
		{
			// A value that was never set is null, not DBNull, so it comes back as null here
			// without the debug message.
			Object objColumnValue = m_objColumnValues[columnIndex];
			if( objColumnValue != System.DBNull.Value )
				return objColumnValue;
			else
			{
				AssertHelper.DebugWriteLine( "The column index \"" + columnIndex + "\" is DBNull.");
                return null;
			}			
		}

		/// <summary>
		/// Get column value as string by int index.
		/// </summary>
		/// <param name="iColumnIndex"></param>
		/// <returns></returns>
		public string GetStringValue( int iColumnIndex )
		{
			// Unlike GetString, there is no null check here, so a value that was never set throws
			// instead of returning "".
			Object objColumnValue = m_objColumnValues[iColumnIndex];
			if( objColumnValue != System.DBNull.Value )
				return objColumnValue.ToString();
			else
			{
				AssertHelper.DebugWriteLine( "The column index \"" + iColumnIndex + "\" is DBNull." );
				return "";
			}
		}

		/// <summary>
		/// Get column value by string index.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <returns></returns>
		public object GetValue( string strColumnName )
		{
			// A name that GetColumnIndex cannot match fails at the array index; the lookup has no
			// name-not-found path of its own.
			Object objColumnValue = m_objColumnValues[GetColumns().GetColumnIndex( strColumnName )];
			if( objColumnValue != System.DBNull.Value )
				return objColumnValue;
			else
			{
				AssertHelper.DebugWriteLine( "The column \"" + strColumnName + "\" is DBNull.");
                return null;
			}			
		}

		/// <summary>
		/// Get string.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <returns></returns>
		public string GetString( string strColumnName )
		{
			Object objColumnValue = m_objColumnValues[GetColumns().GetColumnIndex( strColumnName )];
			// Null and DBNull are treated alike, so an empty string cannot be told apart from a
			// missing value.
			if( objColumnValue != null && objColumnValue != System.DBNull.Value )
			{
				return objColumnValue.ToString();                
			}
			else
			{
				AssertHelper.DebugWriteLine( "The column \"" + strColumnName + "\" is DBNull." );
				return "";
			}
		}

		/// <summary>
		/// GetInt32.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <returns></returns>
		public int GetInt32( string strColumnName )
		{
			Object objColumnValue = m_objColumnValues[GetColumns().GetColumnIndex( strColumnName )];
			// Convert.ToInt32 throws on values that are out of range or not numeric; only null and
			// DBNull map to 0.
			if( objColumnValue != null && objColumnValue != System.DBNull.Value )
				return Convert.ToInt32( objColumnValue );
			else
			{
				AssertHelper.DebugWriteLine( "The column \"" + strColumnName + "\" is DBNull." );
				return 0;
			}
		}

		/// <summary>
		/// GetInt64.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <returns></returns>
		public long GetInt64( string strColumnName )
		{
			Object objColumnValue = m_objColumnValues[GetColumns().GetColumnIndex( strColumnName )];
			if( objColumnValue != null && objColumnValue != System.DBNull.Value )
				return Convert.ToInt64( objColumnValue );
			else
			{
				AssertHelper.DebugWriteLine( "The column \"" + strColumnName + "\" is DBNull." );
				return 0;
			}
		}

		/// <summary>
		/// Get 64bit int then convert to DateTime
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <returns></returns>
		public object GetDateFromInt64(string strColumnName)
		{
			Object objColumnValue = m_objColumnValues[GetColumns().GetColumnIndex(strColumnName)];
			// The stored Int64 is converted by DateTimeHelper.ToDate; a missing value gives null
			// rather than a default date.
			if (objColumnValue != null && objColumnValue != System.DBNull.Value)
				return DateTimeHelper.ToDate(Convert.ToInt64(objColumnValue));
			else
			{
				AssertHelper.DebugWriteLine("The column \"" + strColumnName + "\" is DBNull.");
                return null;
			}
		}
		/// <summary>
		/// GetBoolean.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <returns></returns>
		public bool GetBoolean( string strColumnName )
		{
			Object objColumnValue = m_objColumnValues[GetColumns().GetColumnIndex( strColumnName )];
			// A missing value reads as false, so callers cannot tell a stored false from no value.
			if( objColumnValue != null && objColumnValue != System.DBNull.Value )
				return Convert.ToBoolean( objColumnValue );
			else
			{
				AssertHelper.DebugWriteLine( "The column \"" + strColumnName + "\" is DBNull." );
				return false;
			}
		}

		/// <summary>
		/// GetDecimal.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <returns></returns>
		public decimal GetDecimal( string strColumnName )
		{
			Object objColumnValue = m_objColumnValues[GetColumns().GetColumnIndex( strColumnName )];
			if( objColumnValue != null && objColumnValue != System.DBNull.Value )
				return Convert.ToDecimal( objColumnValue );
			else
			{
				AssertHelper.DebugWriteLine( "The column \"" + strColumnName + "\" is DBNull." );
				return 0;
			}
		}		

		/// <summary>
		/// GetDateTime.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <returns></returns>
		public DateTime GetDateTime( string strColumnName )
		{
			Object objColumnValue = m_objColumnValues[GetColumns().GetColumnIndex( strColumnName )];
			// A missing value returns the current time rather than failing, so the result changes
			// from call to call.
			if( objColumnValue != null && objColumnValue != System.DBNull.Value )
				return Convert.ToDateTime( objColumnValue );
			else
			{
				AssertHelper.DebugWriteLine( "The column \"" + strColumnName + "\" is DBNull." );
				return DateTime.Now;
			}
		}

		/// <summary>
		/// Set value for column.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <param name="objColumnValue"></param>
		public void SetValue( string strColumnName, Object objColumnValue )
		{
			m_objColumnValues[GetColumns().GetColumnIndex( strColumnName )] = objColumnValue;
		}

		/// <summary>
		/// Set value for column.
		/// </summary>
		/// <param name="iColumnIndex"></param>
		/// <param name="objColumnValue"></param>
		public void SetValue( int iColumnIndex, Object objColumnValue )
		{
			m_objColumnValues[iColumnIndex] = objColumnValue;
		}

		/// <summary>
		/// Set values.
		/// </summary>
		/// <param name="columnValues"></param>
		public void SetValues( object[] columnValues )
		{
			// It is very important that the number of column values
			// passed in must match the number of columns in the table.
			AssertHelper.Assert( columnValues.Length == m_dtResultTable.GetColumns().GetColumnCount(), 
				columnValues.Length > m_dtResultTable.GetColumns().GetColumnCount()
                ? "There are more columns in the 'columnValues' parameter than in the table."
				: "There are fewer columns in the 'columnValues' parameter than in the table." );
			
			// The caller's array is stored, not copied, so later changes the caller makes to it
			// change this row; the length check only asserts.
			m_objColumnValues = columnValues;
		}

		/// <summary>
		/// GetValues.
		/// </summary>
		/// <returns></returns>
		public object[] GetValues( )
		{
			// This is the internal array itself; writes through it change the row.
			return m_objColumnValues;
		}

		/// <summary>
		/// Data binding.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <returns></returns>
		public Object this[string strColumnName]
		{
			get
			{
				// Unlike GetValue, the indexers return DBNull unchanged so that bound controls see
				// the raw value.
				return m_objColumnValues[GetColumns().GetColumnIndex( strColumnName )];
			}			
		}

		/// <summary>
		/// Data binding.
		/// </summary>
		/// <param name="iColumnIndex"></param>
		/// <returns></returns>
		public Object this[int iColumnIndex]
		{
			get
			{
				return m_objColumnValues[iColumnIndex];
			}			
		}		
		#endregion

		#region Implement ICustomTypeDescriptor

		AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
		{
			return AttributeCollection.Empty;
		}
	
		String System.ComponentModel.ICustomTypeDescriptor.GetClassName()
		{
			return "";
		}
	
		String System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
		{
			return null;
		}
	
		TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter()
		{
			return null;
		}
	
		EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
		{
			return null;
		}
	
		PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
		{
			return null;
		}
	
		Object System.ComponentModel.ICustomTypeDescriptor.GetEditor(Type type)
		{
			return null;
		}
	
		EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return new EventDescriptorCollection( null );
		}
	
		EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
		{
			return new EventDescriptorCollection( null );
		}
	
		/// <summary>
		///Explicitly implement the ICustomTypeDescriptor.GetProperties().
		/// </summary>
		/// <param name="attributes"></param>
		/// <returns></returns>
		PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// Attribute filters are ignored; every column is always returned.
			return ((ICustomTypeDescriptor)this).GetProperties();
		}
	
		/// <summary>
		///Explicitly implement the ICustomTypeDescriptor.GetProperties().
		/// </summary>
		/// <returns></returns>
		PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
		{
			// Asking the table for its item properties keeps each row's property set the same as
			// the list's, so binding sees the same columns either way.
			System.ComponentModel.ITypedList itl = m_dtResultTable;
			return itl.GetItemProperties( new PropertyDescriptor[0] );
		}
	
		object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor property)
		{
			return this;
		}
		#endregion
	}
}
