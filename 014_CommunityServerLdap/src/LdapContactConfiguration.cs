/*
 * Groups the settings for syncing directory contacts: an LdapConnection, an on/off sync flag that
 * defaults to true, a map from attribute names to values, and the base DN, object class and common
 * name strings.
 */
using System.DirectoryServices.Protocols;
using System.Collections.Generic;

namespace CommunityServer.Ldap
{
	public class LdapContactConfiguration {

		internal LdapConnection connection;
		internal bool enableSyncContacts = true;
		/// <summary>
		/// Starts as an empty dictionary, so Attributes is never null unless a caller assigns null
		/// through the setter.
		/// </summary>
		internal Dictionary<string, object> attributes = new Dictionary<string, object>();
		internal string commonName;
		internal string baseDn;
		internal string objectClass;

		public LdapConnection Connection { get { return this.connection; } set { this.connection = value;} }
		public bool EnableSyncContacts { get { return this.enableSyncContacts; } set { this.enableSyncContacts = value;} }
		public Dictionary<string, object> Attributes { get { return this.attributes; } set { this.attributes = value;} }
		public string ObjectClass { get { return this.objectClass;} set { this.objectClass = value;} }
		public string BaseDN { get { return this.baseDn;} set { this.baseDn = value;} }
		public string CommonName { get { return this.commonName;} set { this.commonName = value;} }
	}
}
