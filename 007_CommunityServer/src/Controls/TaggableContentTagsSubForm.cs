/*
 * A sub-form that edits the tags of a piece of taggable content through a text box found by ID,
 * with an optional modal tag picker. AttachChildControls finds those controls and adds a hidden
 * field. DataBind fills the field with every tag in the container and, on first load, fills the
 * text box with the content's tags; OnPreRender registers the client script that wires both into a
 * TagEditor. ApplyChangesBeforeCommit parses the text box and writes the cleaned list back to the
 * content. The container comes from the content, else the host form, else the current context, and
 * EnableSubForm applies the user's permission.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using System.Collections.ObjectModel;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web;

namespace CommunityServer.Controls
{
	public class TaggableContentTagsSubForm : WrappedSubFormBase
	{
		#region Child Controls

		protected TextBox TagsTextBox;
		protected IModalButton SelectTagsModalButton;
		/// <summary>
		/// Holds every tag of the container for the client-side editor; it is created in
		/// AttachChildControls.
		/// </summary>
		protected HtmlInputHidden AllTagsInputHidden;

		#endregion

		#region Properties

		public string TagsTextBoxId
		{
			get { return (ViewState["TagsTextBoxId"] as string) ?? string.Empty; }
			set { ViewState["TagsTextBoxId"] = value; }
		}

		public string SelectTagsModalButtonId
		{
			get { return (ViewState["SelectTagsModalButtonId"] as string) ?? string.Empty; }
			set { ViewState["SelectTagsModalButtonId"] = value; }
		}

		#endregion


		#region Misc Properties

		public override object DataSource
		{
			get { return base.DataSource; }
			set
			{
				// Null is accepted so that the data source can be cleared.
				if (value is ITaggableContent || value == null)
				{
					base.DataSource = value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ITaggableContent object");
				}
			}
		}

		#endregion

		#region Control Lifecycle

		protected override void AttachChildControls()
		{
			TagsTextBox = CSControlUtility.Instance().FindControl(this, TagsTextBoxId) as TextBox;
			SelectTagsModalButton = CSControlUtility.Instance().FindControl(this, SelectTagsModalButtonId) as IModalButton;

			// Only the text box is required; the modal button may be missing and is checked before
			// use in DataBind.
			if (TagsTextBox == null)
			{
				throw new InvalidOperationException(
					"TagsTextBoxId must be valid TextBox control to render a TaggableContentTagsSubForm");
			}

			#region Validate and load all tags

			AllTagsInputHidden = new HtmlInputHidden();
			// Name and ID are both fixed, so the posted field is always named AllTags.
			AllTagsInputHidden.Name = "AllTags";
			AllTagsInputHidden.ID = "AllTags";

			Controls.Add(AllTagsInputHidden);
			#endregion
		}

		public override void ApplyChangesBeforeCommit(object activeObject)
		{
			#region In the "normal" condition will insure child refs

			// Called first so that TagsTextBox is attached even when the commit runs before the
			// child controls were created.
			EnsureChildControls();

			#endregion

			//Determine the tags container
			ITaggableContent content = activeObject as ITaggableContent;
			ITagsContainer container = null;

			if (content != null)
			{
				container = content.TagsContainer;
			}
			else
			{
				container = this.GetPropertyFromHostForm<ITagsContainer>() ?? CSControlUtility.Instance().GetCurrentTagsContainer(this);
			}

			// Nothing is saved when there is no content to write to, when the sub-form is hidden
			// or invalid, or when the user may not set tags.
			if (container == null || content == null ||
				!Visible || !IsValid() || !EnableSubForm(container, content))
			{
				return;
			}

			#region Extract tags from name

			List<string> tags = new List<string>();

			var tagList = TagsTextBox.Text;

			// Semicolons and commas both separate tags. Example: "a; b,a," splits into "a", " b",
			// "a" and "", which are trimmed and formatted; the empty piece and the repeated "a"
			// are then skipped.
			foreach (string tag in tagList.Split(';', ','))
			{
				string formattedTag = PostCategories.FormatName(tag.Trim());
				if (Globals.IsNullorEmpty(formattedTag) || tags.Contains(formattedTag)) continue;
				tags.Add(formattedTag);
			}

			#endregion

			//Commit tags
			content.SetTags(tags.ToArray(), false);
		}

		#endregion

		#region Binding

		public override void DataBind()
		{
			ITaggableContent content = DataSource as ITaggableContent;
			ITagsContainer container = null;

			if (content != null)
			{
				container = content.TagsContainer;
			}
			else
			{
				container = this.GetPropertyFromHostForm<ITagsContainer>() ?? CSControlUtility.Instance().GetCurrentTagsContainer(this);
			}

			//Make not visible if not valid for whatever reason
			if (container == null || !EnableSubForm(container, content))
			{
				// Hiding the section rather than throwing lets the host form render without it
				// when there is no container or no permission.
				AutomatedVisible = false;
				return;
			}

			base.DataBind();

			#region Bind all tags

			StringBuilder sb = new StringBuilder();

			Collection<ITag> allTags = container.GetTags();

			if (allTags != null)
			{
				foreach (ITag tag in allTags)
				{
					if (sb.Length > 0)
					{
						// Each tag adds two "&"-joined entries, its HTML-decoded name and its
						// stored name, both URL-encoded, so two tags give
						// decodedA&rawA&decodedB&rawB.
						sb.Append("&");
					}
					sb.Append(Globals.UrlEncode(HttpUtility.HtmlDecode(tag.Name)));
					sb.Append("&");
					sb.Append(Globals.UrlEncode(tag.Name));
				}
			}

			AllTagsInputHidden.Value = sb.ToString();

			#endregion

			#region Bind item tags

			// This runs only on first load, so a postback keeps what the user typed; tags are
			// shown HTML-decoded and joined by "; ".
			if (!Page.IsPostBack && content != null)
			{
				sb = new StringBuilder();

				var itemTags = content.Tags;

				if (itemTags != null)
				{
					foreach (string tag in itemTags)
					{
						if (sb.Length > 0)
						{
							sb.Append("; ");
						}

						sb.Append(HttpUtility.HtmlDecode(tag));
					}
				}

				TagsTextBox.Text = sb.ToString();
			}

			#endregion

			#region bind modal selector

			if (SelectTagsModalButton != null)
			{
				// The sub-form's URL-encoded client ID is passed into the modal's URL.
				SelectTagsModalButton.Url = SiteUrls.Instance().TagSelectorModal(Globals.UrlEncode(ClientID));

				#region validate visibility

				Control modalButtonControl = SelectTagsModalButton as Control;

				if (modalButtonControl != null)
				{
					// The picker button is shown only when the container has at least one tag.
					modalButtonControl.Visible = allTags.Count > 0;
				}

				#endregion
			}

			#endregion
		}

		#endregion

		#region Rendering

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The startup script is keyed by ClientID and creates a global variable named after
			// it, which receives the client IDs of the hidden tag field and the text box.
			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(TaggableContentTagsSubForm),
				"CommunityServer.Controls.SubForms.TaggableContentTagsSubForm.js");

			CSControlUtility.Instance().RegisterStartupScript(this, typeof(TaggableContentTagsSubForm),
					ClientID,
					string.Format(
						"<script type=\"text/javascript\">\n// <![CDATA[\nvar {0} = new TagEditor('{0}', '{1}', '{2}');\n// ]]>\n</script>",
						ClientID, AllTagsInputHidden.ClientID, TagsTextBox.ClientID), false);

		}

		#endregion

		#region Helpers

		/// <summary>
		/// With no content, this checks the TagsAddTo permission on the container for the current
		/// user and passes when the container is not secured; with content, it asks the content
		/// whether the user may set tags.
		/// </summary>
		protected virtual bool EnableSubForm(ITagsContainer container, ITaggableContent content)
		{
			//Check visiblity based on tags container
			if (content == null)
			{
				ISecuredContentContainer c = container as ISecuredContentContainer;
				return (c == null || c.ValidatePermission(Permission.TagsAddTo, CSControlUtility.Instance().GetCurrentCSContext(Page).User));
			}
			else
			{
				//Check visiblity based on content
				return (content.CanSetTags(CSControlUtility.Instance().GetCurrentCSContext(Page).User));
			}
		}

		public override bool IsEnabled()
		{
			ITaggableContent content = DataSource as ITaggableContent;
			ITagsContainer container = null;

			if (content != null)
			{
				container = content.TagsContainer;
			}
			else
			{
				container = this.GetPropertyFromHostForm<ITagsContainer>() ?? CSControlUtility.Instance().GetCurrentTagsContainer(this);
			}

			// Uses the same container resolution as DataBind; no container means the sub-form is
			// disabled.
			if (container == null)
				return false;

			return EnableSubForm(container, content);
		}

		#endregion
	}
}
