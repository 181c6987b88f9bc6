/*
 * Identifies one item of search content by content ID, application type name and settings ID, the
 * form SQLData passes to its queue procedure and builds from queue rows.
 */
namespace CommunityServer.EnterpriseSearch.Components
{
    using CommunityServer.Components;

    public class IndexedContent
    {
        private int _contentId;
        private string _applicationType;
        private int _settingsId;

        public IndexedContent(int contentId, string applicationType)
        {
            _contentId = contentId;
            _applicationType = applicationType;
        }

        /// <summary>
        /// The enum overload stores the enum's ToString() name, so it yields the same string as
        /// passing that name to the string overload.
        /// </summary>
        public IndexedContent(int contentId, ApplicationType applicationType)
        {
            _contentId = contentId;
            _applicationType = applicationType.ToString();
        }

        /// <summary>
        /// Chaining sets the ID and type first; a settingsId below 1 here still defers to the
        /// context value on first read.
        /// </summary>
        public IndexedContent(int contentId, string applicationType, int settingsId)
            : this(contentId, applicationType)
        {
            _settingsId = settingsId;
        }

        public IndexedContent(int contentId, ApplicationType applicationType, int settingsId)
            : this(contentId, applicationType)
        {
            _settingsId = settingsId;
        }

        public int ContentId
        {
            get { return _contentId; }
        }

        public string ApplicationType
        {
            get { return _applicationType; }
        }

        public int SettingsId
        {
            get
            {
                // Any value below 1, including the unset default of 0, is replaced on first read
                // by the current context's SettingsID and cached, so later reads return that value
                // without asking the context again; reading it needs CSContext.Current to be
                // available.
                if (_settingsId < 1)
                    _settingsId = CSContext.Current.SettingsID;
                return _settingsId;
            }
        }
    }
}
