/*
 * Typed list of IssueWatch objects built on CollectionBase; Get casts the stored item back to
 * IssueWatch.
 */
using System.Collections;
namespace Dynamsoft.ITA.Business
{
	//¿¿¿¿¿¿¿¿¿¿¿¿¿¿¿¿¿
	public class IssueWatchArray: System.Collections.CollectionBase
	{

    public IssueWatchArray()
    { }

    public void Add(IssueWatch objIssueWatch) 
    { 
			List.Add (objIssueWatch); 
		}


    public IssueWatch Get(int index)
    {
			return ((IssueWatch)(List[index]));
    } //Items

  }
}
