namespace CommunityServer.Discussions.Controls
{
	using System;
	using System.Web.UI.WebControls;
	using CommunityServer.Components;
	using CommunityServer.Controls;

	/// <summary>
	/// Exposes a Rating to data fields; GetHyperLink returns null, so no link is produced.
	/// </summary>
	public class RatingData : ObjectDataBase
	{
		#region Fields

		private Rating _dataSource = null;

		#endregion

		#region Overrides

		protected override HyperLink GetHyperLink()
		{
			return null;
		}

		/// <summary>
		/// Gets or sets the Rating used to populate data fields. If this is not set, the Rating in the request
		/// URL will be used.
		/// </summary>
		public override object DataSource
		{
			get
			{
				// Falls back to the rating in the current request and caches it once it is
				// non-null.
				if (_dataSource == null)
					_dataSource = ForumControlUtility.Instance().GetCurrentRating(this);

				return _dataSource;
			}
			set
			{
				// Only a Rating is accepted; null or any other type throws.
				if (value is Rating)
				{
					_dataSource = (Rating)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Rating object");
				}
			}
		}

		#endregion
	}
}
