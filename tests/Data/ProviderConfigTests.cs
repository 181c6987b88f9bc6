/*
 * Checks that the site's real communityserver.config, written into a CoreSite root, makes
 * DataProviders create the SQL provider class for each application. SiteConfig finds that file by
 * walking up from the test's base directory and swaps the connection string name. Create looks up
 * a provider entry by name in the loaded CSConfiguration and instantiates it. The file is written
 * into the site root before the first provider is created.
 */
using System;
using System.IO;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Hubs.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Messages;
using Tests.Core;
using Xunit;

namespace Tests.Data
{
    [Collection("CoreInfrastructure")]
    public class ProviderConfigTests
    {
        /// <summary>
        /// The community site's own communityserver.config, its connection string name pointed at
        /// one that every configuration has (machine.config's LocalSqlServer).
        /// </summary>
        private static string SiteConfig()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Moves up one parent folder per step until one holds
            // web/CommunityServer/communityserver.config. The search relies on that file existing
            // somewhere above the base directory, since Parent is null past the root.
            while (!File.Exists(Path.Combine(dir.FullName, "web", "CommunityServer", "communityserver.config")))
                dir = dir.Parent;
            return File.ReadAllText(Path.Combine(dir.FullName, "web", "CommunityServer", "communityserver.config"))
                .Replace("connectionStringName=\"SiteSqlServer\"", "connectionStringName=\"LocalSqlServer\"");
        }

        private static object Create(string name)
        {
            // Looks up the provider by its configured name and lets DataProviders build the type
            // that the entry names.
            return DataProviders.CreateInstance((CommunityServer.Provider)CSConfiguration.GetConfig().Providers[name]);
        }

        [Fact]
        public void SiteConfigLoadsTheSqlProvidersOfCommunityServerData()
        {
            using (CoreSite site = new CoreSite())
            {
                File.WriteAllText(Path.Combine(site.Root, "communityserver.config"), SiteConfig());

                Assert.IsType<CommunityServer.Data.SqlCommonDataProvider>(Create(CommonDataProvider.CommonDataProviderName));
                Assert.IsType<CommunityServer.Data.HubSqlDataProvider>(Create(HubDataProvider.HubDataProviderName));
                Assert.IsType<CommunityServer.Data.WeblogSqlDataProvider>(Create(WeblogDataProvider.WeblogDataProviderName));
                Assert.IsType<CommunityServer.Data.WikiSqlDataProvider>(Create(CommunityServer.Wikis.Components.Wikis.WikiDataProviderName));
                Assert.IsType<CommunityServer.Data.MediaGallerySqlDataProvider>(Create(MediaGalleryDataProvider.MediaGalleryDataProviderName));
                // The gallery and file gallery providers come from their own Instance methods, not
                // from a lookup by name.
                Assert.IsType<CommunityServer.Data.GallerySqlDataProvider>(CommunityServer.Galleries.Components.GalleryDataProvider.Instance());
                Assert.IsType<CommunityServer.Data.FileGallerySqlDataProvider>(CommunityServer.Files.Components.FileGalleryDataProvider.Instance());
                MessagesDataProvider messages = (MessagesDataProvider)Create("MessagesDataProvider");
                // The messages provider also reads its database owner and connection string from
                // the config. After the swap, the connection string is machine.config's
                // LocalSqlServer, which is why SQLEXPRESS is expected.
                Assert.Equal("dbo", messages.DatabaseOwner);
                Assert.Contains("SQLEXPRESS", messages.ConnectionString);
            }
        }
    }
}
