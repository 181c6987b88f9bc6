using System.Runtime.CompilerServices;

// The services (032) page their queries with Utilities' defaults.
[assembly: InternalsVisibleTo("CommunityServer.WebServices.Services")]
