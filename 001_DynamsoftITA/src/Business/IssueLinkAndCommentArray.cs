/*
 * Two typed wrappers over CollectionBase hold IssueLink and IssueComment objects. Add stores
 * without any null check, and Get casts the stored entry back to its element type.
 */
using System.Collections;

using Dynamsoft.ITA.DataAccess ;
using Dynamsoft.ITA.Framework ;

namespace Dynamsoft.ITA.Business
{
	public class IssueLinkArray : CollectionBase
	{
		public void Add(IssueLink objIssueLink)
		{
			this.List.Add(objIssueLink);
		}

		public IssueLink Get(int index)
		{
			return (IssueLink)this.List[index];
		}
	}

    public class CommentArray : CollectionBase
    {
        public void Add(IssueComment objIssueComment)
        {
            this.List.Add(objIssueComment);
        }

        public IssueComment Get(int index)
        {
            return (IssueComment)this.List[index];
        }
    }
}
