using System.Xml;
using Valbeto.Tasks;

namespace CommunityServer.Components
{
    public class AnonymousUserJob : ITask
    {
        public AnonymousUserJob()
        { }

        #region ITask Members

        /// <summary>
        /// Executes a task.
        /// </summary>
        /// <param name="node">An XML node corresponding to the task configuration.</param>
        public void Execute(XmlNode node)
        {
            // CleanUsers runs once for each site settings id.
            SiteSettingsManager.IterateSiteSettings(new SiteSettingsListIterator(CleanUsers));
        }

        /// <summary>
        /// Creates the context for this settings id before both clears and unloads it after them.
        /// </summary>
        private void CleanUsers(int settingsid)
        {
            CSContext context = CSContext.Create(settingsid);

			// Clear out the anonymous list, use a 5 minute timeout
			UsersOnline.ClearGuests(5);

			// Clear out the user list, use a 10 minute timeout
			UsersOnline.ClearMembers(10);

            CSContext.Unload();

        }

        #endregion
    }

}
