using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Edits a post's tags (Post.Categories) through a text box found by TagsTextBoxId; tags are
	/// separated by ';' or ','. Applications load the categories before DataBind when not yet loaded.
	/// </summary>
	public class PostTagsSubForm : WrappedSubFormBase
	{
		protected TextBox TagsTextBox;

		public string TagsTextBoxId
		{
			get { return (ViewState["TagsTextBoxId"] as string) ?? string.Empty; }
			set { ViewState["TagsTextBoxId"] = value; }
		}

		protected override void AttachChildControls()
		{
			TagsTextBox = CSControlUtility.Instance().FindControl(this, TagsTextBoxId) as TextBox;
			if (TagsTextBox == null)
				throw new InvalidOperationException("TagsTextBoxId must be valid TextBox control to render a PostTagsSubForm");
		}

		public override void DataBind()
		{
			base.DataBind();
			EnsureChildControls();
			Post post = DataSource as Post;
			if (post != null && post.Categories != null)
				TagsTextBox.Text = string.Join(", ", post.Categories);
		}

		public override void ApplyChangesBeforeCommit(object activeObject)
		{
			EnsureChildControls();
			Post post = activeObject as Post;
			if (post == null || !Visible || !IsEnabled() || !IsValid())
				return;

			List<string> tags = new List<string>();
			foreach (string tag in TagsTextBox.Text.Split(';', ','))
			{
				string formattedTag = PostCategories.FormatName(tag.Trim());
				if (Globals.IsNullorEmpty(formattedTag) || tags.Contains(formattedTag)) continue;
				tags.Add(formattedTag);
			}
			post.Categories = tags.ToArray();
		}

		/// <summary>
		/// Tags apply when the post has a section (the host form's or the current one).
		/// </summary>
		public override bool IsEnabled()
		{
			return (GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this)) != null;
		}
	}
}
