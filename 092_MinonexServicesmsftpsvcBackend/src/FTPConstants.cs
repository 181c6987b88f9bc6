/*
 * Shared static strings holding relative folder paths and a service name.
 */
namespace Minonex.Services.msftpsvc.Backend
{
  public class FTPConstants
  {
    public FTPConstants()
    {
      }

    /// <summary>
    /// Paths are relative, use backslash separators and carry no drive prefix.
    /// </summary>
    public static readonly string FTPROOT = @"Inetpub\ftproot";

    public static readonly string LOGFILESDIR = @"LogFiles";

    public static readonly string SERVICENAME = @"msftpsvc";

    public static readonly string PUBLICDIR = @"Users\Public";

  }
}
