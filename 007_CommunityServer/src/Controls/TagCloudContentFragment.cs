/*
 * Builds a configurable tag cloud fragment by reading its stored settings, creating a TagCloud
 * control from them and adding it to the supplied placeholder. AddContentControls turns the
 * settings into TagCloud properties and empties the placeholder when the cloud has no tag list to
 * show. GetFragmentMoreUrl picks the URL for the header link from the "headerLinkTo" and
 * "applicationType" settings. GetPropertyGroups describes the same setting keys for the
 * customization UI, so a key renamed in one place must be renamed in the others. Enum-valued
 * settings are parsed by name, so a stored value that is not an exact enum name makes Enum.Parse
 * throw.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.Glow;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a <see cref="CommunityServer.Components.ContentFragment">ContentFragment</see> 
	/// that will display a <see cref="TagCloud">Tag Cloud</see>.
	/// </summary>
	public class TagCloudContentFragment : ConfigurableContentFragmentBase
	{
		#region IContentFragment Members

		/// <summary>
		/// Adds Controls to a ContentFragmentPlaceHolder control (<see cref="ContentFragment">ContentFragment</see>)
		/// </summary>
		/// <param name="control">ContentFragmentPlaceHolder control to which to add controls</param>
		public override void AddContentControls( System.Web.UI.Control control )
		{
            // Start from the application type of the page hosting the control; a configured value
            // below can replace it.
            ApplicationType appType = CSControlUtility.Instance().GetCurrentApplicationType( control );

            // "Unknown" means keep the detected type. Any other value must be an exact
            // ApplicationType name, so "Weblog" becomes ApplicationType.Weblog, while an
            // unrecognized string makes Enum.Parse throw ArgumentException.
            if ( GetStringValue( "applicationType", "Unknown" ) != "Unknown" )
                appType = (ApplicationType)Enum.Parse( typeof(ApplicationType), GetStringValue( "applicationType", "Unknown" ) );

			TagCloud tagCloud = new TagCloud();
			tagCloud.EnableNoTagsMessage = GetBoolValue( "enableNoTagsMessage", false );
			tagCloud.ApplicationType = appType;
			tagCloud.IgnoreFilterTags = GetBoolValue( "ignoreFilterTags", true );
			tagCloud.MaximumNumberOfTags = GetIntValue( "maximumTags", 25 );
			// Setting keys differ from the TagCloud property names ("minimumPostsPerTag" feeds
			// MinimumRelatedItemsPerTag). The keys must match those declared in GetPropertyGroups,
			// or the UI value is never read and the default is used.
			tagCloud.MinimumRelatedItemsPerTag = this.GetIntValue( "minimumPostsPerTag", 1 );
			tagCloud.TagCloudCssClass = GetStringValue( "tagCloudCss", "CommonSidebarTagCloud" );
			// A comma-separated list of six class names, passed through unchanged as one string.
			tagCloud.TagCssClasses = GetStringValue( "tagCss", "CommonTag6,CommonTag5,CommonTag4,CommonTag3,CommonTag2,CommonTag1" );
			tagCloud.ShowTagCounts = GetBoolValue( "showTagCounts", false );
			// When no text is configured, the default comes from the localized
			// "TagCloud_NoTagsDefined" resource.
			tagCloud.NoTagsText = GetStringValue( "noTagsText", CommunityServer.Components.ResourceManager.GetString( "TagCloud_NoTagsDefined" ) );
			tagCloud.EnableNoTagsMessage = GetBoolValue( "enableNoTagsMessage", false );
			tagCloud.FilterByTags = this.GetStringValue( "filterTags", String.Empty );
			// The stored name must be a TagCloudLinkTo member, such as the three offered in
			// GetPropertyGroups; otherwise Enum.Parse throws.
			tagCloud.LinkTagsTo = (TagCloudLinkTo)Enum.Parse( typeof(TagCloudLinkTo), this.GetStringValue( "linkTo", "ContextualTagBrowser" ) );

			// ContainerId is assigned only when a non-empty id is configured; otherwise the
			// TagCloud property is left untouched.
			if( !String.IsNullOrEmpty(GetStringValue("containerId", String.Empty)) )
			    tagCloud.ContainerId = GetStringValue("containerId", String.Empty);

			// The cloud is added to the placeholder before its DataSource is read below.
			control.Controls.Add( tagCloud );

			List<ITag> tags = tagCloud.DataSource as List<ITag>;

			// Clear removes every child of the placeholder, not just the cloud. This happens when
			// DataSource is not a List<ITag> (including null), or when the list is empty and the
			// no-tags message is disabled.
			if ( tags == null || ( tags.Count < 1 && !tagCloud.EnableNoTagsMessage ) )
				control.Controls.Clear();
		}

		/// <summary>
		/// Gets the url of the tag browser the header links to
		/// </summary>
		/// <param name="control">The calling control</param>
		/// <returns>URL of the tag browser</returns>
		public override string GetFragmentMoreUrl( System.Web.UI.Control control )
		{
			// The header link has its own setting, "headerLinkTo", separate from "linkTo" used for
			// the tags themselves.
			TagCloudLinkTo linkTo = (TagCloudLinkTo)Enum.Parse( typeof(TagCloudLinkTo), this.GetStringValue( "headerLinkTo", "ContextualTagBrowser" ) );

			switch ( linkTo )
			{
				// Outcomes: an app that supports tags and yields a URI returns that URI; one that
				// supports tags but yields null falls through to TagsHome; an app without tag
				// support returns an empty string; no app found also falls through to TagsHome.
				case TagCloudLinkTo.ContextualTagBrowser:
				{
                    ApplicationType appType = CSControlUtility.Instance().GetCurrentApplicationType( control );

					if ( GetStringValue( "applicationType", "Unknown" ) != "Unknown" )
						appType = (ApplicationType)Enum.Parse( typeof(ApplicationType), GetStringValue( "applicationType", "Unknown" ) );

					// The lookup can give null, which the next check handles by falling back to
					// the site-wide tags page.
					CSApplicationData app = ApplicationSet.Applications[ appType ];

					if ( app != null )
					{
						if( app.SupportsTags )
						{
							Uri tagUrl = app.GetTagBrowserUri( true );

							if ( tagUrl != null )
								return tagUrl.ToString();
						}
						else
							return string.Empty;
					}

					return SiteUrls.Instance().TagsHome;
				}
				case TagCloudLinkTo.SiteTagBrowser:
				{
					return SiteUrls.Instance().TagsHome;
				}
				// Any other value, such as Nothing, yields an empty string.
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Gets the header display for a ContentFragment
		/// </summary>
		/// <param name="control">ContentFragmentPlaceHolder Control from which this call is made</param>
		/// <returns>Header display for a ContentFragment</returns>
		public override string GetFragmentHeader(System.Web.UI.Control control)
		{
            // Uses the configured title, or the localized fragment name when "fragmentTitle" is
            // not set.
            return this.GetStringValue("fragmentTitle", FragmentName);
		}

		/// <summary>
		/// Gets a readable description of the ContentFragment
		/// </summary>
		public override string FragmentName
		{
			get{ return CommunityServer.Components.ResourceManager.GetString( "CF_TagCloud" ); }
		}

		/// <summary>
		/// Gets a readable description of ContentFragment
		/// </summary>
		public override string FragmentDescription
		{
			get{ return CommunityServer.Components.ResourceManager.GetString( "CF_TagCloudDesc" ); }
		}

        /// <summary>
        /// Returns the property groups, which contains properties, to display
        /// in the User Interface for Content Fragment customization.  This allows
        /// the use of PropertyGroups, which show up as sections in the UI for heirachical
        /// arrangement of properties.
		/// 
		/// NOTE: The ORDER in which properties are added to the list IS important
        /// </summary>
        /// <returns>Property Group array</returns>
        public override PropertyGroup[] GetPropertyGroups()
        {
            // Two groups: index 0 holds query options and index 1 holds display styling. The third
            // constructor argument is 1 and 2 here.
            PropertyGroup[] propGroups = 
                {
                    new PropertyGroup("queryType", CommunityServer.Components.ResourceManager.GetString( "Options" ), 1),
                    new PropertyGroup("displayOptions", CommunityServer.Components.ResourceManager.GetString( "Style" )  , 2)
                };

            // In group 0, properties get sequence numbers 0 through 10 in the order they are
            // added. The default title is the same resource used by FragmentName.
            propGroups[0].Properties.Add(new Property("fragmentTitle", CommunityServer.Components.ResourceManager.GetString( "CF_Title" ), PropertyType.String, 0, CommunityServer.Components.ResourceManager.GetString( "CF_TagCloud" ) ) );

			// The offered values Forum, Weblog, MediaGallery and Unknown are parsed as
			// ApplicationType names by the other methods. The default "Unknown" is the sentinel
			// that keeps the detected application type.
			Property appType = new Property("applicationType", CommunityServer.Components.ResourceManager.GetString( "CF_AppType" ), PropertyType.String, 1, "Unknown" );
			appType.DescriptionText = CommunityServer.Components.ResourceManager.GetString( "CF_AppType_Description" );
			appType.SelectableValues.Add (new PropertyValue("Forum", CommunityServer.Components.ResourceManager.GetString( "CF_Forum" ), 0 ));
			appType.SelectableValues.Add (new PropertyValue("Weblog", CommunityServer.Components.ResourceManager.GetString( "CF_Weblog" ), 1 ));
			appType.SelectableValues.Add (new PropertyValue("MediaGallery", CommunityServer.Components.ResourceManager.GetString( "CF_MediaGallery" ), 2 ));
			appType.SelectableValues.Add (new PropertyValue("Unknown", CommunityServer.Components.ResourceManager.GetString( "CF_Unknown" ), 3 ));
			propGroups[0].Properties.Add( appType );

			// The default here is "false", but AddContentControls reads this key with a default of
			// true when the setting is absent.
			Property ignoreFilterTags = new Property( "ignoreFilterTags", CommunityServer.Components.ResourceManager.GetString( "CF_IgnoreFilterTags" ), PropertyType.Bool, 2, "false" );
			ignoreFilterTags.DescriptionText = CommunityServer.Components.ResourceManager.GetString( "CF_IgnoreFilterTags_Description" );
			propGroups[0].Properties.Add( ignoreFilterTags );

			// The defaults "25" and "1" are strings, matching the integer defaults passed to
			// GetIntValue in AddContentControls.
			Property maxTags = new Property( "maximumTags", CommunityServer.Components.ResourceManager.GetString( "CF_MaxTags" ), PropertyType.Int, 3, "25" );
			maxTags.DescriptionText = CommunityServer.Components.ResourceManager.GetString( "CF_MaxTags_Description" );
			propGroups[0].Properties.Add( maxTags );

			Property minPostsPerTag = new Property( "minimumPostsPerTag", CommunityServer.Components.ResourceManager.GetString( "CF_MinPostsPerTag" ), PropertyType.Int, 4, "1" );
			minPostsPerTag.DescriptionText = CommunityServer.Components.ResourceManager.GetString( "CF_MinPostsPerTag_Description" );
			propGroups[0].Properties.Add( minPostsPerTag );

			Property filterTags = new Property( "filterTags", CommunityServer.Components.ResourceManager.GetString( "CF_TagsToFilter" ), PropertyType.String, 5, String.Empty );
			filterTags.DescriptionText = CommunityServer.Components.ResourceManager.GetString( "CF_TagsToFilter_Description" );
			propGroups[0].Properties.Add( filterTags );

			Property showTagCounts = new Property( "showTagCounts", CommunityServer.Components.ResourceManager.GetString( "CF_ShowTagCount" ), PropertyType.Bool, 6, "false" );
			showTagCounts.DescriptionText = CommunityServer.Components.ResourceManager.GetString( "CF_ShowTagCount_Description" );
			propGroups[0].Properties.Add( showTagCounts );
						
			propGroups[0].Properties.Add( new Property( "enableNoTagsMessage", CommunityServer.Components.ResourceManager.GetString( "CF_EnableNoTagsMessage" ), PropertyType.Bool, 7, "false" ) );
			propGroups[0].Properties.Add( new Property( "noTagsText", CommunityServer.Components.ResourceManager.GetString( "CF_NoTagsText" ), PropertyType.String, 8, CommunityServer.Components.ResourceManager.GetString( "TagCloud_NoTagsDefined" ) ) );

			// The selectable values must stay valid TagCloudLinkTo names, because
			// AddContentControls parses the stored choice with Enum.Parse.
			Property linkTo = new Property( "linkTo", CommunityServer.Components.ResourceManager.GetString( "CF_LinkTagsTo" ), PropertyType.String, 9, "ContextualTagBrowser" );
			linkTo.SelectableValues.Add (new PropertyValue("SiteTagBrowser", CommunityServer.Components.ResourceManager.GetString( "CF_SiteTagBrowser" ), 0 ));
			linkTo.SelectableValues.Add (new PropertyValue("ContextualTagBrowser", CommunityServer.Components.ResourceManager.GetString( "CF_ContextualTagBrowser" ), 1 ));
			linkTo.SelectableValues.Add (new PropertyValue("Nothing", CommunityServer.Components.ResourceManager.GetString( "CF_Nothing" ), 2 ));
			propGroups[0].Properties.Add( linkTo );

			// Offers the same three choices as linkTo. GetFragmentMoreUrl handles SiteTagBrowser
			// and ContextualTagBrowser explicitly, and any other choice yields an empty URL.
			Property headerLinkTo = new Property( "headerLinkTo", CommunityServer.Components.ResourceManager.GetString( "CF_LinkHeaderTo" ), PropertyType.String, 10, "ContextualTagBrowser" );
			headerLinkTo.SelectableValues.Add (new PropertyValue("SiteTagBrowser", CommunityServer.Components.ResourceManager.GetString( "CF_SiteTagBrowser" ), 0 ));
			headerLinkTo.SelectableValues.Add (new PropertyValue("ContextualTagBrowser", CommunityServer.Components.ResourceManager.GetString( "CF_ContextualTagBrowser" ), 1 ));
			headerLinkTo.SelectableValues.Add (new PropertyValue("Nothing", CommunityServer.Components.ResourceManager.GetString( "CF_Nothing" ), 2 ));
			propGroups[0].Properties.Add( headerLinkTo );

			// Sequence numbers restart at 1 in the display group. The defaults repeat those used
			// in AddContentControls.
			Property tagCloudCss = new Property("tagCloudCss", CommunityServer.Components.ResourceManager.GetString( "CF_TagCloudCss" ), PropertyType.String, 1, "CommonSidebarTagCloud" );
			tagCloudCss.DescriptionText = CommunityServer.Components.ResourceManager.GetString( "CF_TagCloudCss_Description" );
			propGroups[1].Properties.Add( tagCloudCss );

			Property tagCss = new Property("tagCss", CommunityServer.Components.ResourceManager.GetString( "CF_TagCss" ), PropertyType.String, 2, "CommonTag6,CommonTag5,CommonTag4,CommonTag3,CommonTag2,CommonTag1" );
			tagCss.DescriptionText = CommunityServer.Components.ResourceManager.GetString( "CF_TagCss_Description" );
			propGroups[1].Properties.Add( tagCss );

			// An empty default means AddContentControls leaves TagCloud.ContainerId unset.
			Property containerId = new Property( "containerId", CommunityServer.Components.ResourceManager.GetString( "CF_ContainerId" ), PropertyType.String, 3, string.Empty );
			containerId.DescriptionText = CommunityServer.Components.ResourceManager.GetString( "CF_ContainerId_Description" );
			propGroups[1].Properties.Add( containerId );

            return propGroups;
        }

		#endregion
	}
}
