/*
 * Two parts of the folder editor. FolderEditControlDetails fills its fields from the folder on the
 * first request. Its Save writes them back, adding a FileGallery section or updating the existing
 * one. FolderOptionsControl does the same for the folder's options, but its Save acts only on a
 * folder that already exists. The host sets SectionID (and GroupID for the details part) before
 * OnLoad runs.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Files.Components;

namespace CommunityServer.ControlPanel.FileAdmin
{
	/// <summary>
	/// A folder's name, application key, description, group and active state; Save creates the
	/// folder when SectionID is -1 (in GroupID) and returns it, or null with the key's validator
	/// marked when the key is empty or taken.
	/// </summary>
	public class FolderEditControlDetails : BaseFilesAdminControl
	{
		protected TextBox SectionName;
		protected TextBox AppKey;
		protected TextBox SectionDesc;
		protected YesNoRadioButtonList ynIsActive;
		protected DropDownList AdminGroupList;
		protected CustomValidator AppKeyValidator;

		public int SectionID { get; set; }
		public int GroupID { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Page.IsPostBack)
				return;
			// A SectionID of 0 or below loads no folder, so the form shows the defaults for a new
			// one.
			Folder folder = SectionID > 0 ? Folders.GetFolder(SectionID, false) : null;
			// The preselected group is the folder's own group, or GroupID for a new folder.
			SectionForms.BindGroups(AdminGroupList, Folders.GetFolderGroups(true, true, false), folder != null ? folder.GroupID : GroupID);
			// A new folder starts out active.
			ynIsActive.SelectedValue = folder == null || folder.IsActive;
			if (folder == null)
				return;
			// The stored name is decoded for editing. Save stores the trimmed text as typed.
			SectionName.Text = Globals.HtmlDecode(folder.Name);
			AppKey.Text = folder.ApplicationKey;
			SectionDesc.Text = folder.Description;
		}

		public Folder Save()
		{
			// Any ID of 0 or below counts as new, which matches the test in OnLoad.
			bool isNew = SectionID <= 0;
			Folder folder = isNew ? new Folder() : Folders.GetFolder(SectionID, false);
			// A folder is found by the key to tell whether the key is taken. A null result means
			// the key was rejected and the validator marked; nothing is saved and the caller gets
			// null.
			string key = SectionForms.ApplicationKey(AppKey.Text, SectionName.Text, folder.ApplicationKey, k => Folders.GetFolder(k, false) != null, AppKeyValidator);
			if (key == null)
				return null;
			folder.ApplicationKey = key;
			folder.Name = SectionName.Text.Trim();
			folder.Description = SectionDesc.Text.Trim();
			folder.IsActive = ynIsActive.SelectedValue;
			// If the selected group does not parse, GroupID is kept. GroupID then mirrors the
			// saved value.
			folder.GroupID = Globals.SafeInt(AdminGroupList.SelectedValue, GroupID);
			GroupID = folder.GroupID;
			if (isNew)
			{
				// A new folder gets the current site's settings ID and the FileGallery type before
				// it is added. The returned ID replaces SectionID, so a second Save updates the
				// folder instead of adding another.
				folder.SettingsID = CSContext.Current.SiteSettings.SettingsID;
				folder.ApplicationType = ApplicationType.FileGallery;
				SectionID = Sections.AddSection(folder);
			}
			else
				Sections.UpdateSection(folder);
			return folder;
		}
	}

	/// <summary>A folder's options: feeds, comments and their moderation, notifications, ratings, disclaimer, file types.</summary>
	public class FolderOptionsControl : BaseFilesAdminControl
	{
		protected YesNoRadioButtonList ynEnableRss;
		protected YesNoRadioButtonList ynEnableComments;
		protected YesNoRadioButtonList ynModerateComments;
		protected YesNoRadioButtonList ynEnableRatings;
		protected YesNoRadioButtonList ynEnableDisclaimer;
		protected YesNoRadioButtonList ynEnableExternalLinks;
		protected TextBox AllowedFileExtensions;
		protected TextBox RestrictedFileExtensions;

		public int SectionID { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// For a new folder, the defaults of a fresh Folder fill the form. An ID whose folder
			// is not found leaves the form unbound.
			Folder folder = SectionID > 0 ? Folders.GetFolder(SectionID, false) : new Folder();
			if (Page.IsPostBack || folder == null)
				return;
			ynEnableRss.SelectedValue = folder.EnableRssSyndication;
			ynEnableComments.SelectedValue = folder.EnableComments;
			ynModerateComments.SelectedValue = folder.ModerateComments;
			ynEnableRatings.SelectedValue = folder.EnableRatings;
			ynEnableDisclaimer.SelectedValue = folder.EnableDisclaimer;
			ynEnableExternalLinks.SelectedValue = folder.EnableExternalLinks;
			AllowedFileExtensions.Text = folder.AllowedFileExtensions;
			RestrictedFileExtensions.Text = folder.RestrictedFileExtensions;
		}

		public void Save()
		{
			// Options are saved only for a folder that already has an ID; otherwise nothing is
			// written.
			Folder folder = SectionID > 0 ? Folders.GetFolder(SectionID, false) : null;
			if (folder == null)
				return;
			folder.EnableRssSyndication = ynEnableRss.SelectedValue;
			folder.EnableComments = ynEnableComments.SelectedValue;
			folder.ModerateComments = ynModerateComments.SelectedValue;
			folder.EnableRatings = ynEnableRatings.SelectedValue;
			folder.EnableDisclaimer = ynEnableDisclaimer.SelectedValue;
			folder.EnableExternalLinks = ynEnableExternalLinks.SelectedValue;
			// The extension lists are stored as typed, only trimmed.
			folder.AllowedFileExtensions = AllowedFileExtensions.Text.Trim();
			folder.RestrictedFileExtensions = RestrictedFileExtensions.Text.Trim();
			Sections.UpdateSection(folder);
		}
	}
}
