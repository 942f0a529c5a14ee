using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for FieldInIssueTypeArray.
	/// </summary>
	public class FieldInIssueTypeArray: CBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public FieldInIssueTypeArray()
		{
		}

		/// <summary>Adds a <see cref="FieldInIssueType"/> with the specified value to the <see cref="FieldInIssueTypes"></see> .
		/// </summary>
		/// <param name="objFieldInIssueType">The <see cref="FieldInIssueType"></see> to add.
		/// </param>
		/// <seealso cref="Item" />
		public void Add(FieldInIssueType objFieldInIssueType)
		{
			// Null is refused here, so every entry added through Add can be cast back to
			// FieldInIssueType in Get.
			if(objFieldInIssueType == null)
			{
				throw new ArgumentNullException("objFieldInIssueType", "'objFieldInIssueType' argument cannot be null.");
			}

			List.Add(objFieldInIssueType);
		}

		/// <summary>Gets the <see cref="FieldInIssueType"/> at the specified index in the collection .
		/// </summary>
		/// <param name="index">The zero-based index of the item to locate in the collection.
		/// </param>
		public FieldInIssueType Get(int index)
		{
			return (FieldInIssueType)List[index];
		}

		/// <summary>
		/// Set element of the specified index.
		/// </summary>
		/// <param name="index">The index of the element which is set.</param>
		/// <param name="objFieldInIssueType">The value which is set.</param>
		public void Set(int index, FieldInIssueType objFieldInIssueType)
		{
			// An index outside 0 to Count - 1 is ignored without an error. Set never grows the
			// list; use Add for that.
			if ( index >= 0 && index < this.Count )
			{
				List[index] = objFieldInIssueType;
			}
		}


	} // End class
} // End namespace
