/*
 * Holds one column's name together with how it is sorted and its position in the sort, through
 * plain getters and setters.
 */
namespace Dynamsoft.ITA.Framework
{
	public class ColumnInfo
	{
		private string m_strColumnName;
		private EnumSortType m_enumSortType;
		private int m_iSortOrder;

		/// <summary>
		/// Starts with no name, EnumSortType.enumNone and sort order -1, so an untouched instance
		/// describes an unnamed, unsorted column.
		/// </summary>
		public ColumnInfo()
		{
			//Initialize class member variablizable
			this.m_strColumnName=null;
			this.m_enumSortType=EnumSortType.enumNone;
			this.m_iSortOrder=-1;
		}
		//Method declation
		public string GetColumnName()
		{
			return this.m_strColumnName;
		}

		public void SetColumnName(string strColumnName)
		{
			this.m_strColumnName= strColumnName;
		}

		public EnumSortType GetSortType()
		{
			return this.m_enumSortType;
		}

		public void SetSortType(EnumSortType enumSortType)
		{
			this.m_enumSortType= enumSortType;
		}

		public int GetSortOrder()
		{
			return this.m_iSortOrder;
		}

		public void SetSortOrder(int iSortOrder)
		{
			m_iSortOrder= iSortOrder;
		}
	}
}
