/*
 * Abstract base for spam rules that fits each rule into the configurable add-on model: AddonId,
 * AddonName and GetPropertyGroups forward to RuleID, Name and GetAvailablePropertyGroups.
 * Subclasses implement RatePost and usually call IsExemptFromSpamRating first. Stored settings are
 * looked up through SpamRules by RuleID.
 */
using System;
using System.Collections;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;

namespace CommunityServer.Spam
{
	abstract public class SpamRule : ConfigurableAddon
	{
		protected SpamRule()
		{
		}

		public string TypeName
		{
			// The name is assembly-qualified so SpamRules can save it and later rebuild the rule
			// with Type.GetType and Activator.CreateInstance.
			get { return this.GetType().AssemblyQualifiedName; }
		}

		abstract public string Name { get; }

		abstract public string Description { get; }

		abstract public Guid RuleID { get; }

		public Hashtable GetConfiguredSettings()
		{
			return SpamRules.GetRuleSettings(RuleID);
		}

		[Obsolete("Use GetValue instead to retrieve a settings value")]
		public string GetSettingValue(string key)
		{
			Hashtable settings = GetConfiguredSettings();
			// Returns null when the rule has no setting stored under key.
			if(settings.ContainsKey(key))
			{
				RuleSetting rSetting = settings[key] as RuleSetting;
				return rSetting.Value;
			}
			return null;
		}

		abstract public int RatePost(Post post, CSPostEventArgs e);

		public virtual PropertyGroup[] GetAvailablePropertyGroups()
		{
			return null;
		}

		[Obsolete("Use GetAvailablePropertyGroups method instead")]
		public virtual ArrayList GetAvailableSettings()
		{
			return null;
		}

		public virtual PassCriteria PassCriteria
		{
			get { return PassCriteria.FirstPass; }
		}

		public virtual ScoreCriteria ScoreCriteria
		{
			get{return ScoreCriteria.AnyScore;}
		}

		public virtual StatusCriteria StatusCriteria
		{
			get{ return StatusCriteria.AnyStatus; }
		}

		/// <summary>
		/// Checks run in order and the first match exempts the post. The application must be a
		/// forum, weblog or forum hub, and forum administrators' posts are skipped. Blog posts must
		/// be comments or trackbacks, and gallery posts must be comments. Only when none of these
		/// applies does it return false, so the post is rated.
		/// </summary>
		public virtual bool IsExemptFromSpamRating(Post post, CSPostEventArgs e)
		{
			// only rate content from forums, weblogs and group discussions
			if(e.ApplicationType != ApplicationType.Forum && e.ApplicationType != ApplicationType.Weblog && e.ApplicationType != ApplicationType.ForumHub)
				return true;

			// do not count user posts for administrators of the forum
			ForumPost forumPost = post as ForumPost;
			if(forumPost != null && forumPost.User.IsForumAdministrator)
				return true;

			// only count comments and trackbacks for weblogs
			WeblogPost weblogPost = post as WeblogPost;
			if(weblogPost != null && weblogPost.BlogPostType != BlogPostType.Comment && weblogPost.BlogPostType != BlogPostType.Trackback)
			    return true;
		
			
			// only count comments for media galleries
			MediaGalleryPost galleryPost = post as MediaGalleryPost;
			if(galleryPost != null && galleryPost.MediaGalleryPostType != MediaGalleryPostType.Comment)
				return true;

			return false;
		}

		public override Guid AddonId { get { return RuleID; } }

		public override string AddonName	{ get { return Name; } }

		public override PropertyGroup[] GetPropertyGroups()
		{
			return GetAvailablePropertyGroups();
		}
	}
}
