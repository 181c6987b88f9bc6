/*
 * Shows a weblog group as a data control that can link to one of several group pages, lists or
 * feeds. GetHyperLink reads the LinkTo choice from view state and builds a HyperLink whose URL is
 * derived from the group's ID. It returns null when LinkTo is Nothing, when the data source is not
 * a Group, or when the choice matches no case. DataSource falls back to the current group found
 * for this control, and when set it accepts only groups whose application type is Weblog.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	public class GroupData : ObjectDataBase
	{
		Group _dataSource;

		protected override HyperLink GetHyperLink()
		{
			HyperLink link = null;

			// Nothing is checked before the data source is read, so an unlinked control never
			// triggers a group lookup.
			if (LinkTo != GroupLinkTo.Nothing)
			{
				Group grp = DataSource as Group;

				if (grp != null)
				{
					switch (LinkTo)
					{
						case GroupLinkTo.GroupBloggers:
							link = new HyperLink();
							link.NavigateUrl = BlogUrls.Instance().GroupBloggers(grp.GroupID);
							break;
						case GroupLinkTo.GroupHome:
							link = new HyperLink();
							link.NavigateUrl = BlogUrls.Instance().GroupHome(grp.GroupID);
							break;
						// The roller group home URL comes from the named URL entry
						// "rollerhome_Group" through SiteUrls rather than from BlogUrls.
						case GroupLinkTo.RollerGroupHome:
							link = new HyperLink();
							link.NavigateUrl = SiteUrls.Instance().UrlData.FormatUrl("rollerhome_Group", grp.GroupID);
							break;
						case GroupLinkTo.GroupList:
							link = new HyperLink();
							link.NavigateUrl = BlogUrls.Instance().GroupList(grp.GroupID);
							break;
						case GroupLinkTo.GroupOpml:
							link = new HyperLink();
							link.NavigateUrl = BlogUrls.Instance().GroupOpml(grp.GroupID);
							break;
						// The three RSS choices share one URL builder and differ only in the
						// mirror display type: all blogs, blogs only, or mirror blogs only.
						case GroupLinkTo.GroupRss:
							link = new HyperLink();
							link.NavigateUrl = BlogUrls.Instance().GroupRss(grp.GroupID, BlogMirrorDisplayType.AllBlogs);
							break;
						case GroupLinkTo.GroupRssBlogsOnly:
							link = new HyperLink();
							link.NavigateUrl = BlogUrls.Instance().GroupRss(grp.GroupID, BlogMirrorDisplayType.BlogsOnly);
							break;
						case GroupLinkTo.GroupRssMirrorBlogsOnly:
							link = new HyperLink();
							link.NavigateUrl = BlogUrls.Instance().GroupRss(grp.GroupID, BlogMirrorDisplayType.MirrorBlogsOnly);
							break;
						default:
							break;
					}
				}
			}

			return link;
		}

		#region Members

		/// <summary>
		/// Which view to show
		/// </summary>
		public GroupLinkTo LinkTo
		{
			// An unset view state entry reads as Nothing, so a control with no LinkTo makes
			// GetHyperLink return null.
			get { return (ViewState["LinkTo"] == null) ? GroupLinkTo.Nothing : (GroupLinkTo)ViewState["LinkTo"]; }
			set { ViewState["LinkTo"] = value; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// The DataSource of the control.
		/// </summary>
		public override object DataSource
		{
			get
			{
				// The current group is looked up only while the field is null, so a found group is
				// cached and a null result is looked up again on the next read.
				if (_dataSource == null)
					_dataSource = WeblogControlUtility.Instance().GetCurrentGroup(this as System.Web.UI.Control);

				return _dataSource;
			}
			set
			{
				// Setting null or a non-Group throws, as does setting a Group whose
				// ApplicationType is not Weblog; a failed set leaves the previous value in place.
				if (value is Group)
				{
					Group g = (Group)value;
					if (g.ApplicationType == CommunityServer.Components.ApplicationType.Weblog)
						_dataSource = g;
					else
						throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of Weblog");
				}
				else
					throw new InvalidCastException("DataSource must be a valid Group object");
			}
		}

		#endregion
	}
}
