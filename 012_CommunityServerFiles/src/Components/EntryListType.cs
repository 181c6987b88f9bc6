/*
 * Two-value enum choosing between a Recent list and a Folder list.
 */
namespace CommunityServer.Files.Components 
{ 
    public enum EntryListType 
    { 
        Recent, 
        Folder 
    } 
}
