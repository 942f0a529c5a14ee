/*
 * Maps column names to zero-based indexes, each stored as a string in a NameValueCollection whose
 * lookups ignore case. A name's index is the collection's count at the moment it was added.
 */
using System;
using System.Collections.Specialized;

namespace Dynamsoft.ITA.Framework
{

	/// <summary>
	/// Summary description for DataSet.
	/// </summary>

	[Serializable()] 
	public class DataResultColumns
	{
		private NameValueCollection m_aryColumnNames;


		public DataResultColumns()
		{
			m_aryColumnNames = new NameValueCollection();
		}

		public DataResultColumns(int iCapacity)
		{
			m_aryColumnNames = new NameValueCollection(iCapacity);
		}

		public void AddColumn(string strColumn)
		{
			// A repeated name appends to its existing value instead of adding a key. For example,
			// adding A, B, then A again stores A as "0,2", leaves the count at 2, and makes
			// GetColumnIndex("A") throw a FormatException.
			m_aryColumnNames.Add(strColumn, m_aryColumnNames.Count.ToString());
		}

		public int GetColumnIndex(string strColumnName)
		{
			if(m_aryColumnNames[strColumnName] == null || m_aryColumnNames[strColumnName] == "")
			{
				throw new ITAException("The table does not contain column \"" + strColumnName + "\".");
			}
			return Convert.ToInt32(m_aryColumnNames[strColumnName]);
		}

		public int GetColumnCount()
		{
			return m_aryColumnNames.Count;
		}

		public string GetColumnName(int iColumnIndex)
		{
			return m_aryColumnNames.GetKey(iColumnIndex);
		}

	}
}
