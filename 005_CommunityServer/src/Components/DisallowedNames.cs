using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace CommunityServer.Components
{
	/// <summary>
	/// The names users may not register. An entry may hold '*' for any run of characters
	/// (e.g. "admin*"); names are compared without case.
	/// </summary>
	public static class DisallowedNames
	{
		private static string CacheKey
		{
			get { return "DisallowedNames-" + CSContext.Current.SettingsID; }
		}

		/// <summary>
		/// The site's disallowed names (cached).
		/// </summary>
		public static ArrayList GetNames()
		{
			ArrayList names = CSCache.Get(CacheKey) as ArrayList;
			if (names == null)
			{
				names = CommonDataProvider.Instance().GetDisallowedNames();
				CSCache.Insert(CacheKey, names, CSCache.MinuteFactor * 5);
			}
			return names;
		}

		public static bool NameIsDisallowed(string username)
		{
			if (string.IsNullOrEmpty(username))
				return false;

			foreach (string name in GetNames())
			{
				if (string.IsNullOrEmpty(name))
					continue;

				string pattern = "^" + Regex.Escape(name.Trim()).Replace("\\*", ".*") + "$";
				if (Regex.IsMatch(username.Trim(), pattern, RegexOptions.IgnoreCase))
					return true;
			}
			return false;
		}

		public static int CreateName(string name)
		{
			return Change(name, null, DataProviderAction.Create);
		}

		/// <summary>
		/// Replaces the entry oldName with newName.
		/// </summary>
		public static int UpdateName(string newName, string oldName)
		{
			return Change(oldName, newName, DataProviderAction.Update);
		}

		public static int DeleteName(string name)
		{
			return Change(name, null, DataProviderAction.Delete);
		}

		private static int Change(string name, string replacement, DataProviderAction action)
		{
			int result = CommonDataProvider.Instance().CreateUpdateDeleteDisallowedName(name, replacement, action);
			CSCache.Remove(CacheKey);
			return result;
		}
	}
}
