namespace CommunityServer.Files.Components 
{ 
    /// <summary>
    /// Fields by which file gallery entries can be sorted.
    /// </summary>
    public enum EntriesSortBy 
    { 
        Subject, 
        Author, 
        Comments, 
        Views, 
        PostDate, 
        Rating, 
        Downloads 
    } 
}
