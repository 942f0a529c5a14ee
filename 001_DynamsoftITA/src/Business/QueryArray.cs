/*
 * Typed list of Query objects kept in the List inherited from CBase; Add refuses null with
 * ArgumentNullException.
 */
using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
    public class QueryArray : CBase
    {
        public QueryArray()
        {
        }

        public void Add(Query objQuery)
        {
            if (objQuery == null)
            {
                throw new ArgumentNullException("objQuery", "'objQuery' argument cannot be null.");
            }
            List.Add(objQuery);
        }

        public Query Get(int index)
        {
            return (Query)List[index];
        }

        public void Set(int index, Query objQuery)
        {
            // Out-of-range indexes are dropped silently; Set replaces, never appends, and allows
            // null.
            if ((index >= 0) && (index < Count))
            {
                List[index] = objQuery;
            }
        }
    }
}
