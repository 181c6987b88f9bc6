namespace CommunityServer.Components
{
    /// <summary>
    /// Summary description for IConnectionStringName.
    /// </summary>
    public interface IConnectionStringName
    {
        /// <summary>
        /// Both readable and writable.
        /// </summary>
        string ConnectionStringName
        { get; set; }
    }
}
