using System;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Use to save QueryDisplayColumn object array. 
    /// </summary>
    public class QueryDisplayColumnArray : CBase
    {
        /// <summary>
        /// Default 的构造方法。
        /// </summary>
        public QueryDisplayColumnArray()
            : base()
        {
        }

        /// <summary>
        /// This method use to add a QueryDisplayColumn object to the collection.
        /// </summary>
        /// <param name="objQueryDisplayColumn">The QueryDisplayColumn object.</param>
        public void Add(QueryDisplayColumn objQueryDisplayColumn)
        {
            // Null columns are rejected at add time.
            if (objQueryDisplayColumn == null)
            {
                throw new ArgumentNullException("objQueryDisplayColumn", 
                    "'objQueryDisplayColumn' argument cannot be null.");
            }
            List.Add(objQueryDisplayColumn);
        }

        /// <summary>
        /// This method used to get QueryDisplayColumn object by index.
        /// </summary>
        /// <param name="index">The QueryDisplayColumn index.</param>
        /// <returns>The QueryDisplayColumn object to be get.</returns>
        public QueryDisplayColumn Get(int index)
        {
            return (QueryDisplayColumn)List[index];
        }

        /// <summary>
        /// This method use to set QueryDisplayColumn object by index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="objQueryDisplayColumn">The QueryDisplayColumn object.</param>
        public void Set(int index, QueryDisplayColumn objQueryDisplayColumn)
        {
            // Writes outside 0..Count-1 are silently ignored. Null is accepted here even though
            // Add rejects it.
            if ((index >= 0) && (index < Count))
            {
                List[index] = objQueryDisplayColumn;
            }
        }
    }
}
