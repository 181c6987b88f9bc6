using System;
using System.Collections;
using System.Globalization;

namespace Minonex.Lib.I18N
{
	/// <summary>
	/// The countries a user's address may name: two-letter codes in lower case (as a user record keeps
	/// them) with their English names, sorted by name, from the regions the framework knows; the last
	/// is "ot" (Other), the code of an address without a country.
	/// </summary>
	public class Countries
	{
		public static readonly Countries Instance = new Countries();

		public readonly string[] CountryCodes;
		public readonly string[] CountryNames;

		private Countries()
		{
			SortedList byName = new SortedList();
			Hashtable seen = new Hashtable();
			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
			{
				RegionInfo region;
				try { region = new RegionInfo(culture.Name); }
				catch (ArgumentException) { continue; }
				string code = region.TwoLetterISORegionName.ToLower();
				if (code.Length != 2 || !Char.IsLetter(code[0]) || seen.Contains(code) || byName.Contains(region.EnglishName))
					continue;
				seen[code] = region.EnglishName;
				byName[region.EnglishName] = code;
			}
			CountryCodes = new string[byName.Count + 1];
			CountryNames = new string[byName.Count + 1];
			for (int i = 0; i < byName.Count; i++)
			{
				CountryNames[i] = (string)byName.GetKey(i);
				CountryCodes[i] = (string)byName.GetByIndex(i);
			}
			CountryCodes[byName.Count] = "ot";
			CountryNames[byName.Count] = "Other";
		}

		/// <summary>The code is one of CountryCodes as it is (the value a country list can select).</summary>
		public bool ExistsCode(string code)
		{
			return Array.IndexOf(CountryCodes, code) >= 0;
		}

		/// <summary>The name of the country of the code; "Other" for an unknown code.</summary>
		public string GetName(string code)
		{
			int i = code == null ? -1 : Array.IndexOf(CountryCodes, code.ToLower());
			return i < 0 ? "Other" : CountryNames[i];
		}
	}
}
