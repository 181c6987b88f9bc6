namespace CommunityServer.Mail.Common.Components
{
	/// <summary>
	/// MailFormat specifies the format of a mail message body, either as html or plain text
	/// </summary>
	public enum MailFormat : byte
	{
		Html = 0,
		Text = 1
	}

	/// <summary>
	/// Specifies a mail priority
	/// </summary>
	public enum MailPriority : byte
	{
		Low = 0,
		Normal = 1,
		High = 2
	}

	/// <summary>
	/// OutboundMode specifies the outbound Smtp method to use once SendMail is called.
	/// </summary>
	public enum OutboundMode : int
	{
		Smtp = 0,
		MSPickupDirectory = 1
	}
}
