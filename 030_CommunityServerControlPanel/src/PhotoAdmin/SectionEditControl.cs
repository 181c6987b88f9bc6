/*
 * Fills the gallery form from Gallery on a first, non-postback load and shows the permission list
 * only once the gallery has a positive SectionID. Save writes the fields back, either adding a new
 * gallery or updating the stored one. It needs a page whose validators have already run.
 * Afterwards SectionID, GroupID and Gallery hold what was saved, so a later render shows the
 * permission list for a newly added gallery.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;

namespace CommunityServer.ControlPanel.PhotoAdmin
{
	/// <summary>
	/// Edits a photo gallery: name, application key, description, group, active and moderated state,
	/// and (once it exists) the per-role permissions. SectionID -1 creates a gallery in GroupID.
	/// </summary>
	public class SectionEditControl : BaseGalleryAdminControl
	{
		protected TextBox SectionName;
		protected TextBox AppKey;
		protected TextBox SectionDesc;
		protected YesNoRadioButtonList ynIsActive;
		protected YesNoRadioButtonList ynIsModerated;
		protected DropDownList AdminGroupList;
		protected CustomValidator AppKeyValidator;
		protected SectionPermissionListControl PermissionList;

		public Gallery Gallery { get; set; }
		public int GroupID { get; set; }
		public int SectionID { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// On a postback the user's posted entries stay as typed; with no Gallery, nothing is
			// filled.
			if (Page.IsPostBack || Gallery == null)
				return;

			// An existing gallery selects its own group, while a new one (SectionID ≤ 0) selects
			// the GroupID given by the caller.
			SectionForms.BindGroups(AdminGroupList, GalleryGroups.GetGroups(true, true, false), SectionID > 0 ? Gallery.GroupID : GroupID);

			// The name is HTML-decoded for editing; Save stores the trimmed text as typed.
			SectionName.Text = Globals.HtmlDecode(Gallery.Name);
			AppKey.Text = Gallery.ApplicationKey;
			SectionDesc.Text = Gallery.Description;
			// A new gallery starts as active; an existing one shows its stored flag.
			ynIsActive.SelectedValue = SectionID <= 0 || Gallery.IsActive;
			ynIsModerated.SelectedValue = Gallery.IsModerated;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (PermissionList != null)
			{
				PermissionList.SectionID = SectionID;
				// Permissions need a stored section, so the list stays hidden while SectionID is
				// -1 or 0.
				PermissionList.Visible = SectionID > 0;
			}
		}

		/// <summary>False, with the key's validator marked, when the application key is empty or taken.</summary>
		public bool Save()
		{
			if (!Page.IsValid)
				return false;

			bool isNew = SectionID <= 0;
			// An existing gallery is reloaded here rather than taken from the Gallery property, so
			// fields not on this form keep their stored values.
			Gallery gallery = isNew ? new Gallery() : CommunityServer.Galleries.Galleries.GetGallery(SectionID, false);
			// The key comes from the key field, or from the name when that field is empty. Keeping
			// the gallery's current key is allowed; a null result has already marked
			// AppKeyValidator.
			string key = SectionForms.ApplicationKey(AppKey.Text, SectionName.Text, gallery.ApplicationKey, CommunityServer.Galleries.Galleries.Exists, AppKeyValidator);
			if (key == null)
				return false;

			gallery.ApplicationKey = key;
			gallery.Name = SectionName.Text.Trim();
			gallery.Description = SectionDesc.Text.Trim();
			gallery.IsActive = ynIsActive.SelectedValue;
			gallery.IsModerated = ynIsModerated.SelectedValue;
			// GroupID is passed as the fallback for the list's selected value.
			gallery.GroupID = Globals.SafeInt(AdminGroupList.SelectedValue, GroupID);
			GroupID = gallery.GroupID;
			if (isNew)
			{
				gallery.SettingsID = CSContext.Current.SiteSettings.SettingsID;
				// The id returned by AddGallery becomes SectionID, so from here on the control
				// treats the gallery as existing.
				SectionID = CommunityServer.Galleries.Galleries.AddGallery(gallery);
			}
			else
				CommunityServer.Galleries.Galleries.UpdateGallery(gallery);
			Gallery = gallery;
			return true;
		}
	}
}
