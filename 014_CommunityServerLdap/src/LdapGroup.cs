/*
 * Holds a single group name, which is null until set.
 */
namespace CommunityServer.Ldap
{
	public class LdapGroup {
		internal string name = null;
		public string Name { get { return this.name; } set { this.name = value; } }
	}
}
