using System;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// Value of the blank "all" item that heads the user/group list of TransitionPermissionSet.
    /// </summary>
    public enum EnumSendToType
    {
        enumAll = 0
    }
}
