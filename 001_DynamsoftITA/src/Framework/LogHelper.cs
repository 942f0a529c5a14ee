/*
 * The three-argument Write has an empty body, so logging calls return with no effect; the
 * two-argument overload forwards with a null parameter value.
 */
using System.Reflection;
using System.Web;

namespace Dynamsoft.ITA.Framework
{
    public class LogHelper
    {
        private const string AccountID_Key = "_UserId_";

        public LogHelper()
        {
        }
        public static void Write(MethodBase objCurrentMethodBase, string strMessage, string strParaValue)
        {
        }
        public static void Write(MethodBase objCurrentMethodBase, string strMessage)
        {
            Write(objCurrentMethodBase, strMessage, null);
        }
    }
}
