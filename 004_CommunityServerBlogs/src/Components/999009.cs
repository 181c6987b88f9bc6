/*
 * Three independent blog pieces live here: a comparer that orders weblogs by a chosen field and
 * direction, a module that HTML-encodes trackback names when they are created, and a module that
 * creates a companion weblog when a hub is created. The two modules do nothing until Init
 * subscribes their handlers to application events.
 */
namespace CommunityServer.Blogs.Components
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;
	using CommunityServer.Components;
	using CommunityServer.Hubs.Components;
	using Valbeto.Common;
	using Valbeto.Common.Components;

	/// <summary>
	/// Compares weblogs by the chosen sort field and direction.
	/// </summary>
	public class WeblogSorter : Comparer<Weblog>
	{
		/// <summary>
		/// Sort field. Any value not named in a case of Compare falls through to the weblog's
		/// SortOrder value.
		/// </summary>
		private SectionSortBy _sortBy;
		private SortOrder     _sortOrder;

		public WeblogSorter() : this( SectionSortBy.Sort, SortOrder.Ascending )
		{
		}

		public WeblogSorter( SectionSortBy sortBy ) : this( sortBy, SortOrder.Ascending )
		{
		}

		public WeblogSorter( SectionSortBy sortBy, SortOrder sortOrder )
		{
			_sortBy = sortBy;
			_sortOrder = sortOrder;
		}

		public override int Compare(Weblog x, Weblog y)
		{
			// Descending order swaps the operands instead of negating the result. With TotalPosts
			// 3 and 5, ascending compares 3 to 5 and puts x first; descending compares 5 to 3 and
			// puts y first.
			Weblog xx = _sortOrder == SortOrder.Ascending ? x : y;
			Weblog yy = _sortOrder == SortOrder.Ascending ? y : x;

			switch( _sortBy )
			{
			case SectionSortBy.MostRecent:
				return xx.MostRecentPostDate.CompareTo( yy.MostRecentPostDate );
			case SectionSortBy.Name:
				return xx.Name.CompareTo( yy.Name );
			case SectionSortBy.NumberOfPosts:
				return xx.TotalPosts.CompareTo( yy.TotalPosts );
			case SectionSortBy.NumberOfThreads:
				return xx.TotalThreads.CompareTo( yy.TotalThreads );
			case SectionSortBy.DateCreated:
				return xx.DateCreated.CompareTo( yy.DateCreated );
			default:
				// Covers SectionSortBy.Sort and any other unlisted field.
				return xx.SortOrder.CompareTo( yy.SortOrder );
			}
		}
	}

	/// <summary>
	/// HTML-encodes the name of newly created trackbacks.
	/// </summary>
	public class TrackbackFormattingModule : ICSModule
	{
		public void Init( CSApplication csa, XmlNode node )
		{
			// The handler is attached for every application type, so it filters by type and state
			// itself.
			csa.PrePostUpdate += new CSPostEventHandler( csa_PrePostUpdate );
		}

		private void csa_PrePostUpdate( IContent content, CSPostEventArgs e )
		{
			if( e.ApplicationType != ApplicationType.Weblog )
			{
				return;
			}

			// Only creation is handled. Later edits leave TrackBackName as it is.
			if( e.State != ObjectState.Create )
			{
				return;
			}

			WeblogPost wp = content as WeblogPost;
			// The "as" cast yields null for content that is not a WeblogPost, and such content is
			// skipped.
			if( wp != null && wp.BlogPostType == BlogPostType.Trackback )
			{
				wp.TrackBackName = Globals.EnsureHtmlEncoded( wp.TrackBackName );
			}
		}
	}

	public class CreateHubBlogModule : ICSModule
	{
		public void Init( CSApplication csa, XmlNode node )
		{
			csa.PostSectionUpdate += new CSSectionEventHandler( csa_PostSectionUpdate );
		}

		private void csa_PostSectionUpdate( Section section, CSEventArgs e )
		{
			// The event fires for every section save. Only a newly created Hub section gets a
			// weblog.
			if( e.ApplicationType != ApplicationType.Hub
				|| e.State != ObjectState.Create
				|| !(section is Hub) )
			{
				return;
			}

			Hub hub = ( section as Hub );

			Weblog w = new Weblog();
			// A fresh GUID string is the new weblog's application key, so the key does not repeat
			// the hub's.
			w.ApplicationKey = Guid.NewGuid().ToString();
			w.GroupID = hub.GroupID;
			w.Name = hub.Name;
			w.IsActive = true;
			w.SettingsID = hub.SettingsID;
			w.ApplicationType = ApplicationType.Weblog;
			w.IsSearchable = true;
			w.EnableAggBugs = true;
			w.IsCommunityAggregated = false;
			// Ties the new weblog to the hub by storing the hub's SectionID.
			w.HubSectionID = hub.SectionID;
			w.EnableRatingsOverride = true;
			w.EnableCommentsOverride = true;
			w.EnableTrackbacksOverride = true;
			w.EnableCommentsDefault = true;
			w.EnableCommentsOverride = true;

			// Each Create event that passes the checks adds one more weblog.
			Weblogs.Add(w);
		}
	}
}
