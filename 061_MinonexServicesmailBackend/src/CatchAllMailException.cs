/*
 * Represents a failed mail backend call, carrying the name of the API that was called and the
 * reason it failed.
 */
using System;
using Minonex.WVH;

namespace Minonex.Services.mail.Backend
{
	[Serializable()]
	public class CatchAllMailException : SDPException
	{
		public static readonly string message = _("MSGID_MAIL_2A16788A");
		public static readonly string description = "";

		public CatchAllMailException(String apiname, String reason)
			: base(message, description, new object[] {apiname, reason})
		{}
	}
}
