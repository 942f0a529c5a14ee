/*
 * Typed CollectionBase list of IssueField items; Add has no null check, and Get casts on every
 * read.
 */
using System.Collections;

namespace Dynamsoft.ITA.Business
{
	public class IssueFieldArray : CollectionBase
	{
		public IssueFieldArray()
		{
		}

		public void Add(IssueField objIssueField)
		{
			List.Add(objIssueField);
		}

		public IssueField Get(int index)
		{
			return (IssueField)List[index];
		}
	}
}
