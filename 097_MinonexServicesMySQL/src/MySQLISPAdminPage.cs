using Minonex.CP.ispadmin;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.MySQL
{
  /// <summary>
  /// Service Component admin dialog class
  /// </summary>
  public class MySQLISPAdminPage : ServiceComponentInstancePage
  {
    private MySQLSCBackend _SCBackend;

    /// <summary>
    /// The backend object corresponding to this SC instance.
    /// </summary>
    protected virtual MySQLSCBackend SCBackend
    {
      // Built on first access and cached, so one page instance shares a single backend object.
      get
      {
        if (null == _SCBackend)
        {
          _SCBackend = new MySQLSCBackend();
        }

        return _SCBackend;
      }
    }
  }
}
