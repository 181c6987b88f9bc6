/*
 * Holds one directory attribute's name, a label to display it under, and whether it is read-only
 * or read-write, each exposed as a plain get/set property over an internal field.
 */
using System.DirectoryServices.Protocols;

namespace CommunityServer.Ldap
{
	public class LdapAttribute {

		internal string name;
		internal string displayAs;
		internal Access accessLevel;
		public string Name { get { return this.name; } set { this.name = value; } }
		public string DisplayAs { get { return this.displayAs; } set { this.displayAs = value; } }
		public Access AccessLevel { get { return this.accessLevel; } set { this.accessLevel = value; } }
		public enum Access { ReadOnly, ReadWrite }
	}
}
