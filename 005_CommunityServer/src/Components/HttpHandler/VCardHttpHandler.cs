/*
 * Returns a user's public profile as a vCard 2.1 download, looking the user up by the UserID
 * query-string value and writing the text as ASCII bytes.
 */
using System.Text;
using System.Web;
using System.Web.UI;

namespace CommunityServer.Components.HttpHandler
{
	public class VCardHttpHandler : IHttpHandler
	{
		public void ProcessRequest(HttpContext context)
		{
			CSContext csContext = CSContext.Current;

			// Anonymous visitors are refused only when the site requires authentication for
			// profiles.
			if (csContext.SiteSettings.RequireAuthenticationForProfiles)
			{
				if (csContext.User.IsAnonymous == true)
				{
					throw new CSException(CSExceptionType.AccessDenied);
				}
			}

			// Any exception while building or writing, including a missing or non-numeric UserID,
			// ends with a plain text message instead of the card.
			try
			{
				byte[] vcard = BuildVCard(context);

				context.Response.ContentType = "text/x-vcard";
				context.Response.OutputStream.Write(vcard, 0, vcard.Length);
				context.Response.End();
			}
			catch
			{
				context.Response.Write("Unable to retrieve vcard");
			}
		}

		public byte[] BuildVCard(HttpContext context)
		{
			StringBuilder sb = new StringBuilder();

			User user = Users.GetUser(int.Parse(context.Request.QueryString["UserID"]), false, true);
			
			// Lines are separated by a bare newline, and each field is appended as-is from the
			// profile.
			sb.Append("BEGIN:VCARD\nVERSION:2.1\n");
			sb.Append("NICKNAME:" + user.DisplayName + "\n");
			sb.Append("URL;WORK:" + user.Profile.WebAddress + "\n");
			sb.Append("ROLE:" + user.Profile.Occupation + "\n");
			sb.Append("EMAIL;PREF;INTERNET:" + user.Profile.PublicEmail + "\n");
			sb.Append("\nREV:20030217T210833Z\nEND:VCARD");
				
			ASCIIEncoding encode = new ASCIIEncoding();

			return encode.GetBytes(sb.ToString());
		}

		public bool IsReusable
		{
			get { return false; }
		}
	}
}
