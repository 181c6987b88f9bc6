namespace CommunityServer.Components
{            
    public enum DisplayLevel
    {
        /// <summary>
        /// Ordered from the narrowest audience to the widest.
        /// </summary>
        None,
        AdministratorsAndModerators,
        Everyone,
        // the name the control panel (030) uses
        AdminsAndModerators = AdministratorsAndModerators
    }
}
