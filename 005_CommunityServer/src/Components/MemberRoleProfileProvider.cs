/*
 * Supplies one process-wide MemberRoleProfileProvider, which exposes roles, membership and
 * profiles. It is created once from the type named in the MemberRoleProfileProvider configuration
 * entry.
 */
using System;

namespace CommunityServer.Components
{
    public abstract class MemberRoleProfileProvider
    {
        public abstract IRoles          Roles { get; }
        public abstract IMembership     Members { get; }
        public abstract IProfiles       Profiles { get; }

        static readonly MemberRoleProfileProvider murp;
        public MemberRoleProfileProvider()
        {}

        /// <summary>
        /// Runs once, before first use. With no configuration entry the instance stays null. An
        /// empty type, a type that can't be loaded, or a type that is not this class each throw,
        /// which callers see as a TypeInitializationException.
        /// </summary>
        static MemberRoleProfileProvider()
        {
            CommunityServer.Configuration.CSConfiguration cspConfiguration = CommunityServer.Configuration.CSConfiguration.GetConfig();

            Valbeto.Common.Components.Provider murpProviderType = cspConfiguration.Providers["MemberRoleProfileProvider"] as Valbeto.Common.Components.Provider;
            if (murpProviderType != null)
            {
                if (Globals.IsNullorEmpty(murpProviderType.Type))
                    throw new Exception("MemberUserRoleProvider provider found, but no type attribute was specified");

                Type type = Type.GetType(murpProviderType.Type);
                if (type == null)
                    throw new Exception(string.Format("MemberUserRoleProvider Provider Type {0} could not be loaded", murpProviderType.Type));

                murp = Activator.CreateInstance(type) as MemberRoleProfileProvider;
                if (murp == null)
                    throw new Exception("MemberUserRoleProvider could not be loaded from the type " + murpProviderType.Type);
            }
        }

        /// <summary>
        /// Returns the shared instance, which is null when no provider is configured.
        /// </summary>
        public static MemberRoleProfileProvider Instance()
        {
            return murp;
        }
    }
}
