namespace CommunityServer.Discussions.Controls
{
	using System;
	using CommunityServer.Discussions.Components;
	using CommunityServer.Controls;

	/// <summary>
	/// Favourite toggle whose target is a forum, taken from the request when none is assigned.
	/// </summary>
	public class ForumFavoriteToggleButton : FavorableContentToggleButton
	{
		private Forum _forum = null;

		/// <summary>
		/// Gets or sets the Forum used to populate data fields. If this is not set, the Forum in the request
		/// URL will be used.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_forum == null)
					_forum = ForumControlUtility.Instance().GetCurrentForum(this);

				return _forum;
			}
			set
			{
				// Null or non-Forum values throw, so the request fallback cannot be restored by
				// assigning null.
				if (value is Forum)
				{
					_forum = value as Forum;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Forum object");
				}
			}
		}
	}
}
