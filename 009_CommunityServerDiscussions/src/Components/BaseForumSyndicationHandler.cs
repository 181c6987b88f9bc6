/*
 * Supplies the forum that a forum feed syndicates, along with the cache lifetime and base URL used
 * to build the feed. CurrentForum reads the forum from the request context on first access. It
 * throws when no forum is found and checks the current user's read permission. It then keeps the
 * forum in a field, and ContentForSyndication and later reads return that field.
 */
using System.Web;
using Valbeto.Glow;
using CommunityServer;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
    public abstract class BaseForumSyndicationHandler : BaseSyndicationHandler
    {
        private Forum _forum;
        private ForumConfiguration _forumConfig;

        #region service helper properties

        /// <summary>
        /// Retrieves the current forum for the forum rss feed
        /// </summary>
        /// <returns>The forum or aggregate forum</returns>
        public Forum CurrentForum
        {
            get
            {
                // The lookup and permission check run only while the field is null. Later reads
                // return the stored forum without checking access again.
                if (_forum == null)
                {
                    // returns null if there is no current forum, this happens on the search feed
                    _forum = CSContext.Current.GetCurrent<Forum>();

                    // When no forum is found, the field stays null and the exception is thrown, so
                    // the next read repeats the lookup.
                    if (_forum == null)
                    {
                        throw new CSException(CSExceptionType.ForumNotFound);
                    }

                    Permissions.AccessCheck(_forum, Permission.Read, CSContext.Current.User);
                }

                return _forum;
            }
        }

        public override CommunityServer.Components.IViewableContent ContentForSyndication
        {
            get { return CurrentForum; }
        }

        protected ForumConfiguration ForumConfig
        {
            get
            {
                if (null == _forumConfig)
                {
                    _forumConfig = ForumConfiguration.Instance();
                }
                return _forumConfig;
            }
            set { _forumConfig = value; }
        }

        protected override int CacheTime
        {
            // The configured window is in seconds and goes through the cache's second-factor
            // calculation before it is reported as the feed's cache time.
            get { return CSCache.SecondFactorCalculate(ForumConfig.RssCacheWindowInSeconds) ; }
        }


        protected override string BaseUrl
        {
            get
            {
                // Built from the current request's URL, so feed links follow the host the request
                // arrived on.
                return Globals.HostPath(Context.Request.Url);
            }
        }
        #endregion
    }
}
