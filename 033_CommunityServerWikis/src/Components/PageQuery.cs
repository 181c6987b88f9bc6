using System;
using Valbeto.Components;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Wiki page query model
	/// </summary>
	public class PageQuery 
	{
		/// <summary>
		/// The identifier of the <see cref="Wiki"/> to query.
		/// A value of -1 denotes wikis of any application id.
		/// </summary>
		public int WikiID = -1;

		/// <summary>
		/// An array of tag names to filter by. 
		/// May be null to avoid filtering by tags.
		/// </summary>
		public String[] Tags;

		/// <summary>
		/// A flag indicating if the tag filter is combined
		/// logically using OR or AND.
		/// </summary>
		public bool LogicallyOrTags;

		/// <summary>
		/// The index of the first <see cref="Page"/> to retrieve.
		/// </summary>
		public int PageIndex;

		/// <summary>
		/// Specifies the total number of <see cref="Page"/>s to return.
		/// </summary>
		public int PageSize = 10;

		/// <summary>
		/// Specifies whether to retrieve only the published pages.
		/// </summary>
		public bool PublishedOnly = true;

		/// <summary>
		/// Specifies the type of <see cref="Page"/>s to query for.
		/// </summary>
		public PageQueryType QueryType;

		/// <summary>
		/// Specifies the ID of the <see cref="WikiUser"/> that created
		/// these pages to get.
		/// </summary>
		public int AuthorUserID = -1;
	}
}
