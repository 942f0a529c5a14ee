using System;
using System.Collections;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// The rows of a DataResultTable. It is the list that the table hands to data binding.
	/// </summary>
	[Serializable()]
	public class DataResultRowCollection : CollectionBase
	{
		private DataResultTable m_dtResultTable; //Associated result table.

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="dtResultTable"></param>
		public DataResultRowCollection( DataResultTable dtResultTable )
		{
			m_dtResultTable = dtResultTable;
		}

		/// <summary>
		/// Add a row; returns its index.
		/// </summary>
		/// <param name="dataResultRow"></param>
		/// <returns></returns>
		public int Add( DataResultRow dataResultRow )
		{
			return this.List.Add( dataResultRow );
		}

		/// <summary>
		/// Get the row by index.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <returns></returns>
		public DataResultRow GetRow( int rowIndex )
		{
			return (DataResultRow)this.List[rowIndex];
		}
	}
}
