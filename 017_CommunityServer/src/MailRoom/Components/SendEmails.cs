namespace CommunityServer.MailRoom.Components {
	using System;
	using System.Net.Mail;
	using CommunityServer.Components;
	
	internal class SendEmails {
		private static SmtpClient GetSmtpClient()
		{
			CSContext context = CSContext.Current;
			SmtpClient client;

			// A port value that is missing or does not parse falls back to the client's default
			// port.
			if (!Globals.IsNullorEmpty(context.SiteSettings.SmtpPortNumber))
			{
				try
				{
					int portNumber = Int32.Parse(context.SiteSettings.SmtpPortNumber);
					client = new SmtpClient(context.SiteSettings.SmtpServer, portNumber);
				}
				catch
				{
					client = new SmtpClient(context.SiteSettings.SmtpServer);
				}
			}
			else
			{
				client = new SmtpClient(context.SiteSettings.SmtpServer);
			}

			if (context.SiteSettings.SmtpServerUserSsl)
			{
				client.EnableSsl = true;
			}
			
			// NTLM takes precedence; a configured username and password are ignored when NTLM is
			// on.
			if (context.SiteSettings.SmtpServerUsingNtlm)
			{
				client.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
			}
			else if (context.SiteSettings.SmtpServerRequiredLogin)
			{
				client.Credentials = new System.Net.NetworkCredential(context.SiteSettings.SmtpServerUserName,
																	  context.SiteSettings.SmtpServerPassword);
			}
			
			
			return client;
		}
		/// <summary>
		/// http://www.faqs.org/rfcs/rfc2822.html
		/// General Rules:
		/// Each line of characters MUST be no more than 998 characters, and SHOULD be no more than 78 characters, excluding the CRLF.
		/// Body of this SHOULD be no more than 998 characters per line.	
		/// Where a header tag normally does not exeed the normal 78 characters, if it does it SHOULD be folded into two lines. 
		/// Header fields can be folded (split) into multiple lines by inserting a CRLF immediately before any FWS (Folding White Space). 
		/// Message bodies in RFC 2822-compliant messages use the US-ASCII character set.
		/// </summary>
		public static bool SendMessage(MailMessage message)
		{
			try
			{
				CSContext context = CSContext.Current;
				// Removing every CR and then expanding each LF to CRLF normalizes mixed line
				// endings without doubling an existing CRLF.
				message.Body = message.Body.Replace("\r", string.Empty);
				message.Body = message.Body.Replace("\n", "\r\n");
				// Site-wide encodings always replace any per-post encodings set on the message.
				message.SubjectEncoding = System.Text.Encoding.GetEncoding(context.SiteSettings.EmailSubjectEncoding);
				message.BodyEncoding = System.Text.Encoding.GetEncoding(context.SiteSettings.EmailEncoding);										
				message.Headers["Content-Base"] = context.SiteSettings.SiteUrl;
				message.Headers["Content-Location"] = context.SiteSettings.SiteUrl;

				SmtpClient client = GetSmtpClient();
				client.Send(message);

				return true;
			}
			catch (Exception ex)
			{
				CSException error;

				if( message != null && message.To != null)
					error = new CSException(CSExceptionType.SmtpSendError, "SendMessage Failed To: " + message.To, ex.InnerException != null ? ex.InnerException : ex);
				else
					error = new CSException(CSExceptionType.SmtpSendError, "SendMessage Failed Either Message or To was null: ", ex.InnerException != null ? ex.InnerException : ex);
				error.Log(CSContext.Current.SiteSettings.SettingsID);

				return false;
			}
		}
	}
}
