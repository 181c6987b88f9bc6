/*
 * Holds the names of the ten built-in roles, each read from an attribute of the roleConfiguration
 * node or kept at its default. RoleList builds from them one anchored regular expression that
 * matches any of them. The properties return the names as read, and RoleList builds the pattern
 * anew on each call.
 */
using System.Text.RegularExpressions;
using System.Xml;

namespace CommunityServer.Configuration
{
	/// <summary>
	/// Names of the built-in roles, from the roleConfiguration node of the Core section; each
	/// attribute left out keeps its default name.
	/// </summary>
	public class RolesConfiguration
	{
		private string everyone = "Everyone";
		private string registeredUsers = "Registered Users";
		private string systemAdministrator = "SystemAdministrator";
		private string moderator = "Moderator";
		private string editor = "Editor";
		private string forumsAdministrator = "ForumsAdministrator";
		private string blogAdministrator = "BlogAdministrator";
		private string groupAdministrator = "GroupAdministrator";
		private string wikiAdministrator = "WikiAdministrator";
		private string owners = "Owners";

		public RolesConfiguration(XmlNode node)
		{
			// A null node, as when the Core section has no roleConfiguration, keeps every default.
			if (node == null)
				return;

			everyone = Read(node, "everyone", everyone);
			registeredUsers = Read(node, "registeredUsers", registeredUsers);
			systemAdministrator = Read(node, "systemAdministrator", systemAdministrator);
			moderator = Read(node, "moderator", moderator);
			editor = Read(node, "editor", editor);
			forumsAdministrator = Read(node, "forumsAdministrator", forumsAdministrator);
			blogAdministrator = Read(node, "blogAdministrator", blogAdministrator);
			groupAdministrator = Read(node, "groupAdministrator", groupAdministrator);
			wikiAdministrator = Read(node, "wikiAdministrator", wikiAdministrator);
			owners = Read(node, "owners", owners);
		}

		private static string Read(XmlNode node, string name, string defaultValue)
		{
			XmlAttribute att = node.Attributes[name];
			// An attribute that is present but empty yields an empty role name rather than the
			// default.
			return att == null ? defaultValue : att.Value;
		}

		public string Everyone { get { return everyone; } }
		public string RegisteredUsers { get { return registeredUsers; } }
		public string SystemAdministrator { get { return systemAdministrator; } }
		public string Moderator { get { return moderator; } }
		public string Editor { get { return editor; } }
		public string ForumsAdministrator { get { return forumsAdministrator; } }
		public string BlogAdministrator { get { return blogAdministrator; } }
		public string GroupAdministrator { get { return groupAdministrator; } }
		public string WikiAdministrator { get { return wikiAdministrator; } }
		public string Owners { get { return owners; } }

		/// <summary>
		/// A regular expression that matches exactly one of the built-in role names.
		/// </summary>
		public string RoleList()
		{
			string[] names = new string[] { everyone, registeredUsers, systemAdministrator, moderator, editor, forumsAdministrator, blogAdministrator, groupAdministrator, wikiAdministrator, owners };
			// Escaping keeps characters such as a space or a dot in a name literal: "Registered
			// Users" becomes "Registered\ Users".
			for (int i = 0; i < names.Length; i++)
				names[i] = Regex.Escape(names[i]);
			// The anchors and the group make the whole input match a single name, so with the
			// defaults "Moderator" matches but "Moderators" does not; matching is case-sensitive
			// unless the caller sets options.
			return "^(" + string.Join("|", names) + ")$";
		}
	}
}
