/*
 * Declares the storage contract for users, feedback items, posts and categories as abstract
 * members only. It holds no state and implements nothing, so a concrete provider must supply every
 * operation. Load, list, save and delete calls are grouped by entity, and several Load methods
 * come in pairs with an extra forceRefresh flag.
 */
using System;
using System.Collections;

namespace TelleMex.SingleUserBlog.Services
{
	/// <summary>
	/// Base class for blog data providers
	/// </summary>
	public abstract class BlogDataProvider
	{
		#region Users

		public abstract bool Authenticate(string username, string password);

		#endregion		

		#region Feedback

		public abstract void DeleteFeedback(string feedbackId);

		public abstract FeedbackItem LoadFeedback(string feedbackItemId);
        /// <summary>
        /// The forceRefresh overload sits beside the plain Load method, and the same pairing
        /// appears for posts and categories; how the flag is honoured is left to the implementing
        /// provider.
        /// </summary>
        public abstract FeedbackItem LoadFeedback(string feedbackItemId,bool forceRefresh);

		public abstract FeedbackItemCollection ListFeedbackByPost(string postId);

		public abstract void SaveFeedback(FeedbackItem item);

		#endregion

		#region Blogs
		#region Blog Posts

		public abstract void DeletePost(string postId);

		public abstract Post LoadPost(string postId);
        public abstract Post LoadPost(string postId, bool forceRefresh);

		public abstract PostCollection ListPostsByAll();

		public abstract PostCollection ListPostsByLatest(int countOfPosts);

		public abstract PostCollection ListPostsByMonth(int year, int month);
        public abstract int GetCountOfPostsByMonth(int year, int month);

		public abstract DateTime GetEarliestPostDate();

		public abstract PostCollection ListPostsByCategory(string categoryId);
		public abstract PostCollection ListPostsByCategory(string categoryId, int countOfPosts);

		/// <summary>
		/// Unlike the other list methods, this one returns an untyped IList rather than a typed
		/// collection.
		/// </summary>
		public abstract IList ListPostByRssFeed(int countOfPosts);

		/// <summary>
		/// Returns the saved Post instead of void: the BlogML reader keeps the returned object and
		/// passes its Id to SavePostCategories, so an implementation must return the stored post.
		/// </summary>
		public abstract Post SavePost(Post item);
        /// <summary>
        /// Takes the whole set of category ids for one post in a single call.
        /// </summary>
        public abstract void SavePostCategories(string postId, string[] categoryIds);
		#endregion

		#region Categories

		public abstract void DeleteCategory(string categoryId);

		public abstract CategoryCollection ListCategories();

		public abstract CategoryCollection ListCategoriesByPost(string postId);

		public abstract Category LoadCategory(string categoryId);
        public abstract Category LoadCategory(string categoryId, bool forceRefresh);

		/// <summary>
		/// The BlogML reader maps each imported category ID to the Id of the Category returned
		/// here, so the returned object must carry the stored Id.
		/// </summary>
		public abstract Category SaveCategory(Category item);
		#endregion
		#endregion
	}
}
