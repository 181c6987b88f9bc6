using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Represents a content fragment that renders out Weblog Data
	/// </summary>
	[Serializable]
	public class WeblogDataContentFragment : ConfigurableContentFragmentBase
	{
		/// <summary>
		/// Returns an object representing the types of applications this fragment can validly 
		/// be added to.
		/// </summary>
		public override ApplicationType[] GetApplicationTypes()
		{
			return new ApplicationType[] { ApplicationType.Weblog };
		}

		/// <summary>
		/// Called when a content fragment calls AddControlsTo. Useful for configurable content fragment
		/// to add controls to the control that they are given to them.
		/// </summary>
		/// <param name="control">Control.</param>
		public override void AddContentControls(Control control)
		{
			// Resolved before the null check so that the permission and syndication checks below
			// can read the current user and site settings.
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(control.Page);
			Weblog blog = WeblogControlUtility.Instance().GetCurrentWeblog(control);

			// With no current blog nothing is added, so the host control stays empty and the
			// fragment renders nothing.
			if (blog == null)
				return;

			bool isOwner = false;
			bool renderedAnyLinks = false;

			// Always true after the early return above; isOwner is only true for users who may
			// create posts in this blog.
			if (blog != null)
				isOwner = Permissions.ValidatePermissions(blog, Permission.Weblog_Post_Create, context.User);

			#region Weblog Links

			// Each link is gated by its own configuration flag, all of which default to false, so
			// a freshly added fragment shows no links until an option is enabled.
			if (GetBoolValue("homePage",false))
			{
				WeblogData homePageLink = new WeblogData();
				homePageLink.ResourceName = "Weblog_Link_Home";
				homePageLink.Tag = WrappedControlTag.Li;
				homePageLink.LinkTo = WeblogLinkTo.HomePage;
				control.Controls.Add(homePageLink);
				renderedAnyLinks = true;
			}
			
			// Contact and about links are only offered for blogs without a hub.
			if (GetBoolValue("contactForm",false) && blog.Hub == null)
			{
				WeblogData contactFormLink = new WeblogData();
				contactFormLink.ResourceName = "Weblog_Link_Contact";
				contactFormLink.Tag = WrappedControlTag.Li;
				contactFormLink.LinkTo = WeblogLinkTo.ContactForm;
				control.Controls.Add(contactFormLink);
				renderedAnyLinks = true;
			}

			if (GetBoolValue("about", false) && blog.Hub == null)
			{
				WeblogData aboutAuthorLink = new WeblogData();
				aboutAuthorLink.ResourceName = "Weblog_Link_AboutAuthor";
				aboutAuthorLink.Tag = WrappedControlTag.Li;
				aboutAuthorLink.LinkTo = WeblogLinkTo.About;
				control.Controls.Add(aboutAuthorLink);
				renderedAnyLinks = true;
			}

			// Dashboard and quick post links need both the option and post creation permission, so
			// readers never see them.
			if (GetBoolValue("postControlPanel",false) && isOwner)
			{
				WeblogData postControlPanelLink = new WeblogData();
				postControlPanelLink.ResourceName = "Weblog_Link_ControlPanel";
				postControlPanelLink.Tag = WrappedControlTag.Li;
				postControlPanelLink.LinkTo = WeblogLinkTo.PostControlPanel;
				control.Controls.Add(postControlPanelLink);
				renderedAnyLinks = true;
			}

			if (GetBoolValue("postEditor",false) && isOwner)
			{
				WeblogData posteditorLink = new WeblogData();
				posteditorLink.ResourceName = "Weblog_Quick_Post";
				posteditorLink.Tag = WrappedControlTag.Li;
				posteditorLink.LinkTo = WeblogLinkTo.PostEditor;
				control.Controls.Add(posteditorLink);
				renderedAnyLinks = true;
			}

			// The RSS link is always added when enabled, but it only counts toward showing the
			// list when the feed is reachable. That means a hub blog with secure syndication, an
			// external feed URL, anonymous access, or secure syndication site wide.
			if (GetBoolValue("rss",false) && blog.EnableRss)
			{
				WeblogData rssLink = new WeblogData();
				rssLink.ResourceName = "Weblog_Link_Rss";
				rssLink.Tag = WrappedControlTag.Li;
				rssLink.LinkTo = WeblogLinkTo.Rss;
				control.Controls.Add(rssLink);

				// If none of these conditions hold, the link stays in the collection but the list
				// is not wrapped and is cleared at the end.
				if (blog.Hub != null && context.SiteSettings.EnableSecureSyndication)
					renderedAnyLinks = true;
				else if (!String.IsNullOrEmpty(blog.ExternalFeedUrl))
					renderedAnyLinks = true;
				else if (Permissions.ValidatePermissions(blog, Permission.Access, Users.GetAnonymousUser(true)))
					renderedAnyLinks = true;
				else if (context.SiteSettings.EnableSecureSyndication)
					renderedAnyLinks = true;
			}

			// Atom follows the same visibility rules as RSS above.
			if (GetBoolValue("atom", false) && blog.EnableAtom)
			{
				WeblogData atomLink = new WeblogData();
				atomLink.ResourceName = "Weblog_Link_Atom";
				atomLink.Tag = WrappedControlTag.Li;
				atomLink.LinkTo = WeblogLinkTo.Atom;
				control.Controls.Add(atomLink);

				if (blog.Hub != null && context.SiteSettings.EnableSecureSyndication)
					renderedAnyLinks = true;
				else if (!String.IsNullOrEmpty(blog.ExternalFeedUrl))
					renderedAnyLinks = true;
				else if (Permissions.ValidatePermissions(blog, Permission.Access, Users.GetAnonymousUser(true)))
					renderedAnyLinks = true;
				else if (context.SiteSettings.EnableSecureSyndication)
					renderedAnyLinks = true;
			}

			if (GetBoolValue("rssComments",false))
			{
				// The all-comments feed is skipped for hub blogs unless secure syndication is on.
				if (blog.Hub == null || context.SiteSettings.EnableSecureSyndication)
				{
					WeblogData rssCommentsLink = new WeblogData();
					rssCommentsLink.ResourceName = "Weblog_Link_Rss_AllComments";
					rssCommentsLink.Tag = WrappedControlTag.Li;
					rssCommentsLink.LinkTo = WeblogLinkTo.RssComments;
					control.Controls.Add(rssCommentsLink);
					renderedAnyLinks = true;
				}
			}

			// An empty or null News value adds nothing, so a blank news item is never rendered.
			if (GetBoolValue("displayNews", false) && !String.IsNullOrEmpty(blog.News))
			{
				WeblogData newsLink = new WeblogData();
				newsLink.Property = "News";
				newsLink.Tag = WrappedControlTag.Li;
				control.Controls.Add(newsLink);
				renderedAnyLinks = true;
			}

			// The opening tag is inserted at index 0 after all the items, so it wraps every item
			// added above. This only holds if control started empty.
			if (renderedAnyLinks)
			{
				// listCssClass is concatenated into the attribute unencoded, so a value containing
				// a quote would end the class attribute early.
				control.Controls.AddAt(0, new LiteralControl("<ul class='" + GetStringValue("listCssClass","CommonSidebarList") + "'>"));
				control.Controls.Add(new LiteralControl("</ul>"));
			}
			else
			{
				// Removes any links added without setting renderedAnyLinks, so the fragment
				// renders nothing rather than a list with no wrapper.
				control.Controls.Clear();
			}
			#endregion
		}

		/// <summary>
		/// Returns the default name of the fragment
		/// </summary>
		public override string FragmentName
		{
			get { return GetStringValue("fragmentTitle",ResourceManager.GetString("CF_BlogData")); }
		}

		/// <summary>
		/// Returns the default description of the fragment
		/// </summary>
		public override string FragmentDescription
		{
			get { return ResourceManager.GetString("CF_BlogDataDesc"); }
		}

		/// <summary>
		/// Returns two groups: options, which holds the title and link flags, and style, which
		/// holds the list CSS class. Both groups use the id "linkArea".
		/// </summary>
		public override Valbeto.DynamicConfiguration.Components.PropertyGroup[] GetPropertyGroups()
		{
			Valbeto.DynamicConfiguration.Components.PropertyGroup[] groups = 
				new Valbeto.DynamicConfiguration.Components.PropertyGroup[2] { 
					new Valbeto.DynamicConfiguration.Components.PropertyGroup("linkArea", 
						ResourceManager.GetString("Options"), 1), 
					new Valbeto.DynamicConfiguration.Components.PropertyGroup("linkArea", 
						ResourceManager.GetString("Style"), 2)
				};

			groups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("fragmentTitle", ResourceManager.GetString("CF_Title"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 0, ResourceManager.GetString("CF_BlogData")));

			#region "Link Options"
			// Common Links
			groups[0].PropertySubGroups.Add(new Valbeto.DynamicConfiguration.Components.PropertySubGroup("common", ResourceManager.GetString("CF_CommonLinks"), 3));
			// The property keys here must match the names read by GetBoolValue in
			// AddContentControls. Renaming one of them silently disables that link.
			groups[0].PropertySubGroups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("homePage", ResourceManager.GetString("Home"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 0, "false"));
			groups[0].PropertySubGroups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("contactForm", ResourceManager.GetString("Weblog_ContactForm"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 1, "false"));
			groups[0].PropertySubGroups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("about", ResourceManager.GetString("Weblog_Link_AboutAuthor"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 2, "false"));
			// No code in AddContentControls reads mailingList.
			groups[0].PropertySubGroups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("mailingList", ResourceManager.GetString("CF_MailingList"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 3, "false"));
			// Has the same sort order, 3, as mailingList above.
			groups[0].PropertySubGroups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("displayNews", ResourceManager.GetString("CF_DisplayNews"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 3, "false"));
			

			// Admin Links
			groups[0].PropertySubGroups.Add(new Valbeto.DynamicConfiguration.Components.PropertySubGroup("administration",ResourceManager.GetString("CF_AdminLink"),4));
			groups[0].PropertySubGroups[1].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("postControlPanel", ResourceManager.GetString("CF_BlogDashboard"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 0, "false"));
			groups[0].PropertySubGroups[1].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("postEditor", ResourceManager.GetString("CF_WritePost"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 1, "false"));


			// Syndication Links
			groups[0].PropertySubGroups.Add(new Valbeto.DynamicConfiguration.Components.PropertySubGroup("syndication", ResourceManager.GetString("CF_SyndicationLinks"), 4));
			// Sub groups are addressed by index, so the order in which they are added above fixes
			// which list each property lands in.
			groups[0].PropertySubGroups[2].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("rss", ResourceManager.GetString("Rss"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 0, "false"));
			groups[0].PropertySubGroups[2].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("atom", ResourceManager.GetString("Weblog_Link_Atom"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 1, "false"));
			groups[0].PropertySubGroups[2].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("rssComments", ResourceManager.GetString("Weblog_Link_Rss_AllComments"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 2, "false"));

			#endregion

			Valbeto.DynamicConfiguration.Components.Property listCssProp = new Valbeto.DynamicConfiguration.Components.Property("listCssClass", ResourceManager.GetString("CF_ListCSS"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 1, "CommonSidebarList");
			listCssProp.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
			groups[1].Properties.Add(listCssProp);


			return groups;
		}
	}

	/// <summary>
	/// Represents a condition that can be used for if statements within themes that evaluates to false
	/// if the current user is not allowed to create blogs.
	/// </summary>
	public class WeblogCreationPermissionCondition : ConditionBase
	{
		/// <summary>
		/// Returns true if the current user is allowed to create blogs
		/// </summary>
		public override bool Result
		{
			get {
				CSContext context = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
				// Passing true to Instance here may differ from the argument-less Instance() used
				// by CreateWeblogForm.
				return WeblogConfiguration.Instance(true).CanCreateBlogs(context.User);
			}
		}
	}
	
	/// <summary>
	/// Provides SectionMembership details for the current ServerControl context's section
	/// </summary>
	public class SectionMembershipData : ObjectDataBase
	{
		/// <summary>
		/// Cached after the first lookup, so later reads in the same request return the same object
		/// even if the context changes.
		/// </summary>
		private SectionMembership _sectionMembership = null;

		/// <summary>
		/// Returns null as section membership does not have an associated URL
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			/* The section membership does not have a corresponding page */
			return null;
		}

		/// <summary>
		/// The section membership datasource for the current context
		/// Can be overwritten by setting this property
		/// </summary>
		[
		Browsable(false)
		]
		public override object DataSource
		{
			get {
				// A null result is not cached, so the lookup runs again on every read until it
				// finds a membership.
				if( _sectionMembership == null )
					_sectionMembership = CSControlUtility.Instance().GetCurrentSectionMembership(this,UseAccessingUser);
				return _sectionMembership;
			}
			set {
				// Rejects null as well as other types, so the cached value cannot be cleared
				// through this setter.
				if( value is SectionMembership )
					_sectionMembership = (SectionMembership)value;
				else
					throw new InvalidCastException("DataSource must be a valid SectionMembership object");
			}
		}

		/// <summary>
		/// Assigns the user accessing the page to the UserID property when the SectionMembership object is loaded.
		/// </summary>
		/// <value><c>true</c> if [use accessing user]; otherwise, <c>false</c>.</value>
		[
		Browsable(true)
		]
		public bool UseAccessingUser
		{
			get 
			{ 
				object o = ViewState["UseAccessingUser"];
				// Defaults to false when the value was never set.
				return (o != null && (bool)o);
			}
			set
			{
				ViewState["UseAccessingUser"] = value;
			}
		}
	}

	/// <summary>
	/// Provides Rating details for the current ServerControl context's rating
	/// </summary>
	public class RatingData : ObjectDataBase
	{
		private CommunityServer.Components.Rating _dataSource = null;

		/// <summary>
		/// Returns null as article Ratings do not have an associated URL
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			 return null;
		}

		/// <summary>
		/// The Rating datasource for the current context
		/// Can be overwritten by setting this property
		/// </summary>
		[
		Browsable(false)
		]
		public override object DataSource
		{
			get {
				// Lazily resolved from the current context and cached. Only a non-null result
				// avoids a repeated lookup.
				if( _dataSource == null )
					_dataSource = WeblogControlUtility.Instance().GetCurrentRating(this);
				return _dataSource;
			}
			set {
				if( value is CommunityServer.Components.Rating )
					_dataSource = (CommunityServer.Components.Rating)value;
				else
					throw new InvalidCastException("DataSource must be a valid Rating object");
			}
		}
	}

	/// <summary>
	/// Provides a means of doing Link Property Value comparison for the purposes of hiding and showing
	/// content based on specific Link property value
	/// </summary>
	public class LinkPropertyValueComparison : PropertyValueComparisonBase
	{
		private Link _dataSource = null;

		/// <summary>
		/// The Link datasource for the current context
		/// Can be overwritten by setting this property
		/// </summary>
		[
		Browsable(false)
		]
		public override object DataSource
		{
			get {
				// Lazy lookup with caching, following the same rule as RatingData.
				if( _dataSource == null )
					_dataSource = WeblogControlUtility.Instance().GetCurrentLink(this);
				return _dataSource;
			}
			set {
				if( value is Link )
					_dataSource = (Link)value;
				else
					throw new InvalidCastException("DataSource must be a valid Link object");
			}
		}
	}

	/// <summary>
	/// Provides a means of doing LinkCategory Property Value comparison for the purposes of hiding and showing
	/// content based on specific LinkCategory property value
	/// </summary>
	public class LinkCategoryPropertyValueComparison : PropertyValueComparisonBase
	{
		private LinkCategory _dataSource = null;

		/// <summary>
		/// The LinkCategory datasource for the current context
		/// Can be overwritten by setting this property
		/// </summary>
		[
		Browsable(false)
		]
		public override object DataSource
		{
			get {
				// Lazy lookup with caching, following the same rule as RatingData.
				if( _dataSource == null )
					_dataSource = WeblogControlUtility.Instance().GetCurrentLinkCategory(this);
				return _dataSource;
			}
			set {
				if( value is LinkCategory )
					_dataSource = (LinkCategory)value;
				else
					throw new InvalidCastException("DataSource must be a valid LinkCategory object");
			}
		}
	}
}
