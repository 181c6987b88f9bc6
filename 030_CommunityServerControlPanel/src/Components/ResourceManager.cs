using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Components
{
    /// <summary>
    /// Utility class for loading and manipulating resources
    /// </summary>
    public class ResourceManager
    {
        /// <summary>
        /// Load a string resource
        /// </summary>
        public static string GetString(string name)
        {
            // Looks the name up in the control panel's own resource file, not in the default one.
            return CommunityServer.Components.ResourceManager.GetString(name, "ControlPanelResources.xml");
        }
    }
}
