using System;
using System.Collections;
using System.ComponentModel;
namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// DataResultTable.
	/// </summary>
	[Serializable()]
	public class DataResultTable : IListSource, ITypedList
	{			
		#region Private members
		private DataResultColumns m_dcResultColumns;
		private DataResultRowCollection m_drResultRows;
		#endregion

		#region Public methods		
		/// <summary>
		/// This method replaces the dataResultTable when it's null to a real dataResultTable.
		/// </summary>
		/// <param name="dtResultTable"></param>
		/// <returns></returns>
		public static DataResultTable ReturnValidTable( DataResultTable dtResultTable )
		{
			// Callers can always bind or iterate the result, because a null table is swapped for
			// an empty one with no columns and no rows.
			if( dtResultTable != null )
				return dtResultTable;
			else
				return new DataResultTable();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public DataResultTable()
		{
			m_dcResultColumns = new DataResultColumns();
			m_drResultRows = new DataResultRowCollection( this );
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public DataResultTable( DataResultColumns dcResultColumns )
		{
			// The columns object passed in is kept as given, not copied, so changes made to it
			// later also change this table's columns.
			m_dcResultColumns = dcResultColumns;
			m_drResultRows = new DataResultRowCollection( this );
		}              

		/// <summary>
		/// NewRow.
		/// </summary>
		/// <returns></returns>
		public DataResultRow NewRow()
		{
			// The new row is sized to the current column count but is not added; call Add to put
			// it into the row collection.
			return new DataResultRow( this );
		}

		/// <summary>
		/// Get column information.
		/// </summary>
		/// <returns></returns>
		public DataResultColumns GetColumns()
		{
			return m_dcResultColumns;
		}        

		/// <summary>
		/// Get rows.
		/// </summary>
		/// <returns></returns>
		public DataResultRowCollection GetRows()
		{
			return m_drResultRows;
		}

		/// <summary>
		/// Get the row by using int index.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <returns></returns>
		public DataResultRow GetRow( int rowIndex )
		{
			return m_drResultRows.GetRow( rowIndex );
		}

		/// <summary>
		/// Add a DataResultRow to result table.
		/// </summary>
		/// <param name="dataResultRow"></param>
		public int Add( DataResultRow dataResultRow )
		{
			return m_drResultRows.Add( dataResultRow );
		}
		#endregion

		#region Implement IListSource
		/// <summary>
		/// Explicit IListSource.ContainsListCollection.
		/// </summary>
		bool IListSource.ContainsListCollection
		{		
			get
			{
				// False tells binding that GetList returns the rows themselves, not a list of
				// further lists.
				return false;
			}
		}
		/// <summary>
		/// Explicit IListSource.GetListt.
		/// </summary>
		/// <returns></returns>
		IList IListSource.GetList()
		{					
			return m_drResultRows;
		}
		#endregion

		#region Implement ITypedList
		/// <summary>
		/// Explicit ITypedList.GetItemProperties.
		/// Get the DataTable metadata(Column meta data ).
		/// </summary>
		/// <param name="listAccessors"></param>
		/// <returns></returns>
		PropertyDescriptorCollection ITypedList.GetItemProperties( PropertyDescriptor[] listAccessors )
		{
			// One descriptor is built per column, carrying its name and position, so binding reads
			// row values by column index.
			DataResultColumns dtResultColumns = this.GetColumns( );
			int iColumnNum = dtResultColumns.GetColumnCount( );
			DataResultColumnPropertyDescriptor[] dataColumnPropDescArray = 
				new DataResultColumnPropertyDescriptor[iColumnNum];

			DataResultColumnPropertyDescriptor dtPropertyDespt;
			for( int cnt = 0; cnt < iColumnNum; cnt++ )
			{
				dtPropertyDespt = new DataResultColumnPropertyDescriptor( dtResultColumns.GetColumnName( cnt ), cnt, null );
				// The component type must be DataResultRow, since each row hands these same
				// descriptors back through ICustomTypeDescriptor.
				dtPropertyDespt.SettypeComponentType( typeof( DataResultRow ) ); //If use ICustomTypeDescriptor interface to provide binding.
				// Every column is reported as Object, so binding gets no column types and no
				// type-based formatting.
				dtPropertyDespt.SettypePropertyType( typeof( Object ) );
				dataColumnPropDescArray[cnt] = dtPropertyDespt;
			}

			return new PropertyDescriptorCollection( dataColumnPropDescArray );
		}

		/// <summary>
		/// Explicit ITypedList.GetListName.
		/// Return table Name.
		/// </summary>
		/// <param name="listAccessors"></param>
		/// <returns></returns>
		string ITypedList.GetListName( PropertyDescriptor[] listAccessors )
		{
			return "";
		}
		#endregion
	}
}
