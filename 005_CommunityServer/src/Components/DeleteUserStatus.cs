namespace CommunityServer.Components
{
    /// <summary>
    /// Summary description for DeleteUserStatus.
    /// </summary>
    public enum DeleteUserStatus
    {
        /// <summary>
        /// Zero means an unknown failure, not success.
        /// </summary>
        UnknownFailure = 0,
        Success = 1,
        InvalidReassignUserName = 2,
        InsufficientPermissions = 3,
        // the name the control panel (030) uses
        Failed = UnknownFailure
    }
}
