using System;

namespace Minonex.WVH
{
	/// <summary>
	/// Identifies a service component plug-in by name and version; front ends return it as PluginID and
	/// the panel keys its tables by it, so equal name and version mean the same plug-in.
	/// </summary>
	[Serializable]
	public class ServiceComponentID
	{
		public string Name;
		public string Version;

		public ServiceComponentID() { }

		public ServiceComponentID(string name, string version)
		{
			Name = name;
			Version = version;
		}

		public override bool Equals(object obj)
		{
			ServiceComponentID other = obj as ServiceComponentID;
			return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(Version, other.Version);
		}

		public override int GetHashCode()
		{
			return (Name == null ? 0 : Name.ToLowerInvariant().GetHashCode()) ^ (Version == null ? 0 : Version.GetHashCode());
		}

		public override string ToString()
		{
			return Name + ":" + Version;
		}
	}
}
