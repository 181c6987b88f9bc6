namespace CommunityServer.WebServices.Services.Common
{
    using System;
    using System.Configuration;
    using System.Xml;
    using CommunityServer.Components;

    /// <summary>
    /// Application configuration instance for the REST services
    /// </summary>
    public class RestConfiguration : ApplicationConfiguration
    {
        #region Configuration Properties

        private string[] _roles;

        #endregion

        /// <summary>
        /// Retrieves the XML configuration section that relates to this configuration class.
        /// </summary>
        protected override string ConfigSection
        {
            get { return "CommunityServer/Rest"; }
        }

        public override ApplicationType ApplicationType
        {
            get { return ApplicationType.Rest; }
        }

        public string[] Roles
        {
            get { return _roles; }
            set { _roles = value; }
        }

        /// <summary>
        /// Retrieves the current configuration object.
        /// </summary>
        /// <returns>A configuration instance.</returns>
        public static RestConfiguration Instance()
        {
            return Instance(true);
        }

        /// <summary>
        /// Retrieves the current configuration object.
        /// </summary>
        /// <returns>A configuration instance.</returns>
        public static RestConfiguration Instance(bool useCache)
        {
            return Instance(thisType, useCache) as RestConfiguration;
        }

        /// <summary>
        /// Parses the XML configuration that relates to this object.
        /// </summary>
        /// <param name="node">A configuration XmlNode</param>
        protected override void Initialize(XmlNode node)
        {
            base.Initialize(node);

            if (node != null)
            {
                XmlAttribute rolesAttribute = node.Attributes["roles"];
                if (rolesAttribute != null)
                {
                    Roles = rolesAttribute.Value.Split(';');
                }
            }
        }

        public static bool CanAccessRest()
        {
            return CanAccessRest(CSContext.Current.User);
        }

        public static bool CanAccessRest(string username)
        {
            User user = Users.GetUser(username);
            return CanAccessRest(user);
        }

        public static bool CanAccessRest(User user)
        {
            if (user == null)
                return false;

            RestConfiguration configuration = Instance();
            if (!configuration.Enabled)
                return false;

            if (configuration.Roles == null || configuration.Roles.Length == 0)
                return true;

            return user.IsInRoles(configuration.Roles);
        }

        /// <summary>
        /// Stores the current Type.  This reduces calls to GetType() which are expensive.
        /// </summary>
        private static readonly Type thisType = typeof(RestConfiguration);
    }
}
