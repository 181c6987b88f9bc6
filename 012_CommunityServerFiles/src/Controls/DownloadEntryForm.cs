/*
 * Provides a control that serves a file gallery entry's attachment, with an optional disclaimer
 * step using accept and decline buttons. DataBind checks access and, when the folder has no
 * disclaimer, calls the accept handler directly so the file is served at once. Accepting logs the
 * download and then redirects to a remote or direct file path, or streams the file through the
 * attachment settings. Every path that serves the file ends the response.
 */
namespace CommunityServer.Files.Controls {
	using CommunityServer.Components;
	using CommunityServer.Controls;
	using CommunityServer.Files.Components;
	using System;
	using System.Collections.Generic;
	using System.Web.UI;
	[ParseChildren(true, "Actions"), InlineProperties("Actions")]
	public class DownloadEntryForm : CommunityServer.Controls.WrappedFormBase {

		#region IProperty

		public string AcceptButtonId {
			get {
				return (string) ViewState["AcceptButtonId"] ?? string.Empty;
			}
			set {
				ViewState["AcceptButtonId"] = value;
			}
		}

		public string DeclineButtonId {
			get {
				return (string) ViewState["DeclineButtonId"] ?? string.Empty;
			}
			set {
				ViewState["DeclineButtonId"] = value;
			}
		}

		[
		System.ComponentModel.Description("Defines the action to take if the download disclaimer is declined"),
		System.ComponentModel.DefaultValue(null),
		System.ComponentModel.Browsable(false),
		System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)
		]
		public virtual Actions DeclinedActions {
			get {
				return this._declinedActions;
			}
			set {
				if (null != this._declinedActions)
					Controls.Remove(this._declinedActions);

				this._declinedActions = value;

				if (null != this._declinedActions)
					Controls.Add(this._declinedActions);
			}
		}

		#endregion


		public override object DataSource {
			get {
				if (null == this._entry)
					this._entry = FileControlUtility.Instance().GetCurrentEntry(this);

				return this._entry;
			}
			set {
				if (value is Entry) {
					this._entry = value as Entry;
				}
				else
					throw new InvalidCastException("DataSource must be a valid Entry object");
			}
		}

		#region Private Members

		IButton AcceptButton;
		IButton DeclineButton;

		Actions _declinedActions;
		Entry _entry;

		#endregion

		protected override void AddPropertyControls() {
			if (null != DeclinedActions)
				Controls.Add(DeclinedActions);

			base.AddPropertyControls();
		}

		protected override void AttachChildControls() {

			this.AcceptButton = FileControlUtility.Instance().FindButtonControl(this, this.AcceptButtonId);
			this.DeclineButton = FileControlUtility.Instance().FindButtonControl(this, this.DeclineButtonId);

			// The accept button is required because it triggers the download. The decline button
			// is optional and only runs DeclinedActions.
			if (null == AcceptButton)
				throw new InvalidOperationException("AcceptButtonId must be a valid IButton control to render a DownloadEntryForm");

			AcceptButton.Click += AcceptButton_Click;

			if (null != DeclineButton)
				DeclineButton.Click += DeclineButton_Click;


		}


		private void DeclineButton_Click(object sender, EventArgs e) {

			if (this.DeclineButton.CausesValidation && !Page.IsValid)
				return;

			if (!IsValid())
				return;

			// Declining does nothing beyond the optional actions, which receive the current
			// DataSource.
			if (null != DeclinedActions) {
				DeclinedActions.Execute(this, DataSource);
			}
		}

		/// <summary>
		/// Validation is skipped when the page is not a postback. This lets DataBind call this
		/// handler directly on a first request for folders without a disclaimer.
		/// </summary>
		private void AcceptButton_Click(object sender, EventArgs e) {

			if (Page.IsPostBack) {
				if (this.AcceptButton.CausesValidation && !Page.IsValid)
					return;

				if (!IsValid())
					return;
			}

			Entry entry = DataSource as Entry;
			if (null == entry) {
				AutomatedVisible = false;
				return;
			}


			Folder folder = entry.Section as Folder ?? Folders.GetFolder(entry.SectionID);
			CSContext csContext = FileControlUtility.Instance().GetCurrentCSContext(Page);

			AccessCheck(entry, folder, csContext);

			// log the download for the user and post
			UserDownloads.LogDownload(csContext.User.UserID, entry.PostID);

			// The response is cleared so that no page markup or earlier headers are mixed into the
			// redirect or the file stream.
			Page.Response.Clear();
			Page.Response.ClearHeaders();

			FileGalleryAttachmentSettings settings = FileGalleryConfiguration.GetConfig().AttachmentSettings;
			// For a remote attachment, FileName holds the target URL. Otherwise, direct links
			// redirect to the stored file's path, and if those are off the attachment settings
			// write the file into the response themselves.
			if (entry.Attachment.IsRemote) {
				Page.Response.Redirect(entry.Attachment.FileName, false);
			}
			else if (settings.EnableDirectLinks) {
				Page.Response.Redirect(Page.Response.ApplyAppPathModifier(settings.DirectPath(entry.Attachment)));
			}
			else {
				settings.HandleHttpRequest(Context, folder, entry);
			}
			// Ends the response so the rest of the page lifecycle does not render after the
			// download or redirect.
			Page.Response.End();
		}

		public override void DataBind() {
			base.DataBind();
			Entry entry = DataSource as Entry;
			if (null == entry) {
				AutomatedVisible = false;
				return;
			}

			Folder folder = entry.Section as Folder ?? Folders.GetFolder(entry.SectionID);
			CSContext csContext = FileControlUtility.Instance().GetCurrentCSContext(Page);

			AccessCheck(entry, folder, csContext);

			// With no disclaimer to accept, binding the control serves the file immediately.
			if (!folder.EnableDisclaimer)
				AcceptButton_Click(this, new EventArgs());
		}

		protected virtual void AccessCheck(Entry entry, Folder folder, CSContext csContext) {

			// A request referred from another host is refused when the folder disallows external
			// links. Requests with no referrer header pass this check.
			if (this.Page.Request.UrlReferrer != null && this.Page.Request.Url.Host != this.Page.Request.UrlReferrer.Host && !folder.EnableExternalLinks)
					throw new CSException(CSExceptionType.AccessDenied, "External links to downloads are currently restricted.");

			Permissions.AccessCheck(folder, Permission.PostView, csContext.User, entry);
		}
	}
}
