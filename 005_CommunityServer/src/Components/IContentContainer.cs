/*
 * Holds content and reports its application type, a title rendered for a target, its URI and its
 * hub.
 */
using System;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Components
{
    public interface IContentContainer
    {
        ApplicationType ApplicationType
        { get; }

        string TitleHtml(PostTarget target);

        Uri Uri { get; }

        Hub Hub { get; }
    }
}
