using System;
using System.Collections;

namespace Dynamsoft.ITA.Framework
{
    /// <summary>
    /// Collection of boxed int values, the int twin of LongArray; Get casts back to int.
    /// </summary>
    public class IntArray : System.Collections.CollectionBase
    {
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="iValue"></param>
        public void Add(int iValue)
        {
            List.Add(iValue);
        }

        /// <summary>
        /// 通过下标获得值
        /// </summary>
        /// <param name="index">下标</param>
        /// <returns></returns>
        public int Get(int index)
        {
            return (int)this.List[index];
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="iValue"></param>
        /// <returns></returns>
        public bool Exists(int iValue)
        {
            return List.Contains(iValue);
        }
    }
}
