/*
 * Record of email, section, user and settings IDs, all defaulting to -1.
 */
namespace CommunityServer.MailGateway.MailRoom
{
    public class EmailHash
    {

        public long EmailID = -1;
        public int SectionID = -1;
        public int UserID = -1;
        public int SettingsID = -1;

    }
}
