/*
 * Feeds a tag cloud with wiki tags and builds the link behind each tag. DataSource loads the tags
 * once and caches them. They are scoped to the current wiki, left empty inside a hub without a
 * wiki, or taken site-wide otherwise, and narrowed by FilterTags when it is set. When tags link to
 * all content with tags, GetTagUrl adds the clicked tag to the current filter and routes to the
 * hub, wiki or site tag browser.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;


namespace CommunityServer.Wikis.Controls
{
	public class TagCloud : BaseTagCloud
	{
    private List<ITag> _tags;

    public override object DataSource
    {
      get
      {
        if (_tags == null)
        {
          Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
          if (wiki != null)
          {
            if(FilterTags != null)
              _tags = Globals.MakeList<ITag>(Components.Wikis.GetTags(wiki, FilterTags));
            else
              _tags = Globals.MakeList<ITag>(Components.Wikis.GetTags(wiki));
          }
          else if(WikiControlUtility.Instance().GetCurrentHub(this) != null)
          {
            // Inside a hub with no current wiki, the cloud stays empty rather than falling back to
            // site-wide tags.
            _tags = new List<ITag>();
          }

          // Reached when neither a wiki nor a hub is current, so site-wide tags are loaded.
          if(_tags == null)
          {
            if(FilterTags != null)
              _tags = Globals.MakeList<ITag>(Components.Wikis.GetTags(FilterTags));
            else
              _tags = Globals.MakeList<ITag>(Components.Wikis.GetTags());
          }
        }

        return _tags;
      }

      set
      {
        if (value is List<ITag>)
        {
          _tags= value as List<ITag>;
        }
        else
        {
          throw new System.InvalidCastException("DataSource must be a valid List<ITag> object");
        }
      }
    }

    protected override string GetTagUrl(string tagName)
    {
      if (LinkTagsTo == TagCloudLinkTo.AllContentWithTags)
      {
        string[] tagsToAdd;

        // Example: FilterTags {"a","b"} and a click on "c" give {"a","b","c"}. With no filter, the
        // URL carries just "c".
        if(FilterTags == null)
          tagsToAdd = new string[] {tagName};
        else
        {
          List<string> existingTags = new List<string>(FilterTags);
          existingTags.Add(tagName);
          tagsToAdd = existingTags.ToArray();
        }

        Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
        if(wiki != null)
        {
          // A wiki with a Hub links to the hub's tag browser by its ApplicationKey, and other
          // wikis link to their own browser. With no wiki, the link goes to the site-wide browser.
          if(wiki.Hub != null)
            return Hubs.Components.HubUrls.Instance().TagsBrowser(wiki.Hub.ApplicationKey, tagsToAdd);
          return WikiUrls.Instance().TagBrowser(wiki, tagsToAdd);
        }
        
        return WikiUrls.Instance().TagBrowser(tagsToAdd);
      }
      else
      {
        return base.GetTagUrl(tagName);
      }
    }
  }
}
