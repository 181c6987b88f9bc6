using System;
using System.Collections.Generic;
using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	public abstract class BlogRelevantPostScoringProvider
	{
	  #region "Singleton Things"

		/// <summary>
		/// Lazily created and not locked, so concurrent first calls may each load an instance.
		/// Either instance serves later calls.
		/// </summary>
		private static BlogRelevantPostScoringProvider _instance = null;

		public static BlogRelevantPostScoringProvider Instance()
		{
			if (_instance == null)
				_instance = SingletonProviderHelper.LoadInstance("BlogRelevantPostScoringProvider", typeof(CSBlogPostScorer)) as BlogRelevantPostScoringProvider;

			return _instance;
		}

		#endregion

		/// <summary>
		/// Implementations rank the given posts and return the requested page. pageIndex and
		/// pageSize are passed through as received.
		/// </summary>
		public abstract IList Score(IList weblogposts, int  pageIndex, int pageSize);		
	}

	public class CSBlogPostScorer : BlogRelevantPostScoringProvider {
		public override IList Score(IList weblogposts, int pageIndex, int pageSize)
		{
			return new BlogPostScorer(weblogposts,pageIndex, pageSize).Posts();
		} 
	}

	/// <summary>
	/// Immutable holder for one page of scored posts and the total count across all pages.
	/// </summary>
	public class ScoredPostList
	{
		private int _PageIndex;
		private int _PageSize;
		private IList _posts;
		private int _TotalRecords;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScoredPostList"/> class.
		/// </summary>
		/// <param name="posts">The posts.</param>
		/// <param name="pageIndex">Index of the page.</param>
		/// <param name="pageSize">Size of the page.</param>
		/// <param name="totalRecords">The total records.</param>
		public ScoredPostList(IList posts, int pageIndex, int pageSize, int totalRecords)
		{
			_posts= posts;
			_PageIndex = pageIndex;
			_PageSize = pageSize;
			_TotalRecords = totalRecords;
		}

		/// <summary>
		/// Gets the index of the page.
		/// </summary>
		/// <value>The index of the page.</value>
		public int PageIndex
		{
			get {
				return _PageIndex;
			}
		}
		/// <summary>
		/// Gets the size of the page.
		/// </summary>
		/// <value>The size of the page.</value>
		public int PageSize
		{
			get {
				return _PageSize;
			}
		}
		/// <summary>
		/// Gets the posts.
		/// </summary>
		/// <value>The posts.</value>
		public IList Posts
		{
			get {
				return _posts;
			} 
		}
		/// <summary>
		/// Gets the total records.
		/// </summary>
		/// <value>The total records.</value>
		public int TotalRecords
		{
			get {
				return  _TotalRecords;
			}
		}
	}
}
