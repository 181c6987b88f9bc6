using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Reader.Controls
{
	public abstract class RollerTemplatedWebControl : FeedReaderTemplatedWebControl
	{
    public RollerTemplatedWebControl() : base()
    {
    }

    protected override void Authorize()
    {
      //do nothing, because we want to allow anonymous access
    }
	}
}
