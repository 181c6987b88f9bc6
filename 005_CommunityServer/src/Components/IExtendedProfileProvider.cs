using System;
using System.Collections.Generic;

using CommunityServer.Common;

namespace CommunityServer.Components
{
    /// <summary>
    /// Fetches profile data for many users in one call, keyed by user name.
    /// </summary>
    public interface IExtendedProfileProvider
    {
        /// <summary>
        /// Gets the profile data for a list of users.
        /// </summary>
        /// <param name="usernames">The usernames you wish to get profile data for.</param>
        /// <returns>A IDictionary[string, ProfileData] object that contains the profile data for each user.</returns>
        ///<exception cref="CommunityServer.Common.ArgumentException"></exception>
        ///<exception cref="CommunityServer.Common.ArgumentNullOrEmptyException"></exception>
        IDictionary<string, ProfileData> GetProfileData(IList<string> usernames);
    }
}
