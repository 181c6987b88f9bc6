/*
 * Describes the Perl component instance to the service frontend: it reports the shared Perl
 * ServiceComponentID and an icon file name, and returns null for shortcuts, overview page and edit
 * page.
 */
namespace Minonex.Services.Perl
{
	using Minonex.WVH.ServiceFrontendPlugin;
	using Minonex.WVH;

	public class PerlComponentInstance : ServiceComponentInstance
	{
		public PerlComponentInstance()
		{ }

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
				return null;
			}
		}

		public override string Icon
		{
			get
			{
				return "perl.gif";
			}
		}

		public override string OverviewPage
		{
			get
			{
				return null;
			}
		}

		public override string EditPage
		{
			get
			{
				return null;
			}
		}
	}
}
