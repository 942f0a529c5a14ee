using System;
using System.Web;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Wrap some methods of quick search.
	/// </summary>
    public class IssueGridParameter
    {
        /// <summary>
        /// All values live in the session under these keys, not in the instance. Every
        /// IssueGridParameter in the same session therefore reads and writes the same data.
        /// </summary>
        private const string ISSUEIDARRAY = "G_IssueIdArray";
        private const string RETURNISSUELISTURL = "G_ReturnIssueListUrl";
        private const string ISSUEGRIDPAGEINDEX = "G_IssueGridPageIndex";
        private const string SEARCHCONTENT = "G_SearchContent";
        private const string SEARCHSCOPE = "G_SearchScope";
        private const string QUERYID = "G_QueryId";
        private const string ISSUEID = "G_IssueId";
        

        /// <summary>
        /// Returned issue id array. 
        /// </summary>
        /// <returns>Issue id array.</returns>
        public Dynamsoft.ITA.Framework.LongArray IssueIdArray
        {
            get
            {
                // Each getter needs HttpContext.Current with a session, so it works only during a
                // request.
                if (System.Web.HttpContext.Current.Session[ISSUEIDARRAY] != null)
                {
                    // A missing value gives null here. Callers must handle that, because no empty
                    // array is made.
                    return (Dynamsoft.ITA.Framework.LongArray)System.Web.HttpContext.Current.Session[ISSUEIDARRAY];
                }

                return null;
            }

            set
            {
                System.Web.HttpContext.Current.Session[ISSUEIDARRAY] = value;
            }//end set
        }


        /// <summary>
        /// Returning issue list(main.aspx?Mode=4) url. 
        /// </summary>
        /// <returns>Returning issue list url.</returns>
        public string ReturnIssueListUrl
        {
            get
            {
                if (System.Web.HttpContext.Current.Session[RETURNISSUELISTURL] != null)
                {
                    // A value stored under this key that is not a string also comes back as null,
                    // through the "as" cast.
                    return System.Web.HttpContext.Current.Session[RETURNISSUELISTURL] as string;
                }

                return string.Empty;
            }

            set
            {
                System.Web.HttpContext.Current.Session[RETURNISSUELISTURL] = value;
            }//end set
        }


        /// <summary>
        /// Returning issue list(main.aspx?Mode=4) page index. 
        /// </summary>
        /// <returns>Returning issue list page index.</returns>
        public int IssueGridPageIndex
        {
            get
            {
                if (System.Web.HttpContext.Current.Session[ISSUEGRIDPAGEINDEX] != null)
                {
                    // The value is turned into a string and parsed, so any stored value that
                    // formats as an integer is accepted. Anything else throws.
                    return Convert.ToInt32(System.Web.HttpContext.Current.Session[ISSUEGRIDPAGEINDEX].ToString());
                }

                // With nothing stored, the grid starts on page 1.
                return 1;
            }

            set
            {
                System.Web.HttpContext.Current.Session[ISSUEGRIDPAGEINDEX] = value;
            }//end set
        }


        /// <summary>
        /// Returning issue query id. 
        /// </summary>
        /// <returns>Returning issue query id.</returns>
        public int QueryId
        {
            get
            {
                if (System.Web.HttpContext.Current.Session[QUERYID] != null)
                {
                    return Convert.ToInt32(System.Web.HttpContext.Current.Session[QUERYID].ToString());
                }

                return 0;
            }

            set
            {
                System.Web.HttpContext.Current.Session[QUERYID] = value;
            }//end set
        }


        /// <summary>
        /// Returning top issue Id. 
        /// </summary>
        /// <returns>Returning top issue id.</returns>
        public long IssueId
        {
            get
            {
                if (System.Web.HttpContext.Current.Session[ISSUEID] != null)
                {
                    // The issue id is a long, unlike the int query id.
                    return Convert.ToInt64(System.Web.HttpContext.Current.Session[ISSUEID].ToString());
                }

                return 0;
            }

            set
            {
                System.Web.HttpContext.Current.Session[ISSUEID] = value;
            }//end set
        }


        /// <summary>
        /// The content of search. 
        /// </summary>
        /// <returns>The content of search.</returns>
        public string SearchContent
        {
            get
            {
                if (System.Web.HttpContext.Current.Session[SEARCHCONTENT] != null)
                {
                    return System.Web.HttpContext.Current.Session[SEARCHCONTENT] as string;
                }

                return string.Empty;
            }

            set
            {
                System.Web.HttpContext.Current.Session[SEARCHCONTENT] = value;
            }//end set
        }


        /// <summary>
        /// The scope of search. Can be issuekey and summary, all fields.  
        /// </summary>
        /// <returns>The scope of search.</returns>
        public string SearchScope
        {
            get
            {
                if (System.Web.HttpContext.Current.Session[SEARCHSCOPE] != null)
                {
                    return System.Web.HttpContext.Current.Session[SEARCHSCOPE] as string;
                }

                return string.Empty;
            }

            set
            {
                System.Web.HttpContext.Current.Session[SEARCHSCOPE] = value;
            }//end set
        }


        /// <summary>
        /// Reset the sessions in this page. 
        /// </summary>
        public void Reset()
        {
            // After Reset the getters return their defaults: IssueIdArray null, ReturnIssueListUrl
            // "", IssueGridPageIndex 1, SearchContent "", SearchScope "", IssueId 0. QueryId is
            // not cleared and keeps its stored value.
            System.Web.HttpContext.Current.Session[ISSUEIDARRAY] = null;
            System.Web.HttpContext.Current.Session[RETURNISSUELISTURL] = null;
            System.Web.HttpContext.Current.Session[ISSUEGRIDPAGEINDEX] = null;
            System.Web.HttpContext.Current.Session[SEARCHCONTENT] = null;
            System.Web.HttpContext.Current.Session[SEARCHSCOPE] = null;
            System.Web.HttpContext.Current.Session[ISSUEID] = null;
        }//end method Reset

    }
}
