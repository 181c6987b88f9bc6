using System;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Rating of a blog post: shows the post's average rating and vote count (settable, e.g. by
	/// the aggregate list) and lets signed-in users rate when the blog allows ratings;
	/// RatingsChanged is raised after a rating is stored.
	/// </summary>
	public class BlogRatePost : BlogPostRatingBase
	{
		public event EventHandler RatingsChanged;

		public new double CurrentRating
		{
			get { return base.CurrentRating; }
			set { base.CurrentRating = value; }
		}

		public new int CurrentVotes
		{
			get { return base.CurrentVotes; }
			set { base.CurrentVotes = value; }
		}

		public WeblogPost Post
		{
			get { return DataSource as WeblogPost; }
			set { DataSource = value; }
		}

		protected override void Rate(double value)
		{
			base.Rate(value);
			if (RatingsChanged != null)
				RatingsChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The PostRatingBase members for a WeblogPost (BlogRatePost makes the rating values public).
	/// </summary>
	public abstract class BlogPostRatingBase : PostRatingBase
	{
		private WeblogPost _post;
		private double _currentRating = -1;
		private int _currentVotes = -1;

		public override object DataSource
		{
			get
			{
				if (_post == null)
					_post = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
				return _post;
			}
			set
			{
				if (value is WeblogPost)
					_post = (WeblogPost)value;
				else
					throw new InvalidCastException("DataSource must be a valid WeblogPost object");
			}
		}

		protected override double CurrentRating
		{
			get
			{
				WeblogPost post = DataSource as WeblogPost;
				if (_currentRating == -1 && post != null)
					_currentRating = post.RatingAverage;
				return _currentRating;
			}
			set { _currentRating = value; }
		}

		protected override int CurrentVotes
		{
			get
			{
				WeblogPost post = DataSource as WeblogPost;
				if (_currentVotes == -1 && post != null)
					_currentVotes = post.TotalRatings;
				return _currentVotes;
			}
			set { _currentVotes = value; }
		}

		public override string ViewDetailsScript
		{
			get
			{
				string script = ViewState["ViewDetailsScript"] as string;
				WeblogPost post = DataSource as WeblogPost;
				if (script == null && post != null)
					script = "window.open('" + Globals.GetSiteUrls().PostRating(post.PostID) + "','','toolbar=no,scrollbars=yes,resizable=yes,width=400,height=400');";
				return script ?? string.Empty;
			}
			set { ViewState["ViewDetailsScript"] = value; }
		}

		protected override bool UserCanRate
		{
			get
			{
				WeblogPost post = DataSource as WeblogPost;
				if (post == null || IsReadOnly)
					return false;
				Weblog weblog = post.Weblog ?? Weblogs.GetWeblog(post.SectionID);
				return weblog != null && weblog.ValidateRatings(post)
					&& !WeblogControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous;
			}
		}

		/// <summary>
		/// Stores the user's rating (replacing an earlier one of the same user) and shows the
		/// post's new average and vote count.
		/// </summary>
		protected override void Rate(double value)
		{
			WeblogPost post = DataSource as WeblogPost;
			if (post == null)
				return;
			CSContext context = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
			int ratingCount, ratingSum;
			Ratings.Rate(new Rating(RatingType.Post, post.ThreadID, context.User, (int)value), out ratingCount, out ratingSum);
			_currentVotes = ratingCount;
			_currentRating = ratingCount > 0 ? (double)ratingSum / ratingCount : 0;
		}
	}
}
