/*
 * Describes the Roller application to the host: its application type, its localized name, and an
 * on/off flag stored in ReaderConfiguration. Tags are not supported.
 */
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Reader.Components
{
	public class RollerApplication : EmptyCSApplicationData
  {
  public override ApplicationType ApplicationType
  {
    get
    {
      return ApplicationType.Roller;
    }
  }
	public override string Name
	{
		get
		{
			return ResourceManager.GetString("roller");
		}
	}



  public override bool Enabled
  {
    get
    {
        return ReaderConfiguration.Instance().RollerEnabled;
    }
  }



  public override void SetEnabledStatus(bool enabled)
  {
    // The flag is set on the configuration object and persisted by Save, which is where Enabled
    // reads it back from.
    ReaderConfiguration config = ReaderConfiguration.Instance(false);
    config.RollerEnabled = enabled;
    config.Save();
  }


  public override bool SupportsTags
  {
    get
    {
      return false;
    }
  }
	}
}
