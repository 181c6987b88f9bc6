namespace Minonex.Services.mail
{
	using System.IO;
	using System.Collections;
	using Minonex.WVH;
	using Minonex.WVH.ServiceFrontendPlugin; 
	using Minonex.WVH.ServiceFrontendPlugin.Fields;
	using Minonex.CP.Lib;
  
	/// <summary>
	/// Describes the mail component for a single user. It hands out user option forms built with
	/// the organisation-level config, and builds user shortcuts from the per-user switches in
	/// Config. It also builds a parent action for user aliases from the organisation switch in
	/// VSCConfig.
	/// </summary>
	public class MailVirtualServiceComponentUser : VirtualServiceComponentUser
	{
		public mailVSCUConfig Config;
		/// <summary>
		/// Organisation-level settings; each user form gets it, and ParentActions reads
		/// EnableUserAliases from it without a null check.
		/// </summary>
		private mailVSCConfig VSCConfig;
		public static string ComponentName
		{ 
			get { return CommonDefinitions.ComponentName; }
		}

		public static string ComponentVersion
		{ 
			get { return CommonDefinitions.ComponentVersion; }
		}

		public string LongName
		{ 
			get { return CommonDefinitions.LongName; } 
		}

		/// <summary>
		/// Builds the same name-and-version pair as CommonDefinitions.ServiceComponentID, as a new
		/// object on each read.
		/// </summary>
		public override ServiceComponentID PluginID 
		{ 
			get { return new ServiceComponentID( ComponentName, ComponentVersion); }
		}

		public override ServiceComponentForm CreateForm ()
		{                                                                               
			return new UserOptions (ServiceComponentForm.Modes.Create,VSCConfig);
		}                                                                               

		public override ServiceComponentForm EditForm()                                  
		{                                                                               
			return new UserOptions (ServiceComponentForm.Modes.Edit,VSCConfig);                     
		}                                                                               

		public override ServiceComponentForm OverviewForm()
		{                                                                               
			return new UserOptions (ServiceComponentForm.Modes.Overview,VSCConfig);
		} 

		public override ShortcutLink[] ParentActions
		{
			get
			{
				ArrayList ShortCutList = new ArrayList();
				// When user aliases are off there is no parent action at all; otherwise there is
				// exactly one link, to the alias list.
				if (VSCConfig.EnableUserAliases == false)
				{
					return null;
				}
				
				ShortCutList.Add(new ShortcutLink(_("MSGID_MAIL_33C352C0"),@"ListUserAliases.aspx"));
				return (ShortcutLink[])ShortCutList.ToArray(typeof(ShortcutLink));              
			}
		}

		public override ShortcutLink[] Shortcuts 
		{
			get
			{
				ArrayList ShortCutList = new ArrayList();
				
				// The overview link is always first. Forwards and autoresponders follow only when
				// their per-user switch is on. For example, with forwards on and autoresponders
				// off, the result holds overview and forwards.
				ShortCutList.Add (new ShortcutLink(_("MSGID_MAIL_C3AA40D"),
                    @"Overview.aspx"));

				if (Config.UserEnableForwards == true)
				{
					ShortCutList.Add(new ShortcutLink(_("MSGID_MAIL_10F46DC9"),
                        @"ListUserForwards.aspx"));
				}

				if (Config.UserEnableAutoresponders == true)
				{
					ShortCutList.Add(new ShortcutLink(_("MSGID_MAIL_30FADC8A"),
                        @"SetupAutoResponder.aspx"));
				}

				if (ShortCutList.Count == 0) 
				{
					return null;
				}
                  
				return (ShortcutLink[])ShortCutList.ToArray(typeof(ShortcutLink));  
			}

		}

		public override string Icon
		{ 
			get { return "mail.gif"; }
		}

		public override string OverviewPage
		{ 
			get { return null; }
		}

		public override string EditPage 
		{ 
			get { return null; }
		}
	}
}
