using System;

namespace CommunityServer.Components
{
    /// <summary>
    /// The primary interface for content that a user can browse by posts
    /// 
    /// For example a tag, section or user.
    /// </summary>
    public interface IViewableContent
    {
        ApplicationType ApplicationType { get; }

        User User { get; }

        DateTime Date { get; }

        Uri Uri { get; }

        /// <summary>
        /// Title and content render per PostTarget, so one item can give different HTML for each
        /// target.
        /// </summary>
        string TitleHtml(PostTarget target);

        string ContentHtml(PostTarget target);

        IContentContainer Container { get; }
    }

}
