/*
 * Checks attachment uploads against the current blog's attachment settings. The blog comes from
 * DataSource, which resolves it from the control's context on first read unless a Weblog was
 * assigned. Assigning any other value, including null, throws InvalidCastException.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
    public class UploadWeblogPostAttachmentForm : UploadPostAttachmentFormBase
    {
        private Weblog _blog;

        #region Public Properties
        public override object DataSource
        {
            get
            {
                if (_blog == null)
                {
                    _blog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
                }
                return _blog;
            }
            set
            {
                if (value is Weblog)
                {
                    _blog = value as Weblog;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Weblog object");
                }
            }
        }

        #endregion

        #region Protected Methods

        protected override bool IsFileValid(string filename, bool isRemote, int contentLengthBytes, ref string message)
        {
            Weblog blog = DataSource as Weblog;
            if (blog == null)
            {
                // With no blog available, every file is rejected.
                return false;
            }

            CSContext context = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
            // Blog administrators skip the extension check entirely. For other users, when
            // extension validation is on, a filename that the configured regex does not match
            // fails with a message.
            if (!context.User.IsBlogAdministrator)
            {
                WeblogAttachmentSettings weblogAttachmentSettings = WeblogConfiguration.Instance().AttachmentSettings;

                if (weblogAttachmentSettings.ValidateExtensions && !weblogAttachmentSettings.ValidationRegex.IsMatch(filename))
                {
                    // The configured extension list is split on commas and rejoined with
                    // comma-space for display, so "jpg,png" is shown as "jpg, png".
                    message =
                        string.Format(
                            ResourceManager.GetString("UploadAttachment_InvalidFileExtension"),
                            string.Join(", ", weblogAttachmentSettings.Extensions.Split(",".ToCharArray())));
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
