using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A label whose text is the resource ResourceName (of ResourceFile, default the site's
	/// resources) in the user's language.
	/// </summary>
	public class ResourceLabel : Label
	{
		public virtual string ResourceName
		{
			get { return ViewState["ResourceName"] as string; }
			set { ViewState["ResourceName"] = value; }
		}

		public virtual string ResourceFile
		{
			get { return ViewState["ResourceFile"] as string; }
			set { ViewState["ResourceFile"] = value; }
		}

		public override string Text
		{
			get
			{
				if (!string.IsNullOrEmpty(ResourceName))
					return ResourceManager.GetString(ResourceName, ResourceFile);
				return base.Text;
			}
			set { base.Text = value; }
		}
	}
}
