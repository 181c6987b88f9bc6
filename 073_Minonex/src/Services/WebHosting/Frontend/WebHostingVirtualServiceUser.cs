/*
 * User-level counterpart of the WebHosting service. It shares the plugin ID and icon but returns
 * null for every form, the shortcuts, and the overview and edit pages.
 */
using System;
using Minonex.Lib.UI.I18N;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.WebHosting.Frontend
{
	public class WebHostingVirtualServiceUser : VirtualServiceUser
	{
		/// <summary>
		/// Holds the user-level config type, which is distinct from WebHostingConfig.
		/// </summary>
		public WebHosting_VSCU_Config Config;

		public override ServiceComponentID PluginID
		{
			get { return CommonDefinitions.PluginID; }
		}

		#region Form specific methods

		public override ServiceComponentForm CreateForm()
		{
			return null;
		}

		public override ServiceComponentForm EditForm()
		{
			return null;
		}

		public override ServiceComponentForm OverviewForm()
		{
			return null;
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				return null;
			}
		}

		public override String Icon
		{
			get
			{
				return "webhosting.gif";
			}
		}

		public override String OverviewPage
		{
			get { return null; }
		}

		public override String EditPage
		{
			get { return null; }
		}
		#endregion
	}
}
