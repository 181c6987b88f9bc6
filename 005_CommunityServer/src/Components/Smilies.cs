using System.Collections;

namespace CommunityServer.Components
{
	/// <summary>
	/// The site's emoticons, stored by the data provider and cached per site.
	/// </summary>
	public class Smilies
	{
		private Smilies()
		{
		}

		private static string CacheKey
		{
			get { return "Smilies-Site:" + CSContext.Current.SettingsID.ToString(); }
		}

		public static Smiley[] GetSmilies()
		{
			return GetSmilies(false);
		}

		/// <summary>
		/// With flush the list is read again from the data provider.
		/// </summary>
		public static Smiley[] GetSmilies(bool flush)
		{
			string key = CacheKey;
			Smiley[] smilies = flush ? null : CSCache.Get(key) as Smiley[];
			if (smilies == null)
			{
				ArrayList list = CommonDataProvider.Instance().GetSmilies();
				smilies = (Smiley[])list.ToArray(typeof(Smiley));
				CSCache.Insert(key, smilies, CSCache.MinuteFactor * 15);
			}
			return smilies;
		}

		/// <summary>
		/// The emoticon with the id, or null.
		/// </summary>
		public static Smiley GetSmiley(int smileyId)
		{
			foreach (Smiley smiley in GetSmilies())
			{
				if (smiley.SmileyId == smileyId)
					return smiley;
			}
			return null;
		}

		public static int CreateSmiley(Smiley smiley)
		{
			return Save(smiley, DataProviderAction.Create);
		}

		public static int UpdateSmiley(Smiley smiley)
		{
			return Save(smiley, DataProviderAction.Update);
		}

		public static int DeleteSmiley(Smiley smiley)
		{
			return Save(smiley, DataProviderAction.Delete);
		}

		private static int Save(Smiley smiley, DataProviderAction action)
		{
			int id = CommonDataProvider.Instance().CreateUpdateDeleteSmiley(smiley, action);
			CSCache.Remove(CacheKey);
			return id;
		}
	}
}
