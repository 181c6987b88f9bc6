using System;
using System.Collections;
using System.Configuration;
using System.Globalization;
using System.IO;

namespace Minonex.Lib.UI.I18N
{
	/// <summary>
	/// The languages of the panel: the cultures whose string resources (unify.CULTURE.resources, built by
	/// reglangpack) are in the application's resources folder, besides the default language (appSettings
	/// DefaultLanguage, else "en") whose strings are the neutral ones.
	/// </summary>
	public class Language
	{
		public static readonly Language INSTANCE = new Language();

		public string GetDefaultLanguage()
		{
			return ConfigurationManager.AppSettings["DefaultLanguage"] ?? "en";
		}

		public ArrayList LanguageList
		{
			get
			{
				ArrayList list = new ArrayList();
				list.Add(GetDefaultLanguage());
				string folder = Path.Combine(Minonex.CP.Lib.Globals.ExactApplicationPath, "resources");
				if (Directory.Exists(folder))
				{
					foreach (string file in Directory.GetFiles(folder, "unify.*.resources"))
					{
						string name = Path.GetFileName(file);
						string culture = name.Substring("unify.".Length, name.Length - "unify.".Length - ".resources".Length);
						if (!list.Contains(culture))
							list.Add(culture);
					}
				}
				return list;
			}
		}

		/// <summary>The language of a browser's locale: the same culture, else one of its language, else the default.</summary>
		public string GetLanguageByLocale(string locale)
		{
			ArrayList languages = LanguageList;
			foreach (string language in languages)
				if (string.Compare(language, locale, true) == 0)
					return language;
			string neutral = locale.Split('-', ';')[0];
			foreach (string language in languages)
				if (string.Compare(language.Split('-')[0], neutral, true) == 0)
					return language;
			return GetDefaultLanguage();
		}
	}
}
