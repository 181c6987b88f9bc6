/*
 * Renders a hyperlink that drives a client-side ScrollingPager found by ScrollingPagerID. LinkTo
 * chooses which client navigation method the link's onclick calls.
 */
using System.Web.UI.WebControls;
namespace CommunityServer.Controls
{
	/// <summary>
	/// Summary description for ScrollingPagerData.
	/// </summary>
	public class ScrollingPagerData : ObjectDataBase
	{
		/// <summary>
		/// ID of the ScrollingPager to be navigated
		/// </summary>
		public string ScrollingPagerID
		{
			get
			{
				// An unset ID reads as an empty string, which prevents the pager lookup.
				string _value = (string)ViewState["ScrollingPagerID"];
				return _value == null ? string.Empty : _value;
			}
			set { ViewState["ScrollingPagerID"] = value; }
		}

		private ScrollingPager _scrollingPager;
		/// <summary>
		/// Direct instance of the pager to be bound
		/// </summary>
		protected ScrollingPager ScrollingPager
		{
			get
			{
				// The lookup result is cached only once it succeeds; while the pager is not found,
				// the field stays null and each access searches again.
				if (_scrollingPager == null && !string.IsNullOrEmpty(ScrollingPagerID))
				{
					_scrollingPager = CSControlUtility.Instance().FindControl(this, ScrollingPagerID) as ScrollingPager;
				}

				return _scrollingPager;
			}
		}

		/// <summary>
		/// DataSource is ignored in favor of an explicit ScrollingPagerID
		/// </summary>
		public override object DataSource
		{
			// Binding always sees the resolved pager; assigned values are discarded.
			get
			{
				return this.ScrollingPager;
			}
			set
			{
				// ignore
			}
		}

		/// <summary>
		/// Gets the default property view
		/// </summary>
		/// <returns></returns>
		protected override HyperLink GetHyperLink()
		{
			// Without a pager, the control hides itself and renders no link.
			if (this.ScrollingPager == null)
			{
				this.AutomatedVisible = false;
				return null;
			}

			HyperLink hyperLink = null;

			// Each case builds a "#" link whose onclick calls a method on the client object named
			// by the pager's ClientID. The trailing "return false" keeps the browser from
			// following "#". For example, ClientID "p1" with NextPage gives "p1.MoveNextPage();
			// return false;". Nothing, the default, matches no case and yields null.
			switch (this.LinkTo)
			{
				case ScrollingPagerLinkTo.First:

					hyperLink = new HyperLink();
					hyperLink.NavigateUrl = "#";
					hyperLink.Attributes["onclick"] = string.Format("{0}.MoveFirst(); return false;", this.ScrollingPager.ClientID);
					break;
				case ScrollingPagerLinkTo.Last:

					hyperLink = new HyperLink();
					hyperLink.NavigateUrl = "#";
					hyperLink.Attributes["onclick"] = string.Format("{0}.MoveLast(); return false;", this.ScrollingPager.ClientID);
					break;
				case ScrollingPagerLinkTo.NextItem:

					hyperLink = new HyperLink();
					hyperLink.NavigateUrl = "#";
					hyperLink.Attributes["onclick"] = string.Format("{0}.MoveNext(); return false;", this.ScrollingPager.ClientID);
					break;
				case ScrollingPagerLinkTo.NextPage:

					hyperLink = new HyperLink();
					hyperLink.NavigateUrl = "#";
					hyperLink.Attributes["onclick"] = string.Format("{0}.MoveNextPage(); return false;", this.ScrollingPager.ClientID);
					break;
				case ScrollingPagerLinkTo.PreviousItem:

					hyperLink = new HyperLink();
					hyperLink.NavigateUrl = "#";
					hyperLink.Attributes["onclick"] = string.Format("{0}.MovePrevious(); return false;", this.ScrollingPager.ClientID);
					break;
				case ScrollingPagerLinkTo.PreviousPage:

					hyperLink = new HyperLink();
					hyperLink.NavigateUrl = "#";
					hyperLink.Attributes["onclick"] = string.Format("{0}.MovePreviousPage(); return false;", this.ScrollingPager.ClientID);
					break;
			}

			return hyperLink;
		}

		/// <summary>
		/// Type of link
		/// </summary>
		public ScrollingPagerLinkTo LinkTo
		{
			get
			{
				// Falls back to ScrollingPagerLinkTo.Nothing when no value is stored in view
				// state.
				return (ScrollingPagerLinkTo)((null != ViewState["LinkTo"]) ? ViewState["LinkTo"] : ScrollingPagerLinkTo.Nothing);
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}
	}
}
