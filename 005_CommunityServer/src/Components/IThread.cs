/*
 * Declares a thread's summary data: identifiers, author, sticky and announcement state, the latest
 * post and its author, and rating totals.
 */
using System;
using System.Collections;

namespace CommunityServer.Components
{
	public interface IThread
	{
		int PostID {get;set;}

        ThreadStatus Status { get; }
        
        int AuthorID {get;set;}

		bool IsPopular {get;}

		bool IsAnnouncement {get;}

		bool IsSticky {get;set;}

		DateTime StickyDate {get;set;}

		string MostRecentPostAuthor {get;set;}

		int MostRecentPostAuthorID {get;set;}

		int MostRecentPostID {get;set;}

		int ThreadID {get;set;}

		int TotalRatings {get;set;}

		int RatingSum {get;set;}

		double RatingAverage {get;}

		/// <summary>
		/// The non-generic IList returns each element as object, so callers must cast.
		/// </summary>
		IList Ratings {get;}

	}
}
