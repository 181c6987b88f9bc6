/*
 * Tag cloud for the current hub. DataSource gathers the hub's tags once, narrowed by FilterTags
 * when present, and only for hub members or administrators; other viewers get an empty list.
 * GetTagUrl links each tag to the hub's tag browser, adding the tag to the current filter so that
 * a click narrows the selection.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// TagCloud renders a tag cloud for a hub
	/// </summary>
	public class TagCloud : CommunityServer.Controls.BaseTagCloud
	{
		#region Private Overrides
		private List<ITag> _tags;
		public override object DataSource
		{
			get
			{
				if (_tags == null)
				{
					// With no current hub, _tags stays null, so DataSource returns null and the
					// lookup repeats on every read.
					Hub CurrentHub = HubControlUtility.Instance().GetCurrentHub(this) as Hub;
					if (CurrentHub != null)
					{
						if (CurrentHub.IsMember(CommunityServer.Controls.CSControlUtility.Instance().GetCurrentCSContext(Page).User.UserID) || CommunityServer.Controls.CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAdministrator)
						{
							if (FilterTags != null)
							{
								_tags = new List<ITag>(CommunityServer.Components.AggregateTags.GetTags(CurrentHub, FilterTags));
							}
							else
							{
								_tags = new List<ITag>(CommunityServer.Components.AggregateTags.GetTags(CurrentHub));
							}
						}
						else
                        {
							_tags = new List<ITag>();
                        }
					}
				}
				return _tags;
			}
			set
			{
				if (value is List<ITag>)
				{
					_tags = value as List<ITag>;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<ITag> object");
				}
			}
		}

		protected override string GetTagUrl(string tagName)
		{
			Hub CurrentHub = HubControlUtility.Instance().GetCurrentHub(this) as Hub;
			if (CurrentHub != null)
			{
				if (FilterTags == null)
				{
					return HubUrls.Instance().TagsBrowser(CurrentHub.ApplicationKey, new string[1] {tagName });
				}
				else
				{
					// Example: with FilterTags {"a","b"} and tag "c", the browser URL is built
					// from {"a","b","c"}; with no filter it is built from {"c"} alone.
					List<string> newList = new List<string>(FilterTags);
					newList.Add(tagName);
					return HubUrls.Instance().TagsBrowser(CurrentHub.ApplicationKey, newList.ToArray());
				}
			} 

			return string.Empty;
		}
		#endregion
	}
}
