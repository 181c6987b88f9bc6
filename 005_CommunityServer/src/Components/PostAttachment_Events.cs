using System;

namespace CommunityServer.Components
{

    /// <summary>
    /// Delegate used with the before and after PostAttachment (create, update, delete) events.
    /// </summary>
    public delegate void CSPostAttachmentEventHandler(PostAttachment attachment, CSPostAttachmentEventArgs e);


}
