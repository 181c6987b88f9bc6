/*
 * Provides a form control that deletes a file gallery entry when its configured delete button is
 * clicked. The entry comes from DataSource, which falls back to the page's current entry.
 * Permission to delete is checked both at data binding and again on click, just before
 * Entries.Delete runs. Optional SuccessActions then run with the deleted entry.
 */
namespace CommunityServer.Files.Controls {
	using CommunityServer.Components;
	using CommunityServer.Controls;
	using CommunityServer.Files.Components;
	using System;
	using System.Collections.Generic;
	using System.Web.UI;

	[ParseChildren(true, "SuccessActions"), InlineProperties("SuccessActions")]
	public class DeleteEntryForm : CommunityServer.Controls.WrappedFormBase {

		#region IWrappedControl

		Entry _entry;
		/// <summary>
		/// Resolved lazily from the current request the first time it is read, unless an Entry was
		/// assigned explicitly. Assigning any other type throws.
		/// </summary>
		public override object DataSource {
			get {
				if (null == _entry)
					_entry = FileControlUtility.Instance().GetCurrentEntry(this);

				return _entry;
			}
			set {
				if (value is Entry) {
					_entry = value as Entry;
				}
				else
					throw new InvalidCastException("DataSource must be a valid Entry object");
			}
		}

		#endregion

		#region IControl

		[
		System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty),
		System.ComponentModel.Description("Defines the action to take after the form is processed successfully"),
		System.ComponentModel.Browsable(false),
		System.ComponentModel.DefaultValue(null)
		]
		public virtual Actions SuccessActions {
			get {
				return this._successActions;
			}
			set {
				// The actions object is also kept in the control tree, so replacing it removes the
				// old instance before adding the new one.
				if (null != this._successActions)
					Controls.Remove(this._successActions);

				this._successActions = value;

				if (null != this._successActions)
					Controls.Add(this._successActions);
			}
		}

		public string DeleteButtonId {
			get {
				return (string) ViewState["DeleteButtonId"] ?? string.Empty;
			}
			set {
				ViewState["DeleteButtonId"] = value;
			}
		}

		#region Private Members

		IButton DeleteButton;
		Actions _successActions;

		#endregion

		#endregion

		/// <summary>
		/// Add other property controls here.
		/// </summary>
		protected override void AddPropertyControls() {
			// Adds the success actions to the control tree before the base class adds its own
			// property controls.
			if (this.SuccessActions != null)
				Controls.Add(this.SuccessActions);

			base.AddPropertyControls();
		}

		protected override void AttachChildControls() {

			this.DeleteButton = FileControlUtility.Instance().FindButtonControl(this, this.DeleteButtonId);

			// A form without its delete button cannot work, so a missing or mistyped
			// DeleteButtonId fails loudly here.
			if (null == this.DeleteButton)
				throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteEntryForm");


			this.DeleteButton.Click += new EventHandler(this.DeleteButton_Click);

		}

		/// <summary>
		/// Hides the form when no entry can be resolved. Otherwise it runs the permission check,
		/// which can throw before the form is shown.
		/// </summary>
		public override void DataBind() {

			base.DataBind();

			Entry entry = DataSource as Entry;
			if (null == entry) {
				AutomatedVisible = false;
				return;
			}

			// Uses the folder already attached to the entry and loads it by section ID only when
			// that is not a Folder.
			Folder folder = entry.Section as Folder ?? Folders.GetFolder(entry.SectionID);
			CSContext csContext = FileControlUtility.Instance().GetCurrentCSContext(Page);

			AccessCheck(entry, folder, csContext);
		}




		/// <summary>
		/// The entry is deleted only if page validation passes (when the button validates), the
		/// form's own IsValid passes, and an entry exists.
		/// </summary>
		private void DeleteButton_Click(object sender, EventArgs e) {

			if (this.DeleteButton.CausesValidation && !Page.IsValid)
				return;

			if (!IsValid())
				return;

			Entry entry = DataSource as Entry;
			if (null == entry)
				return;


			Folder folder = entry.Section as Folder ?? Folders.GetFolder(entry.SectionID);
			CSContext csContext = FileControlUtility.Instance().GetCurrentCSContext(Page);

			// The permission is checked again on postback, because the click can arrive without
			// DataBind having run in the same request.
			AccessCheck(entry, folder, csContext);

			Entries.Delete(entry);

			if (null != SuccessActions) {
				SuccessActions.Execute(this, entry);
			}
		}

		/// <summary>
		/// Deleting requires ManagePublicPostDelete on the folder for the current user. The method
		/// is virtual so subclasses can change the rule.
		/// </summary>
		protected virtual void AccessCheck(Entry entry, Folder folder, CSContext csContext) {
			Permissions.AccessCheck(folder, Permission.ManagePublicPostDelete, csContext.User, entry);
		}
	}
}
