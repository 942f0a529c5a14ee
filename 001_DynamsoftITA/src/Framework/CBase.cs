/*
 * Serves as the base of typed collections: CollectionBase supplies the storage, and Sort orders
 * the items by the value of a named public instance property or parameterless method, read through
 * reflection. Derived classes add their typed Add, Get and Set, and Sort reorders the inner list
 * in place.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Dynamsoft.ITA.Framework
{
	public class CBase : System.Collections.CollectionBase
	{

        #region public sort method
        //Add for sorting
        public void Sort(System.Type objType,string strName , bool isAsc)
        {
            // InnerList is an ArrayList, whose sort is not stable, so items with equal keys can
            // change order.
            InnerList.Sort(new SortComparer(objType, strName, isAsc));
        }

        public class SortComparer : System.Collections.IComparer
        {
            private string m_strKey;
            private bool m_isAsc;   // if sort asce
            private System.Type m_objType;

            public SortComparer(System.Type objType,string strKey ,bool isAsc)
            {
                m_isAsc=isAsc;
                m_objType=objType;
                m_strKey=strKey;
            }

            /// <summary>
            /// Descending order is made by swapping the two values before comparing. For keys "b"
            /// and "a" with isAsc false, the comparison becomes ("a", "b"), which is negative, so
            /// "b" sorts first. CaseInsensitiveComparer ignores case for strings and compares other
            /// values through IComparable.
            /// </summary>
            int System.Collections.IComparer.Compare(object x, object y)
            {                const BindingFlags objFlags= BindingFlags.Instance|
                    BindingFlags.Public|
                    BindingFlags.InvokeMethod|
                    BindingFlags.GetProperty;
                // InvokeMember throws if objType has no public instance property or method named
                // m_strKey, and it is called twice for every comparison.
                object   objRetX=m_objType.InvokeMember(m_strKey,objFlags,null, x,null);
                object   objRetY=m_objType.InvokeMember(m_strKey,objFlags,null, y,null);
                if(m_isAsc==false)
                {
                    Swap(ref objRetX,ref objRetY);
                }
                
                return (new CaseInsensitiveComparer()).Compare(objRetX,objRetY);
              }

            private void Swap(ref object x,ref object y)
            {
                object objTmp=null;
                objTmp   = x;
                x=y;
                y=objTmp;
            }
        }
        #endregion
    }
}
