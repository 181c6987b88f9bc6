using System;
using System.Collections;
using System.Security.Principal;
using Minonex.WVH;
using Minonex.Remoting.WebHosting;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Lib.Backend;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.WebHosting.Backend
{
  public class WebHostingVirtualServiceUser : VirtualServiceUser
  {
    private const string c_fs = "fsdata";
    private string m_username;
    private WebHostingInterface m_RemoteObject;
    // Provisioning Variables exported to XML

    public WebHosting_VSCU_Config config;
    private WebHostingConfig vsConfig;

    /// <summary>
    /// Indicates that the maxmimum number of users activated was reached.
    /// </summary>
    [Serializable]
    public class MaxWebhostingUsersReachedException : SDPException
    {
      public const string message     = "Unable to provision User : {0}. Maximum allowed users reached for organization.";
      public const string description = "";
      public MaxWebhostingUsersReachedException(string user)
        : base(message, description, user)
      {
      }

      public MaxWebhostingUsersReachedException(string user, Exception innerException)
        : base(innerException, message, description, user)
      {
      }
    }

    /// <summary>
    /// Needed for localized messages kept in the language catalogs (PO files).
    /// </summary>
    /// <param name="str">String to be translated.</param>
    /// <returns>A new string with the tokenized values replaced by localized ones.</returns>
    public static string _(string str)
    {
      // Returns the message ID unchanged; the log messages are keyed by these IDs.
      return str;
    }

    //import parameters
    [Import("homedir", PluginType.Server)]
    StringProperty HomeDirectory;
    [Import("Server", PluginType.Server)]
    StringProperty Server;

    public WebHostingVirtualServiceUser(VirtualServiceUserInfo info, IVirtualService service,
        UserData user, VSCUInstantiator i)
      : base(info, service, user, i)
    {
      string remoteserver = Server.Invoke();
      this.m_username = user.UserName;
      // The limit and current count are held in the service's shared config, so all users of this
      // service are counted against the same cap.
      this.vsConfig = (WebHostingConfig)((ConfigData)service.Data).config.GetMapper(typeof(WebHostingConfig));

      // In appliance mode the service object is created in process; otherwise a .NET Remoting
      // proxy is opened over TCP port 19638 on the configured server.
      if (Constants.APPLIANCE_MODE)
        m_RemoteObject = new WebHostingRemoteService();
      else
        m_RemoteObject = (WebHostingInterface)Activator.GetObject(typeof(WebHostingInterface),
          "tcp://" + remoteserver + ":19638/WebHosting");
    }

    public override void Provision()
    {
      // A MaxUsers of -1 means no limit; otherwise provisioning is refused once the count reaches
      // the cap, e.g. MaxUsers 10 with 10 users already counted throws.
      if (vsConfig.MaxUsers != -1 && vsConfig.CurrentUsersCount >= vsConfig.MaxUsers)
        throw new MaxWebhostingUsersReachedException(m_username);

      // Get HomeDirectory
      string homedir = this.HomeDirectory.Invoke();
      // Compute user home directory
      string strUserHomeDir = homedir + "\\Users\\" + m_username;

      // Build hashtable of parameters
      Hashtable parms = new Hashtable();
      parms.Add("userhomedir", strUserHomeDir);
      parms.Add("username", m_username);

      m_RemoteObject.ProvisionWebHostingUser(ref parms);

      // Set config
      this.config.homedir = strUserHomeDir;
      // The count rises only after the remote call returns, so a failed remote provisioning leaves
      // the user count unchanged.
      vsConfig.CurrentUsersCount++;
    }

    public override void Destroy()
    {
      // Get HomeDirectory
      string homedir = this.HomeDirectory.Invoke();

      // Build hashtable of parameters
      Hashtable parms = new Hashtable();
      parms.Add("userhomedir", homedir + "\\Users\\" + m_username);

      m_RemoteObject.DestroyWebHostingUser(ref parms);
      // Decremented only when the remote removal returns without throwing; the count is never
      // checked against zero here.
      vsConfig.CurrentUsersCount--;
    }

    [ExecutionTimeout(ExecutionTimeoutType.Upgrade)]
    public override void Export(string datafolderpath)
    {
      //store only the files. The subscription configuration will be handled by subscription service
      ActionLog.Info(_("MSGID_WVH_2FF25DA9"));
      ActionLog.Info(_("MSGID_WVH_25E2CB15"), datafolderpath);
      try
      {
        // Export and Import must build the same subfolder under the data folder, or Import will
        // not find the exported files.
        string filesdir = string.Format("{0}\\{1}", datafolderpath, c_fs);

        //get homedir from config
        string homedir = config.homedir;

        // Export failures are logged as warnings and swallowed, so the upgrade continues even when
        // no files were copied out.
        m_RemoteObject.ExportWebHostingUser(homedir, filesdir);
      }
      catch (Exception ex)
      {
        ActionLog.Warn(_("MSGID_WVH_1DC5F1A"), ex.Message);
      }
    }

    [ExecutionTimeout(ExecutionTimeoutType.Upgrade)]
    public override void Import(string datafolderpath)
    {
      //import only the files. The subscription configuration will be handled by subscription service
      ActionLog.Info(_("MSGID_WVH_2FF25DA9"));
      ActionLog.Info(_("MSGID_WVH_25E2CB15"), datafolderpath);
      try
      {
        string filesdir = string.Format("{0}\\{1}", datafolderpath, c_fs);

        //get homedir from config
        string homedir = config.homedir;

        // The direction is reversed from Export: files go from the data folder back into the
        // stored home directory, which must already be set in config.
        m_RemoteObject.ImportWebHostingUser(filesdir, homedir);
      }
      catch (Exception ex)
      {
        ActionLog.Warn(_("MSGID_WVH_1BD8CF03"), ex.Message);
      }
    }
  }
}
