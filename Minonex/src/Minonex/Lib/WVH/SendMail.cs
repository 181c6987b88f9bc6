using System;
using System.Net.Mail;
using System.Text;

namespace Minonex.Lib.WVH
{
	/// <summary>
	/// One plain text e-mail of the panel or a service (notices, password mails). It goes out through
	/// the SMTP server of the program's configuration (system.net/mailSettings of web.config); the
	/// encoding is the engine's choice for mails (GetEncodingTypeForSendmail), none for the default.
	/// </summary>
	public class SendMail
	{
		private MailMessage message = new MailMessage();

		public SendMail(string from, string to, string subject, string body, string encodingType)
		{
			message.From = new MailAddress(from);
			message.To.Add(to);
			message.Subject = subject;
			message.Body = body;
			if (encodingType != null && encodingType.Length > 0)
			{
				Encoding encoding = Encoding.GetEncoding(encodingType);
				message.SubjectEncoding = encoding;
				message.BodyEncoding = encoding;
			}
		}

		/// <summary>Sends a copy to the addresses given (separated by ',' or ';'); none when empty.</summary>
		public void SetCC(string cc)
		{
			if (cc != null && cc.Trim().Length > 0)
				message.CC.Add(cc.Replace(';', ','));
		}

		/// <summary>Sends the mail; a failure (no server set, server refuses) throws MailSendingException.</summary>
		public void Send()
		{
			try
			{
				new SmtpClient().Send(message);
			}
			catch (Exception e)
			{
				throw new Minonex.WVH.MailSendingException("The mail to " + message.To + " could not be sent.", e);
			}
		}
	}
}

namespace Minonex.WVH
{
	/// <summary>A mail could not be sent; the inner exception says why.</summary>
	public class MailSendingException : Exception
	{
		public MailSendingException(string message, Exception inner) : base(message, inner) {}
	}
}
