/*
 * Changes a hub's avatar in one of three ways: uploading a file, picking one of a list of
 * selectable images, or deleting the current avatar. AttachChildControls finds each optional
 * control by its configured ID and enforces two rules: the upload button and the file input come
 * as a pair, and at least one action button exists. It then wires the click handlers and fills the
 * radio list. DataBind hides the form when there is no hub, when avatars are disabled, or when the
 * user lacks the settings permission; it also shows each part according to configuration. Each
 * handler changes AvatarUrl, saves the hub between the sub-form before-commit and after-commit
 * calls, and then runs SuccessActions with the hub.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	public class EditHubAvatarForm : WrappedFormBase
	{
		#region Private Variables

		private HtmlInputFile UploadAvatarHtmlInputFile;
		private IButton DeleteAvatarButton;
		private IButton UploadAvatarButton;
		private IButton SubmitButton;

		private RadioButtonList SelectableAvatarsRadioButtonList;

		#endregion

		#region Public Properties

		[DefaultValue(null)]
		[Description("Defines the actions to take when the user avatar is edited successfully")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		public virtual Actions SuccessActions
		{
			get => _successActions;
			set
			{
				//remove current action set
				if (_successActions != null)
					Controls.Remove(_successActions);

				_successActions = value;

				//add new action set
				if (_successActions != null)
					Controls.Add(_successActions);
			}
		}

		public string SubFormIds
		{
			// Passes through to the base form's sub-form ID list; those sub-forms run before and
			// after each hub update below.
			get => InternalSubFormIds;
			set => InternalSubFormIds = value;
		}

		public virtual int SelectableAvatarHeight
		{
			// Falls back to the configured avatar height when unset. The value is used both as the
			// item's line-height and as the resize height.
			get => (int)(ViewState["SelectableAvatarHeight"] ?? HubConfiguration.Instance().AvatarHeight);
			set => ViewState["SelectableAvatarHeight"] = value;
		}

		public virtual int SelectableAvatarWidth
		{
			// Falls back to the configured avatar width when unset; used as the span width and the
			// resize width.
			get => (int)(ViewState["SelectableAvatarWidth"] ?? HubConfiguration.Instance().AvatarWidth);
			set => ViewState["SelectableAvatarWidth"] = value;
		}

		public string UploadAvatarHtmlInputFileId
		{
			get => (string)ViewState["UploadAvatarHtmlInputFileId"] ?? string.Empty;
			set => ViewState["UploadAvatarHtmlInputFileId"] = value;
		}

		public string DeleteAvatarButtonId
		{
			get => (string)ViewState["DeleteAvatarButtonId"] ?? string.Empty;
			set => ViewState["DeleteAvatarButtonId"] = value;
		}

		public string SelectableAvatarsRadioButtonListId
		{
			get => (string)ViewState["SelectableAvatarsRadioButtonListId"] ?? string.Empty;
			set => ViewState["SelectableAvatarsRadioButtonListId"] = value;
		}

		public string UploadAvatarButtonId
		{
			get => (string)ViewState["UploadAvatarButtonId"] ?? string.Empty;
			set => ViewState["UploadAvatarButtonId"] = value;
		}

		public string SubmitButtonId
		{
			get => (string)ViewState["SubmitButtonId"] ?? string.Empty;
			set => ViewState["SubmitButtonId"] = value;
		}

		private Actions _successActions;
		private Hub _hub;

		public override object DataSource
		{
			get
			{
				if (_hub == null)
				{
					// Cached after the first lookup, so later reads return the same Hub instance.
					_hub = HubControlUtility.Instance().GetCurrentHub(this);
				}

				return _hub;
			}
			set
			{
				// Accepts a Hub or null, and any other type throws InvalidCastException. The value
				// is stored through base.DataSource.
				if (value is Hub || value == null)
					base.DataSource = value;
				else
					throw new InvalidCastException("DataSource must be a valid Hub object");
			}
		}
		#endregion

		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
				Controls.Add(SuccessActions);
			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{
			UploadAvatarHtmlInputFile = HubControlUtility.Instance().FindControl(this, UploadAvatarHtmlInputFileId) as HtmlInputFile;
			DeleteAvatarButton = HubControlUtility.Instance().FindButtonControl(this, DeleteAvatarButtonId);
			SelectableAvatarsRadioButtonList = CSControlUtility.Instance().FindControl(this, SelectableAvatarsRadioButtonListId) as RadioButtonList;
			SubmitButton = CSControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
			UploadAvatarButton = CSControlUtility.Instance().FindButtonControl(this, UploadAvatarButtonId);


			// The != between the two null tests acts as exclusive-or. It throws when only one of
			// the pair was found, for example an upload button with no file input.
			if ((UploadAvatarButton == null) != (UploadAvatarHtmlInputFile == null))
			{
				throw new InvalidOperationException("UploadAvatarButtonId and UploadAvatarHtmlInputFileId must either both be valid controls or both be undefined");
			}

			// A form with no action button could never change the avatar, so that configuration
			// throws as well.
			if (UploadAvatarButton == null && SubmitButton == null && DeleteAvatarButton == null)
			{
				throw new InvalidOperationException("Either UploadAvatarButtonId or SubmitButtonId or DeleteAvatarButtonId must be defined");
			}


			if (DeleteAvatarButton != null)
				DeleteAvatarButton.Click += DeleteAvatarButton_Click;
			if (UploadAvatarButton != null)
				UploadAvatarButton.Click += UploadAvatarButton_Click;
			if (SubmitButton != null)
				SubmitButton.Click += SubmitButton_Click;

			if (SelectableAvatarsRadioButtonList != null)
			{
				// Each selectable avatar becomes a radio item. The item's text is an image resized
				// to SelectableAvatarWidth × SelectableAvatarHeight. Its value is the file's
				// application-escaped download URL, which SubmitButton_Click later stores as
				// AvatarUrl.
				List<ICentralizedFile> avatars = HubSelectableAvatars.GetAvatars();

				if (avatars.Count == 0)
				{
					SelectableAvatarsRadioButtonList.Visible = false;
					// Handlers are already attached above, so returning early only skips filling
					// the list, which stays hidden.
					return;
				}

				// Clearing first stops items from building up if this method runs again.
				SelectableAvatarsRadioButtonList.Items.Clear();

				foreach (ICentralizedFile avatarFile in avatars)
				{
					SelectableAvatarsRadioButtonList.Items.Add(new ListItem(string.Format(selectableAvatarFormat, SelectableAvatarHeight, SelectableAvatarWidth, SiteUrls.Instance().ResizedImage(avatarFile, SelectableAvatarWidth, SelectableAvatarHeight)), Globals.GetApplicationEscapedUrl(CentralizedFileStorageProvider.GetGenericDownloadUrl(avatarFile))));
				}
			}
		}

		public override void DataBind()
		{
			base.DataBind();

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
			Hub hub = DataSource as Hub;
			HubConfiguration config = HubConfiguration.Instance();

			// A null hub, disabled avatars or a missing ManageApplicationSettings_Access
			// permission hides the whole form and skips the per-part settings below.
			if (hub == null || !config.EnableAvatars || !Permissions.ValidatePermissions(hub, Permission.ManageApplicationSettings_Access, context.User))
			{
				AutomatedVisible = false;
				return;
			}


			// Visibility is taken from configuration only when the list has items; an empty list
			// stays hidden from AttachChildControls.
			if (SelectableAvatarsRadioButtonList != null && SelectableAvatarsRadioButtonList.Items.Count > 0)
				SelectableAvatarsRadioButtonList.Visible = config.EnableSelectableAvatars;
			if (UploadAvatarHtmlInputFile != null)
				UploadAvatarHtmlInputFile.Visible = config.EnableUploadedAvatars;
			// Delete is offered only when the hub currently has a non-empty AvatarUrl.
			if (DeleteAvatarButton != null && hub != null)
				DeleteAvatarButton.Visible = !string.IsNullOrEmpty(hub.AvatarUrl);
		}

		/// <summary>
		/// deletes avatar file
		/// </summary>
		private void DeleteAvatarButton_Click(object sender, EventArgs e)
		{
			// && binds tighter than ||. The handler returns when a validating button's page
			// validation fails, or whenever IsValid() is false.
			if (DeleteAvatarButton.CausesValidation && !Page.IsValid || !IsValid())
				return;

			Hub hub = DataSource as Hub;

			if (hub == null)
				return;

			ExecuteSubFormsBeforeCommit(hub);

			// The stored avatar is deleted first, then AvatarUrl is cleared and the hub saved, so
			// the saved hub no longer points at the removed file.
			CommunityServer.Hubs.Components.Hubs.DeleteAvatar(hub.SectionID);

			hub.AvatarUrl = string.Empty;

			CommunityServer.Hubs.Components.Hubs.Update(hub);

			// The button is hidden at once, since no avatar is left to delete on the page rendered
			// after this postback.
			DeleteAvatarButton.Visible = false;

			ExecuteSubFormsAfterCommit(hub);

			if (SuccessActions != null)
			{
				SuccessActions.Execute(this, hub);
			}
		}

		/// <summary>
		/// insert avatar file
		/// </summary>
		private void UploadAvatarButton_Click(object sender, EventArgs e)
		{
			if (UploadAvatarButton.CausesValidation && !Page.IsValid || !IsValid())
				return;

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
			HubConfiguration config = HubConfiguration.Instance();
			Hub hub = DataSource as Hub;
			if (hub == null || !config.EnableUploadedAvatars)
			{
				return;
			}


			// With no posted file, or an empty one, nothing happens: no update, no sub-forms and
			// no success actions.
			if (UploadAvatarHtmlInputFile.PostedFile != null && UploadAvatarHtmlInputFile.PostedFile.ContentLength > 0)
			{
				// UpdateAvatar receives the posted stream and returns the URL saved on the hub
				// below; the using block disposes the stream afterwards.
				using (Stream postStream = UploadAvatarHtmlInputFile.PostedFile.InputStream)
				{
					hub.AvatarUrl = CommunityServer.Hubs.Components.Hubs.UpdateAvatar(hub.SectionID, postStream);
				}

				ExecuteSubFormsBeforeCommit(hub);

				CommunityServer.Hubs.Components.Hubs.Update(hub);

				ExecuteSubFormsAfterCommit(hub);

				if (SuccessActions != null)
				{
					SuccessActions.Execute(this, hub);
				}
			}

			return;
		}

		/// <summary>
		/// submit avatar choice
		/// </summary>
		private void SubmitButton_Click(object sender, EventArgs e)
		{
			if (SubmitButton.CausesValidation && !Page.IsValid || !IsValid())
				return;

			CSControlUtility.Instance().GetCurrentCSContext(Page);
			HubConfiguration config = HubConfiguration.Instance();
			Hub hub = DataSource as Hub;
			if (hub == null)
			{
				return;
			}


			// With no selection, or with selectable avatars disabled, AvatarUrl is left unchanged.
			// The hub is still saved and the success actions still run.
			if (SelectableAvatarsRadioButtonList != null && config.EnableSelectableAvatars && !string.IsNullOrEmpty(SelectableAvatarsRadioButtonList.SelectedValue))
				hub.AvatarUrl = Globals.GetApplicationEscapedUrl(SelectableAvatarsRadioButtonList.SelectedValue);

			ExecuteSubFormsBeforeCommit(hub);

			CommunityServer.Hubs.Components.Hubs.Update(hub);

			ExecuteSubFormsAfterCommit(hub);

			if (SuccessActions != null)
			{
				SuccessActions.Execute(this, hub);
			}

			return;
		}

		/// <summary>
		/// Adds the hub, avatars-enabled and permission checks to the base validation. Every click
		/// handler calls this, so a posted click without permission changes nothing.
		/// </summary>
		public override bool IsValid()
		{
			CSContext context = HubControlUtility.Instance().GetCurrentCSContext(Page);
			Hub hub = DataSource as Hub;
			HubConfiguration config = HubConfiguration.Instance();

			if (hub == null || !config.EnableAvatars)
				return false;

			if (!Permissions.ValidatePermissions(hub, Permission.ManageApplicationSettings_Access, context.User))
				return false;

			return base.IsValid();
		}

		/// <summary>
		/// {0} is the line-height and {1} the width, both in pixels; {2} is the resized image URL.
		/// The result is the text of each radio item.
		/// </summary>
		private string selectableAvatarFormat = "<span style=\"line-height:{0}px;width:{1}px;\"><img src=\"{2}\" alt=\"\" align=\"absmiddle\" /></span>";
	}
}
