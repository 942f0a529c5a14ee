using System;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Use to save User object array.
    /// </summary>
    public class UserArray : CBase
    {
        /// <summary>
        /// Default 的构造方法。
        /// </summary>
        public UserArray()
            : base()
        {
        }

        /// <summary>
        /// This method use to add a user object to the collection.
        /// </summary>
        /// <param name="objUser">The user object.</param>
        public void Add(User objUser)
        {
            // Null users are rejected, so Get never returns null for an added item. Set does not
            // repeat this check.
            if (objUser == null)
            {
                throw new ArgumentNullException("objUser", "'objUser' argument cannot be null.");
            }
            List.Add(objUser);
        }

        /// <summary>
        /// This method used to get user object by index.
        /// </summary>
        /// <param name="index">The user index.</param>
        /// <returns>The user object to be get.</returns>
        public User Get(int index)
        {
            return (User)List[index];
        }

        /// <summary>
        /// This method use to set user object by index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="objUser">The user object.</param>
        public void Set(int index, User objUser)
        {
            // An out-of-range index is silently ignored instead of throwing. This differs from
            // Get, which throws.
            if ((index >= 0) && (index < Count))
            {
                List[index] = objUser;
            }
        }
    }
}
