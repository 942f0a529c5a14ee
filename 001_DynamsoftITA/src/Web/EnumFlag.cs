/*
 * Five states numbered 0 to 4, with Init as the default.
 */
using System;

namespace Dynamsoft.ITA.Web
{
    public enum EnumFlag
    {
        Init,
        Success,
        SystemException,
        NotExistException,
        ITAException
    }
}
