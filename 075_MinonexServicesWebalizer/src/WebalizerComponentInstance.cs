/*
 * Service component instance for Webalizer that supplies the shared ID and an icon file name. It
 * returns null for shortcuts, the overview page and the edit page, so it offers no links or pages
 * of its own.
 */
using System;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.Webalizer
{
	public class WebalizerComponentInstance : ServiceComponentInstance
	{
		public WebalizerComponentInstance() : base()
		{
		}
		
		public override ServiceComponentID PluginID
		{
			get { return CommonDefinitions.ServiceComponentID; }
		}
		
		public override ShortcutLink[] Shortcuts 
		{
			get { return null; }
		}
		
		public override String Icon
		{
			get { return "webalizer.gif"; }
		}
		
		public override String OverviewPage
		{
			get { return null; }
		}
		
		public override String EditPage
		{
			get { return null; }
		}
	}
}
