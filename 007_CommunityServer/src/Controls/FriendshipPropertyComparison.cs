namespace CommunityServer.Controls
{
	using System;
	using System.Web.UI;
	using CommunityServer.Components;

	/// <summary>
	/// Utility for determining whether a property within the friendship matches another value, either a string or another property
	/// Can be tied with the subclasses of PropertyComparisonBase to determine output
	/// </summary>
	public class FriendshipPropertyComparison : PropertyComparisonBase
	{
		Friendship _friendship;

		/// <summary>
		/// The Friendship to consider.  If not explicitly provided, it defers to CSControlUtility.GetCurrentFriendship(NamingContainer)
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_friendship == null)
					_friendship = CSControlUtility.Instance().GetCurrentFriendship(this);

				return _friendship;
			}
			set
			{
				if (value is Friendship)
				{
					_friendship = value as Friendship;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Friendship object");
				}
			}
		}
	}
}
