/*
 * Censors the text of file gallery entries and comments when the site's censorship setting is on.
 * Both get their formatted body and subject passed through Transforms.CensorPost.
 */
namespace CommunityServer.Files.Components
{
    using CommunityServer.Components;

    public class CensorshipModule : BaseFilesFormattedBodyModule
    {
        protected override void Format(Entry entry)
        {
            if (CSContext.Current.SiteSettings.EnableCensorship)
            {
                entry.FormattedBody = Transforms.CensorPost(entry.FormattedBody);
                entry.SetSubjectRaw(Transforms.CensorPost(entry.Subject));
                // A positive PostID marks an entry that already exists, so only an edited entry
                // has its edit notes censored as well.
                if (entry.PostID > 0)
                {
                    entry.EditNotes = Transforms.CensorPost(entry.EditNotes);
                }
            }
        }

        protected override void Format(EntryComment ec)
        {
            if (CSContext.Current.SiteSettings.EnableCensorship)
            {
                ec.FormattedBody = Transforms.CensorPost(ec.FormattedBody);
                ec.SetSubjectRaw(Transforms.CensorPost(ec.Subject));
            }
        }
    }
}
