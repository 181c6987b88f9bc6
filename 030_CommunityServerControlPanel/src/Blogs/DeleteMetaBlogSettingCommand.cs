/*
 * Deletes one remote cross-posting setting from a weblog after the user confirms with the text
 * from Message. Action reads SectionID and SettingID from the query string, copies every other
 * setting into an array one slot shorter, and saves the weblog with that array. GetSettingIndex
 * only confirms that the setting exists before that shorter array is sized.
 */
using System;

using CommunityServer.Blogs.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.Components;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Blogs
{
	public class DeleteMetaBlogSettingCommand : BlogCommand
	{
		public DeleteMetaBlogSettingCommand() {}

		public override string Message(BlogCommandPage page) 
		{
			return ResourceManager.GetString("CP_Blogs_RemoteOptions_ConfirmDelete");
		}

		public override void Action(BlogCommandPage page) 
		{
			CSContext context = CSContext.Current;

			int ID = context.GetIntFromQueryString("SectionID",-1);
			Guid SettingID = context.GetGuidFromQueryString("SettingID");

			// SectionID defaults to -1 when absent, so no weblog is looked up and nothing changes.
			if(ID > 0)
			{
				Weblog weblog = Weblogs.GetWeblog(ID,false);

				if(weblog != null)
				{
					RemoteMetaBlogSettings[] settings = weblog.CrossPostingSettings;

					// Both checks guard the copy below: if the ID were not found, the loop would
					// try to copy every setting into an array one slot smaller and run past its
					// end.
					if(settings == null || GetSettingIndex(SettingID, settings) < 0)
						return;

					RemoteMetaBlogSettings[] newSettings = new RemoteMetaBlogSettings[settings.Length - 1];

					int nPos = 0;
					int index = 0;
					foreach(RemoteMetaBlogSettings setting in settings)
					{
						if(SettingID != setting.ID)
						{
							newSettings[nPos] = settings[index];
							nPos++;
						}

						index++;
					}

					weblog.CrossPostingSettings = newSettings;
					Weblogs.Update(weblog);
				}
			}
		}

		private int GetSettingIndex(Guid settingID, RemoteMetaBlogSettings[] settings)
		{
			for(int i=settings.GetLowerBound(0); i<=settings.GetUpperBound(0); i++)
			{
				if(settingID == settings[i].ID)
					return i;
			}

			return -1;
		}

		public override string Title
		{
			get { return ResourceManager.GetString("CP_Blogs_RemoteOptions_Delete"); }
		}
	}
}
