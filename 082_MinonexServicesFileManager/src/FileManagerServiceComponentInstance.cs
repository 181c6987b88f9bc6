/*
 * Describes the file manager as a service component instance by reporting the shared ID from
 * CommonDefinitions and an icon file, and by returning null for shortcuts, overview page and edit
 * page.
 */
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// Summary description for FileManagerServiceComponentInstance.
	/// </summary>
	public class FileManagerServiceComponentInstance : ServiceComponentInstance
	{
		public FileManagerServiceComponentInstance()
		{
		}

		public override ServiceComponentID PluginID
		{
			get
			{
				return CommonDefinitions.ServiceComponentID;
			}
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				// No shortcuts at this level; FileManagerVirtualServiceComponent supplies them
				// instead.
				return null;
			}
		}

		public override string Icon
		{
			get
			{
				return "filemanager.gif";
			}
		}

		public override string OverviewPage
		{
			get
			{
				// May return null
				return null;
			}
		}

		public override string EditPage
		{
			get
			{
				// May return null
				return null;
			}
		}
	}
}
