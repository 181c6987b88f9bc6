namespace Minonex.Services.mail
{
	using System.Collections;
	using Minonex.WVH;
	using Minonex.WVH.ServiceFrontendPlugin;
	using Minonex.WVH.ServiceFrontendPlugin.Fields;
	using Minonex.CP.Lib;
	using Minonex.Lib.Core;
	using Minonex.Lib.Web;
	
	
	/// <summary>
	/// Describes the mail component at organisation level. It hands out option forms for each mode,
	/// builds the shortcut menu from the feature switches in Config, and declares a quota object.
	/// The site-plan and form methods are pairwise alike: each builds a new OptionsForm, and only
	/// the mode differs.
	/// </summary>
	public class MailVirtualServiceComponent : VirtualServiceComponent
	{
		/// <summary>
		/// Read by Shortcuts with no null check, so it must be set before shortcuts are requested.
		/// </summary>
		public mailVSCConfig Config;

		public override ServiceComponentID PluginID 
		{ 
			get { return CommonDefinitions.ServiceComponentID; }
		}

		/// <summary>
		/// Site plans and plain forms share the OptionsForm class; a new form is built on every
		/// call.
		/// </summary>
		public override ServiceComponentForm CreateSitePlan ()
		{                                                                               
			return new OptionsForm (ServiceComponentForm.Modes.Create);
		}                                                                               

		public override ServiceComponentForm EditSitePlan()                                  
		{                                                                               
			return new OptionsForm (ServiceComponentForm.Modes.Edit);                     
		}                                                                               

		public override ServiceComponentForm OverviewSitePlan()
		{                                                                               
			return new OptionsForm (ServiceComponentForm.Modes.Overview);
		}                                                                               

		public override ServiceComponentForm CreateForm ()
		{                                                                               
			return new OptionsForm (ServiceComponentForm.Modes.Create);
		}                                                                               

		public override ServiceComponentForm EditForm()                                  
		{                                                                               
			return new OptionsForm (ServiceComponentForm.Modes.Edit);                     
		}                                                                               

		public override ServiceComponentForm OverviewForm()
		{                                                                               
			return new OptionsForm (ServiceComponentForm.Modes.Overview);
		}                                                                               

		public override string EditPage 
		{ 
			get { return null; }
		}

		public override string OverviewPage
		{ 
			get { return "overview.aspx"; }
		}

		public override string Icon
		{ 
			get { return "mail.gif"; }
		}      

		public override ShortcutLink[] Shortcuts 
		{
			// The order is fixed: overview first, then each enabled feature (distribution lists,
			// spam filters, domain aliases, mailing lists), then catch-all user last. For example,
			// with only spam filters enabled the result holds three links: overview, spam filters
			// and catch-all. Every icon path is prefixed with Globals.IconPath.
			get
			{
				ArrayList ShortCutList = new ArrayList();
                ShortCutList.Add(new ShortcutLink(_("MSGID_MAIL_222564C8"),
                    Globals.IconPath + @"MailOverview.gif",
                    @"overview.aspx", null));

				// Hide each of the links
				if (Config.EnableDistributionLists == true)
				{
					ShortCutList.Add(new ShortcutLink(_("MSGID_MAIL_31728953"),
                        Globals.IconPath + @"DistributionLists.gif",
                        @"ListDistributionLists.aspx", null));
				}

				if (Config.EnableSpamFilters == true)
				{
					ShortCutList.Add(new ShortcutLink(_("MSGID_MAIL_33A5855B"),
                        Globals.IconPath +  @"SpamFilters.gif",
                        @"ListSpamFilters.aspx", null));
				}

				if (Config.EnableDomainAliases == true)
				{
					ShortCutList.Add(new ShortcutLink (_("MSGID_MAIL_2B6C442"),
                    Globals.IconPath + @"DomainAliases.gif",
                    @"ListDomainAliases.aspx", null));
				}

				if (Config.EnableMailingLists == true)
				{
					ShortCutList.Add(new ShortcutLink(_("MSGID_MAIL_312E8CC5"),
                        Globals.IconPath + @"MailingLists.gif",
                        @"ListMailingLists.aspx", null));
				}

				ShortCutList.Add(new ShortcutLink(_("MSGID_MAIL_32B4C627"),
                    Globals.IconPath + @"CatchallUser.gif",
                    @"CatchallUser.aspx", null));
                 
				if (ShortCutList.Count == 0) 
				{
					return null;
				}
                  
				return (ShortcutLink[])ShortCutList.ToArray(typeof(ShortcutLink));  
			}

		}

		public override QuotaObject[] QuotaObjects 
		{
			get 
			{
				//
				//	Create and return an administrator buffer quota object, with 5000 
				//	allocation at the org level
				//
				QuotaObject[] or;
				or = new QuotaObject[2];

				// The second argument matches the component GUID in CommonDefinitions. The 5000 is
				// the allocation the comment above describes.
				or[1] = new QuotaObject ("A053B184-325C-4f0b-9F45-0A3E095667CE",
					"F1A598E5-D41E-412d-9860-A84BDFA4CA5E",
					5000);
                                
				return or;

			}
		}
	}
}
