using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Controls;
using System.IO;
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// specifies a content item for a ScollingPager
	/// </summary>
	public class ScrollingPagerItem:Control
	{
		private ScrollingPager _scrollingPager;

		/// <summary>
		/// Gets/sets the ScrollingPager ID.
		/// </summary>
		public string ScrollingPagerID
		{
			get { return ((string)ViewState["ScrollingPagerID"] ?? string.Empty); }
			set
			{
				ViewState["ScrollingPagerID"] = value;
				// Clears the cached pager so the next read looks it up under the new ID.
				_scrollingPager = null;
			}
		}

		/// <summary>
		/// The <see cref="ScrollingPager"/> that is paged.
		/// </summary>
		protected ScrollingPager ScrollingPager
		{
			get
			{
				if(_scrollingPager == null && !string.IsNullOrEmpty(ScrollingPagerID))
					_scrollingPager = CSControlUtility.Instance().FindControl(this,ScrollingPagerID) as ScrollingPager;

				return _scrollingPager;
			}
		}

		/// <summary>
		/// Renders the control (if scrollingpager is not null)
		/// </summary>
		/// <param name="writer">The writer.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			if(ScrollingPager != null)
			{
				// render the control to a string
				StringWriter sb = new StringWriter();
				HtmlTextWriter contentWriter = new HtmlTextWriter(sb);
				base.Render(contentWriter);
				ScrollingPager.AddItemContent(sb.ToString());
			}
			else
				base.Render(writer);
		}
	}
}
