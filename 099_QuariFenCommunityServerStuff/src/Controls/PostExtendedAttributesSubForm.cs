using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Collections.Generic;

namespace QuariFen.CommunityServerStuff.Controls {
	/// <summary>
	/// Copies post fields into text boxes and back. TextBoxIds and ExtendedAttributeNames are
	/// paired by position: the n-th id is bound to the n-th attribute name.
	/// </summary>
	public class PostExtendedAttributesSubForm : WrappedSubFormBase {
		#region User-defined Properties (propBuilder)

		#region ExtendedAttributeTextBoxIds

		/// <summary>
		/// Comma-separated list of textboxes where extended attributes can be configured
		/// </summary>
		public string TextBoxIds {
			get {
				return ViewState["TextBoxIds"] as string ?? string.Empty;
			}
			// Entries are trimmed and blank ones dropped, so "a, ,b" gives two ids. An empty value
			// leaves the earlier parsed list in place.
			set {
				ViewState["TextBoxIds"] = value;
				if (!string.IsNullOrEmpty(value)) {
					_textBoxIds = new List<string>() {  };
					foreach (string s in value.Split(',')) {
						if (!string.IsNullOrEmpty(s.Trim()))
							_textBoxIds.Add(s.Trim());
					}
				}
			}
		}

		#endregion

		#region ExtendedAttributeNames

		/// <summary>
		/// Comma-separated list of extended attributes where keys match up with the textbox ids
		/// </summary>
		public string ExtendedAttributeNames {
			get {
				return ViewState["ExtendedAttributeNames"] as string ?? string.Empty;
			}
			set {
				ViewState["ExtendedAttributeNames"] = value;
				if (!string.IsNullOrEmpty(value)) {
					_extendedAttributeNames = new List<string>() { };
					foreach (string s in value.Split(',')) {
						if (!string.IsNullOrEmpty(s.Trim()))
							_extendedAttributeNames.Add(s.Trim());
					}
				}
			}
		}

		#endregion

		#endregion

		#region Protected Members (propBuilder)

		private List<TextBox> _textBoxes;
		private List<string> _textBoxIds;
		private List<string> _extendedAttributeNames;

		#endregion

		#region Public Methods (propBuilder2)

		public override object DataSource {
			get {
				return base.DataSource;
			}
			set {
				// Null is accepted so the binding can be cleared. Any non-Post value throws.
				if (value is Post || value == null) {
					base.DataSource = value;
				} else {
					throw new InvalidCastException("DataSource must be a valid Post object");
				}
			}
		}

		#endregion

		#region Protected Methods (propBuilder2)

		/// <summary>
		/// A missing list or a count mismatch turns the whole subform into a no-op. DataBind and
		/// ApplyChangesBeforeCommit make the same check.
		/// </summary>
		protected override void AttachChildControls() {
			// make sure the lists are valid
			if (_textBoxIds == null || _extendedAttributeNames == null
				|| _textBoxIds.Count != _extendedAttributeNames.Count)
				return;

			// create the textbox controls
			_textBoxes = new List<TextBox>();
			foreach (string s in _textBoxIds) {
				// An id that is not found, or that is not a TextBox, adds null. This keeps the
				// positions aligned, and later loops skip the null.
				_textBoxes.Add(CSControlUtility.Instance().FindControl(this, s) as TextBox);
			}
		}


		public override void ApplyChangesBeforeCommit(object activeObject) {
			// make sure the lists are valid
			if (_textBoxIds == null || _extendedAttributeNames == null
				|| _textBoxIds.Count != _extendedAttributeNames.Count)
				return;

			EnsureChildControls();
			if (!IsValid()) return;

			Post post = activeObject as Post;
			if (post == null) return;

			for (int i = 0; i < _extendedAttributeNames.Count; i++) {
				if (_textBoxes[i] != null) {
					// Values are stored HTML-encoded and trimmed. DataBind decodes them, so a
					// round trip keeps the text the user typed.
					post.SetExtendedAttribute(_extendedAttributeNames[i], Globals.HtmlEncode(_textBoxes[i].Text.Trim()));
				}
			}

			return;
		}

		public override void DataBind() {
			// make sure the lists are valid
			if (_textBoxIds == null || _extendedAttributeNames == null
				|| _textBoxIds.Count != _extendedAttributeNames.Count) {
				return;
			}

			base.DataBind();

			Post p = DataSource as Post;
			// are there posts to load?
			if (p != null && !this.Page.IsPostBack) {
				for (int i = 0; i < _extendedAttributeNames.Count; i++) {
					// populate the text boxes
					if (_textBoxes[i] != null) {
						// A missing attribute shows as an empty box rather than null.
						_textBoxes[i].Text = Globals.HtmlDecode(p.GetExtendedAttribute(_extendedAttributeNames[i]) ?? "");
					}
				}
			}
		}

		/// <summary>
		/// Always enable this control (make sure to uncheck "Hide this subform if it is not enabled" on the admin page).
		/// </summary>
		public override bool IsEnabled() {
			return true;
		}

		#endregion
	}
}
