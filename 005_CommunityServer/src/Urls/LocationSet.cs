using System.Collections.Generic;

namespace CommunityServer.Urls
{
	/// <summary>
	/// The named locations (site areas by virtual path) of the site's URL configuration.
	/// </summary>
	public class LocationSet
	{
		private Dictionary<string, Location> locations = new Dictionary<string, Location>(System.StringComparer.OrdinalIgnoreCase);
		private List<Location> ordered = new List<Location>();

		public void Add(string name, Location location)
		{
			Location existing;
			if (locations.TryGetValue(name, out existing))
				ordered.Remove(existing);
			locations[name] = location;
			ordered.Add(location);
		}

		public Location this[string name]
		{
			get
			{
				Location location;
				return locations.TryGetValue(name, out location) ? location : null;
			}
		}

		public int Count
		{
			get { return ordered.Count; }
		}

		/// <summary>
		/// The locations whose path the given path starts with, the most specific (longest) first.
		/// </summary>
		public IList<Location> FindLocationsByPath(string path)
		{
			List<Location> found = new List<Location>();
			foreach (Location location in ordered)
			{
				if (!location.Exclude && location.IsMatch(path))
					found.Add(location);
			}
			found.Sort(delegate(Location x, Location y) { return (y.Path ?? string.Empty).Length.CompareTo((x.Path ?? string.Empty).Length); });
			return found;
		}

		/// <summary>
		/// A regular expression matching the paths never to rewrite: those of the excluded locations
		/// (it matches nothing when no location is excluded).
		/// </summary>
		public string Filter
		{
			get
			{
				List<string> excluded = new List<string>();
				foreach (Location location in ordered)
				{
					if (location.Exclude && !string.IsNullOrEmpty(location.Path))
						excluded.Add(location.Path);
				}
				return excluded.Count == 0 ? "(?!)" : "^(" + string.Join("|", excluded.ToArray()) + ")";
			}
		}
	}
}
