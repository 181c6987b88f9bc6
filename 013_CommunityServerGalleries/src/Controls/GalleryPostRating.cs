/*
 * Connects the base rating control to a gallery image post: DataSource finds or accepts the post,
 * CurrentRating and CurrentVotes read its rating totals lazily, UserCanRate decides whether voting
 * is allowed, and Rate stores a vote and updates the shown average without reloading the post.
 * Rate writes into the same fields the getters read, so the control shows the new numbers for the
 * rest of this instance's life.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
	/// <summary>
	/// PostRating Class  
	/// </summary>
	public class GalleryPostRating : PostRatingBase
	{
        #region Private Members

        private CommunityServer.Galleries.Components.GalleryPost _galleryPost;

		#endregion	
		#region Public Properties

	    /// <summary>
	    /// -1 marks the value as not yet loaded; the getter fills it from the post's RatingAverage
	    /// and leaves it at -1 when there is no post.
	    /// </summary>
	    private double _currentRating = -1;
        protected override double CurrentRating
        {
            set { _currentRating = value; }
            get
            {
                if (_currentRating == -1)
                {
                    if (DataSource != null)
                    {
                        GalleryPost post = DataSource as GalleryPost;
                        _currentRating = post.RatingAverage;
                    }

                }
                return _currentRating;
            }
        }

        /// <summary>
        /// Same -1 sentinel as the rating, filled from TotalRatings.
        /// </summary>
        private int _currentVotes = -1;
        protected override int CurrentVotes
        {
            set { _currentVotes = value; }
            get
            {
                if (_currentVotes == -1)
                {
                    if (DataSource != null)
                    {
                        GalleryPost post = DataSource as GalleryPost;
                        _currentVotes = post.TotalRatings;
                    }

                }
                return _currentVotes;
            }
        }



		public override object DataSource
		{	
			get
			{
                // Unfound posts are not cached, so the lookup repeats on each read until one is
                // found.
                if (_galleryPost == null)
                {
                    _galleryPost = GalleryControlUtility.Instance().GetCurrentGalleryPost(this);
                }
                return _galleryPost;
               
			}
			set 
			{
                // Only image GalleryPost values are accepted; other values, including null, throw
                // InvalidCastException.
                if (value is GalleryPost)
                {
                    GalleryPost galleryPost = value as GalleryPost;

                    if (galleryPost.GalleryPostType != GalleryPostType.Image)
                    {
                        throw new System.InvalidCastException("DataSource must be a valid GalleryPost of type Image");
                    }

                    _galleryPost = galleryPost;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid GalleryPost object");
                }
			}
		}

        public override string ViewDetailsScript
        {
            get { 
                String ret = (String)ViewState["ViewDetailsScript"];
                // A value saved in ViewState wins; otherwise a popup script for the post's rating
                // page is built on each read, and an empty string is returned when there is no
                // post.
                if ( ret == null )
                {
                    if (DataSource != null)
                    {
                        ret = "window.open('" + Globals.GetSiteUrls().PostRating(((GalleryPost)DataSource).PostID) + "','','toolbar=no,scrollbars=yes,resizable=yes,width=400,height=400');";
                    }
                }
                return ret == null ? String.Empty : ret;
            }
            set { ViewState["ViewDetailsScript"] = value; }
        }

        private bool _userCanRate = true;

        /// <summary>
        /// Set once a post was available for the check; without a post the check is retried on
        /// later reads and rating stays allowed.
        /// </summary>
        bool _calculated = false;
        /// <summary>
		/// Checks if the object can be rated.
		/// </summary>
        protected override bool UserCanRate
		{
			get 
			{
                if (!_calculated)
                {
                    if (DataSource != null)
                    {
                        GalleryPost post = DataSource as GalleryPost;
    		            Gallery gallery = post.Gallery ?? CommunityServer.Galleries.Galleries.GetGallery( post.SectionID );
                        CSContext context = GalleryControlUtility.Instance().GetCurrentCSContext( this.Page );

                        // Anonymous users never rate, and the gallery's ValidateRatings must
                        // accept the post.
                        if (!gallery.ValidateRatings(post) || context.User.IsAnonymous)
                            _userCanRate = false;
                        _calculated = true;
                    }
                }
                return _userCanRate;
			}
		}
        #endregion
        #region Public Methods

        protected override void Rate(double value)
        {
            if (DataSource != null)
            {
                GalleryPost post = DataSource as GalleryPost;
                CSContext context = GalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
                // -1 from GetRating means this user has not rated the thread before; it is read
                // before Ratings.Rate stores the new vote.
                int previousUserRating = Ratings.GetRating(RatingType.Post, post.ThreadID, context.User.UserID);
                Rating rating = new Rating(RatingType.Post, post.ThreadID, context.User, (int)value);
                int ratingCount, ratingSum;
                Ratings.Rate(rating, out ratingCount, out ratingSum);
                // A new vote adds one to both count and sum: a sum of 20 over 5 votes plus a 4
                // gives 24 / 6 = 4 with 6 votes.
                if (previousUserRating == -1)
                {
                    _currentVotes = post.TotalRatings + 1;
                    _currentRating = (post.RatingSum + value) / ((post.TotalRatings + 1));
                }
                else
                {
                    // A changed vote swaps the old value out and keeps the count: a sum of 20 over
                    // 5 votes, old vote 3, new vote 4 gives 21 / 5 = 4.2.
                    _currentRating = (post.RatingSum - previousUserRating + value) / (post.TotalRatings);
                }
            }
        }
		#endregion		
	}
}
