/*
 * Manages the per-site list of user ranks and each rank's icon image. The rank list is cached per
 * settings ID and reloaded from the data provider on a miss, and every create, update or delete
 * drops that cache entry first. Icons live in centralized file storage under a folder path derived
 * from the rank ID. Their download URL is stored back on the rank.
 */
using System;

using System.Collections;
using System.IO;
using Valbeto.Common.Caching;
using Valbeto.Common.Components;

namespace CommunityServer.Components
{
	public class Ranks
	{
		public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.Ranks";

		static string CacheKey(int settingsID) { return "RanksKey:SID:" + settingsID.ToString(); }

		public static ArrayList GetRanks()
		{
			return GetRanks(true);
		}

		public static ArrayList GetRanks(bool cacheable)
		{
			int settingsID = CSContext.Current.SettingsID;
			string cacheKey = CacheKey(settingsID);

			// A non-cacheable read marks the entry for refresh before fetching.
			if (!cacheable)
				CSCache.Update(cacheKey);

			return CSCache<ArrayList>.Get(cacheKey, CSCache.MinuteFactor * 60, CSCache.MinuteFactor * 60, delegate
				{
					return CommonDataProvider.Instance().GetRanks(settingsID);
				});
		}

		/// <summary>
		/// Reads through GetRanks(false), then scans the list in order and returns null when no
		/// rank has the ID.
		/// </summary>
		public static Rank GetRank(int rankID)
		{
			ArrayList ranks = GetRanks(false);
			foreach (Rank rank in ranks)
			{
				if (rank.RankId == rankID)
				{
					return rank;
				}
			}

			return null;
		}

		public static int CreateRank(Rank rank)
		{
			rank.RankId = CreateUpdateDeleteRank(rank, DataProviderAction.Create);
			return rank.RankId;
		}

		public static int DeleteRank(Rank rank)
		{
			// The stored icon is removed before the data row.
			CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakeCfsPath(rank));
			return CreateUpdateDeleteRank(rank, DataProviderAction.Delete);
		}

		public static int UpdateRank(Rank rank)
		{
			return CreateUpdateDeleteRank(rank, DataProviderAction.Update);
		}


		static int CreateUpdateDeleteRank(Rank rank, DataProviderAction action)
		{
			// Removing the cache key first means the next GetRanks call reloads from the provider.
			CSCache.Remove(CacheKey(CSContext.Current.SettingsID));

			return CommonDataProvider.Instance().CreateUpdateDeleteRank(rank, action);
		}

		public static void SaveRankImage(Rank rank, string fileName, Stream contentStream)
		{
			if(rank.RankId > 0)
			{
				// Any existing icon is deleted before the new file is added at the same path.
				CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakeCfsPath(rank));
				ICentralizedFile cfsFile = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(MakeCfsPath(rank), fileName, contentStream);
				string path = CentralizedFileStorageProvider.GetGenericDownloadUrl(cfsFile);

				// Rewrites the download URL as application-relative: with an application path, its
				// full form is stripped from the URL's full form and replaced by "~"; otherwise a
				// leading "/" just gains "~", so "/x/icon.png" becomes "~/x/icon.png".
				if (!string.IsNullOrEmpty(Globals.ApplicationPath))
				{
					string fullpath = Globals.FullPath(path);
					string appPath = Globals.FullPath(Globals.ApplicationPath);

					if (fullpath.StartsWith(appPath))
						path = "~" + fullpath.Substring(appPath.Length);
				}
				else if (path.StartsWith("/"))
					path = "~" + path;

				rank.RankIconUrl = path;
				UpdateRank(rank);
			}
		}

		public static void DeleteRankImage(Rank rank)
		{
			if(rank.RankId > 0)
			{
				CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakeCfsPath(rank));
				rank.RankIconUrl = string.Empty;
				UpdateRank(rank);
			}
		}

		private static string MakeCfsPath(Rank rank)
		{
			string rawId = rank.RankId.ToString();
			// Left-pads the ID to ten digits and splits it into five two-character folders, so ID
			// 42 gives "0000000042" and the parts "00", "00", "00", "00", "42".
			rawId = new string('0', 10 - rawId.Length) + rawId;
			return CentralizedFileStorageProvider.MakePath(new string[] { rawId.Substring(0,2), rawId.Substring(2, 2), rawId.Substring(4, 2), rawId.Substring(6, 2), rawId.Substring(8)});
		}
	}
}
