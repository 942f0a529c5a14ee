namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Compared with SmtpServer.GetIServerInternal(): the interval 0 ("Never") means the server is
	/// offline and no mail is sent.
	/// </summary>
	public enum EnumSmtpServerState
	{
		enumOffline = 0
	}
}
