/*
 * Builds an LDAP connection configuration from a named section of the application configuration.
 * Get reads that section as a name/value collection and fills Server, UserDN, Password,
 * Authentication and Domain from it. Server is built in steps: a required base value, then up to
 * two optional values appended with separators. UserDN and Password are required, and Get throws
 * InvalidOperationException if either is missing. A missing Authentication gets a default, and a
 * missing Domain stays null.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;

namespace CommunityServer.Ldap
{
	public class LdapConnectionConfig
	{

		internal string server = null;
		internal string userDn = null;
		internal string authentication = null;
		internal string password = null;
		internal string domain = null;

		public string Server { get { return this.server; } set { this.server = value; } }
		public string UserDN { get { return this.userDn; } set { this.userDn = value; } }
		public string Password { get { return this.password; } set { this.password = value; } }
		public string Domain { get { return this.domain; } set { this.domain = value; } }
		public string Authentication { get { return this.authentication; } set { this.authentication = value; } }	

	
		/// <summary>
		/// Builds a new instance on every call, so later changes to the returned object do not
		/// affect other callers.
		/// </summary>
		public static LdapConnectionConfig Get()
		{
			LdapConnectionConfig lcc = new LdapConnectionConfig();
			// If the section is absent, GetSection returns null and the cast keeps it null, so the
			// first lookup below throws NullReferenceException instead of the
			// InvalidOperationException.
			NameValueCollection settings = (NameValueCollection)ConfigurationManager.GetSection(StringDecoder.Decode("ᒵᓍᓊᓙᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗ"));			

			// IsNullOrEmpty treats a key that is present but empty the same as a missing key, so
			// an empty value also reaches the throw.
			if (!string.IsNullOrEmpty(settings[StringDecoder.Decode("ᒼᓎᓛᓟᓎᓛ")]))
			{
				lcc.Server = settings[StringDecoder.Decode("ᒼᓎᓛᓟᓎᓛ")];
			}
			else
			{
				throw new InvalidOperationException(StringDecoder.Decode("ᒽᓑᓎᒉᒼᓎᓛᓟᓎᓛᒉᓠᓊᓜᒉᓗᓘᓝᒉᓏᓘᓞᓗᓍᒉᓒᓗᒉᓠᓎᓋᒗᓌᓘᓗᓏᓒᓐᒉᓒᓗᒉᓝᓑᓎᒉᒵᓍᓊᓙᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒉᓜᓎᓌᓝᓒᓘᓗᒗ"));
			}

			// These appends rely on Server having been set above. The order of this block and the
			// next fixes the order of the parts in the final Server string.
			if (!string.IsNullOrEmpty(settings[StringDecoder.Decode("ᒹᓘᓛᓝ")]))
			{
				lcc.Server = lcc.Server + StringDecoder.Decode("ᒣ") + settings[StringDecoder.Decode("ᒹᓘᓛᓝ")];
			}

			if (!string.IsNullOrEmpty(settings[StringDecoder.Decode("ᒫᓊᓜᓎᒭᒷ")]))
			{
				lcc.Server = lcc.Server + StringDecoder.Decode("ᒘ") + settings[StringDecoder.Decode("ᒫᓊᓜᓎᒭᒷ")];
			}
			if (!string.IsNullOrEmpty(settings[StringDecoder.Decode("ᒾᓜᓎᓛᒭᒷ")]))
			{
				lcc.UserDN = settings[StringDecoder.Decode("ᒾᓜᓎᓛᒭᒷ")];
			}
			else
			{
				throw new InvalidOperationException(StringDecoder.Decode("ᒽᓑᓎᒉᒾᓜᓎᓛᒭᒷᒉᓠᓊᓜᒉᓗᓘᓝᒉᓏᓘᓞᓗᓍᒉᓒᓗᒉᓠᓎᓋᒗᓌᓘᓗᓏᓒᓐᒉᓒᓗᒉᓝᓑᓎᒉᒵᓍᓊᓙᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒉᓜᓎᓌᓝᓒᓘᓗᒗ"));
			}

			if (!string.IsNullOrEmpty(settings[StringDecoder.Decode("ᒹᓊᓜᓜᓠᓘᓛᓍ")]))
			{
				lcc.Password = settings[StringDecoder.Decode("ᒹᓊᓜᓜᓠᓘᓛᓍ")];
			}
			else
			{
				throw new InvalidOperationException(StringDecoder.Decode("ᒽᓑᓎᒉᒹᓊᓜᓜᓠᓘᓛᓍᒉᓠᓊᓜᒉᓗᓘᓝᒉᓏᓘᓞᓗᓍᒉᓒᓗᒉᓠᓎᓋᒗᓌᓘᓗᓏᓒᓐᒉᓒᓗᒉᓝᓑᓎᒉᒵᓍᓊᓙᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒉᓜᓎᓌᓝᓒᓘᓗᒗ"));
			}

			// Unlike the required settings, a missing or empty authentication value falls back to
			// a fixed default string instead of throwing.
			if (!string.IsNullOrEmpty(settings[StringDecoder.Decode("ᒪᓞᓝᓑᓎᓗᓝᓒᓌᓊᓝᓒᓘᓗ")]))
			{
				lcc.Authentication = settings[StringDecoder.Decode("ᒪᓞᓝᓑᓎᓗᓝᓒᓌᓊᓝᓒᓘᓗ")];
			}
			else
			{
				lcc.Authentication = StringDecoder.Decode("ᒷᓘᓗᓎ");
			}
			// Domain is the only optional value with no default, so it keeps its initial null when
			// absent.
			if (!string.IsNullOrEmpty(settings[StringDecoder.Decode("ᒭᓘᓖᓊᓒᓗ")]))
			{
				lcc.Domain = settings[StringDecoder.Decode("ᒭᓘᓖᓊᓒᓗ")];
			}

		
			return lcc;

		}
	
	}
}
