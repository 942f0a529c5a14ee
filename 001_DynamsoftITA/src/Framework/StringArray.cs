using System.Collections;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Use to save strings.
	/// </summary>
	public class StringArray : CollectionBase
	{
		/// <summary>
		/// This method use to add a string to the collection.
		/// </summary>
		/// <param name="strName">The name of the string.</param>
		public void Add(string strName)
		{
			this.List.Add(strName);
		}
		/// <summary>
		/// This method use to get a string by index.
		/// </summary>
		/// <param name="index">The index of the string.</param>
		/// <returns>The string want to get.</returns>
		public string Get(int index)
		{
			return (string)this.List[index];
		}
		/// <summary>
		/// This method use to set a string value by index.
		/// </summary>
		/// <param name="index">The index of the string.</param>
		/// <param name="strValue">The string value.</param>
		public void Set(int index, string strValue)
		{
			this.List[index] = strValue;
		}

		/// <summary>
		/// This method use to get a string value by string key.
		/// </summary>
		/// <param name="key">The string key.</param>
		/// <returns>The value of the string.</returns>
		public string Get(string key)
		{
			// Lookup is by value, not by a separate key: the key is matched case-insensitively and
			// the stored string is returned, so the result may differ from the key only in letter
			// case.
			int iIndex = IndexOf(key);
			if (iIndex >= 0)
				return (string)this.List[iIndex];
			else
				return null;
		}
		/// <summary>
		/// This method use to judge whether the current object has a string by the key.
		/// </summary>
		/// <param name="key">The key of the string</param>
		/// <returns>true: exist the special string; false: inexist the special string.</returns>
		public bool Exists(string key)
		{
			if(IndexOf(key)==-1)
				return false;
			else
				return true;
		}
		/// <summary>
		/// This method use to get the index of a string in the current object.
		/// </summary>
		/// <param name="key">The key value to get the index.</param>
		/// <returns>The number of the current string in the object, -1 represent not found.</returns>
		public int IndexOf(string key)
		{
			int iCount = -1;
			// A null or empty key is never found, even when an empty string was added to the list.
			if (key == null || key.Length < 1)
				return -1;

			// The counter starts at -1 and is incremented before each compare, so the first match
			// yields index 0. Only the first match is returned when duplicates exist.
			foreach(string strKey in this.List)
			{
				iCount++;
				// A case-insensitive compare, so "Abc" and "abc" count as the same key.
				if(string.Compare(strKey, key, true) == 0)
					return iCount;
			}
			return -1;
		}
	}
}
