using System;
using System.Collections;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Use to save LayoutControl object array. 
    /// </summary>
    public class LayoutControlArray : System.Collections.CollectionBase
    {
        /// <summary>
        /// This method use to add a LayoutControl object to the collection.
        /// </summary>
        /// <param name="objLayoutControl">The LayoutControl object.</param>
        public void Add(LayoutControl objLayoutControl)
        {
            // Null is accepted here, unlike the other object arrays in this layer.
            this.List.Add(objLayoutControl);
        }

        /// <summary>
        /// This method used to get LayoutControl object by index.
        /// </summary>
        /// <param name="iIndex">The LayoutControl index.</param>
        /// <returns>The LayoutControl object to be get.</returns>
        public LayoutControl Get(int iIndex)
        {
            return (LayoutControl)this.List[iIndex];
        }

        /// <summary>
        /// This method use to sort the list by the flage
        /// </summary>
        /// <param name="isAsc">indicate sorting mode</param>
        public void Sort(bool isAsc)
        {
            // Sorts the inner list in place with TabNameComparer. isAsc picks the direction.
            this.InnerList.Sort(new TabNameComparer(isAsc));
        }
    }

}
