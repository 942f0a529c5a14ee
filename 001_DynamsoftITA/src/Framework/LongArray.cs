using System;
using System.Collections;

namespace Dynamsoft.ITA.Framework
{
    /// <summary>
    /// Collection of boxed long values; Get casts back to long and throws if an element of another
    /// type was added through the base list.
    /// </summary>
    public class LongArray : System.Collections.CollectionBase
    {
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="lValue">Dynamsoft.ITA.Framework.LongArray projectIdArray = new Dynamsoft.ITA.Framework.LongArray();
        /// projectIdArray.Add(1);
        /// </param>
        public void Add(long lValue)
        {
            List.Add(lValue);
        }
        /// <summary>
        /// 通过下标获得值
        /// </summary>
        /// <param name="index">下标</param>
        /// <returns></returns>
        public long Get(int index) 
        {
            return (long)this.List[index];
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="lValue"></param>
        /// <returns></returns>
        public bool Exists(long lValue)
        {
            // Compares by value, so a boxed long with the same number is found.
            return List.Contains(lValue);
        }

        /// <summary>
        /// 通过下标赋值
        /// </summary>
        /// <param name="index">下标</param>
        /// <param name="lValue">值</param>
        public void Set(int index, long lValue)
        {
               // Index outside 0..Count-1 throws, unlike Set in ProjectTemplateArray which ignores
               // it.
               List[index] = lValue;
        }
    }
}
