/*
 * Runs a site search against the Lucene index for the current request's site and returns an empty
 * result set instead of throwing when anything fails. Before the search is handed to IndexServer,
 * the query is stamped with the site's settings ID, the current user's role names and the hub
 * scope. An unlicensed install gets an empty result without the index being opened.
 */
using System;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.QueryParsers;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Wikis.Components;


namespace CommunityServer.Enterprise.Search
{
	public class EnterpriseSearchProvider : CommunityServer.EnterpriseSearch.Components.ESearchProvider
	{
		
		public override CommunityServer.Components.SearchResultSet Search(SearchQuery query)
		{
			SearchResultSet results;
			CSContext context = CSContext.Current;

			try
			{
				// When IsLicensed is false, callers receive an empty SearchResultSet rather than
				// an error, and the index is not touched.
				if(IsLicensed)
				{
					IndexServer server = new IndexServer();
					CommunityServer.EnterpriseSearch.Components.ESearch search = new EnterpriseSearch.Components.ESearch();
					
					query.SettingsID = context.SettingsID;
					search.Query = query;
					search.Roles = CommunityServer.Components.Roles.GetUserRoleNames(context.User.Username,true);
					
					// A hub section ID above zero limits the search to that one hub. Otherwise the
					// public hub IDs are added only when ESearch says the query should include
					// public hub content, and in every other case HubIds is left unset.
					if(query.HubSectionID > 0)
						search.HubIds = new int[]{query.HubSectionID};
					else if(CommunityServer.EnterpriseSearch.Components.ESearch.ShouldIncludePublicHubContent(search.Query))
						search.HubIds = this.PublicHubIds();
			 
					results = server.Search(search);
				}
				else
				{
					results = new CommunityServer.Components.SearchResultSet();
				}
			}
			catch ( System.IO.FileNotFoundException e )
			{
				CSException cse=new CSException(CSExceptionType.SearchError,"Enterprise Search Missing File", e);
				cse.Log(context.SettingsID);
				results = new CommunityServer.Components.SearchResultSet();
			}
			catch ( System.IO.IOException e )
			{
				CSException cse=new CSException( CSExceptionType.SearchError, "Enterprise Search Missing File (This will occurr normally until es indexes some content on your site)", e);
				cse.Log(context.SettingsID);
				results = new CommunityServer.Components.SearchResultSet();
			}
			catch(Exception e)
			{
				CSException cse=new CSException( CSExceptionType.SearchError, "Enterprise Search Error", e);
				cse.Log(context.SettingsID);
				results = new CommunityServer.Components.SearchResultSet();
			}
			return results;
			
		}
	}
}
