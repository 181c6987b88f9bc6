/*
 * Displays a single Rating object as stars without letting the user vote. UserCanRate is always
 * false, so callbacks return nothing and Rate is never reached through them. The rating is
 * resolved lazily from the page context unless one is assigned.
 */
using CommunityServer.Components;
using System;
using System.Web.UI;

namespace CommunityServer.Controls
{
    /// <summary>
    /// The rating control.
    /// </summary>
    public class RatingControl : PostRatingBase
    {
        #region Properties
        /// <summary>
        ///  Gets/Sets the details script
        /// </summary>
        public override string ViewDetailsScript
        {
            get { return (string)ViewState["ViewDetailsScript"] ?? string.Empty; }
            set { ViewState["ViewDetailsScript"] = value; }
        }

        protected override double CurrentRating
        {
            get
            {
                // A missing or non-Rating data source reads as a rating of 0.
                Rating rating = DataSource as Rating;
                if (rating != null)
                    return rating.Value;
                return 0;
            }
            set { throw new InvalidOperationException("Setting CurrentRating is not supported"); }
        }

        protected override int CurrentVotes
        {
            // Counts as one vote whenever a Rating exists. That lets the base class show the value
            // rather than "no ratings", and keeps the control visible despite being unrateable.
            get
            {
                Rating rating = DataSource as Rating;
                if (rating != null)
                    return 1;
                return 0;
            }
            // Both rating values come only from the data source. Setting either one throws.
            set { throw new InvalidOperationException("Setting CurrentVotes is not supported"); }
        }

        protected override bool UserCanRate
        {
            get { return false; }
        }

        private Rating _dataSource = null;
        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                    _dataSource = CSControlUtility.Instance().GetCurrentRating(this);
                return _dataSource;
            }
            set
            {
                // Only a Rating is accepted. Null or any other type throws InvalidCastException.
                if (value is Rating)
                    _dataSource = (Rating)value;
                else
                    throw new InvalidCastException("DataSource must be a valid Rating object");
            }
        }
        #endregion

        #region Methods


        protected override void Rate(double value)
        {
            throw new InvalidOperationException("The Rate operation is not supported");
        }

        #endregion
    }
}
