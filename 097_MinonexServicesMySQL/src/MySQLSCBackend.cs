using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.MySQL
{
  /// <summary>
  /// Summary description for ServiceComponentBackend.
  /// </summary>
  public class MySQLSCBackend : ServiceComponentBackendWrapper
  {
    /// <summary>
    /// Adds no members; all behaviour comes from ServiceComponentBackendWrapper.
    /// </summary>
    public MySQLSCBackend() { }
  }
}
