using System;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a Query for the <see cref="TemporaryRssFeedList" /> control.
	/// </summary>
	public class TemporaryRssFeedQuery : QueryOverrideBase 
	{
		/// <summary>
		/// Gets or sets the type of query to use.
		/// </summary>
		/// <value>The type of query to use.</value>
		public TemporaryRssFeedQueryType QueryType
		{
			// Falls back to ForCurrentUser when nothing was stored in ViewState.
			get{ return (TemporaryRssFeedQueryType)(ViewState[ "QueryType" ] ?? TemporaryRssFeedQueryType.ForCurrentUser); }
			set{ ViewState[ "QueryType" ] = value; }
		}

		/// <summary>
		/// Gets or sets a list of the RSS feeds to use when <see cref="QueryType">QueryType</see>
		/// is set to <see cref="TemporaryRssFeedQueryType">CustomFeedList</see>
		/// </summary>
		/// <value>The list of feeds, separated by semi-colons</value>
		public string CustomFeedUrlList
		{
			// Never returns null; an unset list reads as an empty string.
			get{ return (string)ViewState[ "CustomFeedUrlList" ] ?? String.Empty; }
			set{ ViewState[ "CustomFeedUrlList" ] = value; }
		}

		/// <summary>
		/// Applies the query overrides to the <see cref="C:CommunityServer.Components.TemporaryRssFeedQuery"/> object.
		/// </summary>
		/// <param name="baseQuery">An object of type <see cref="C:CommunityServer.Components.TemporaryRssFeedQuery"/></param>
		public override void ApplyQueryOverrides( object baseQuery )
		{
            // Anything other than that query type is ignored without error.
            Components.TemporaryRssFeedQuery tempFeedQuery = baseQuery as Components.TemporaryRssFeedQuery;

			if ( tempFeedQuery != null )
			{
				// Only values explicitly set on this control override the query; unset paging
				// keeps the query's own defaults.
				if ( HasPageSize )
					tempFeedQuery.PageSize = this.PageSize;

				if ( HasPageIndex )
					tempFeedQuery.PageIndex = this.PageIndex;
			}
		}
	}
}
