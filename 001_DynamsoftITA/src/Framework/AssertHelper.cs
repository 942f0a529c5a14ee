/*
 * Static assertion and debug-output helpers whose bodies are all empty, so every call returns
 * without checking its condition, throwing or writing anything.
 */
namespace Dynamsoft.ITA.Framework
{
    public class AssertHelper
    {
        public AssertHelper()
        {
        }

        public static void AssertTrue(bool condition, string strFalseMessage)
        {
        }

        public static void AssertNotNull(object objObject, string strObjectName)
        {
        }

        public static void Assert(bool condition, string errorString)
        {
        }

        public static void DebugWriteLine(string strMessage)
        {
        }
    }
}
