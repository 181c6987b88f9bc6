using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// A drop down of the whole numbers Start to End (hours, minutes of the post date pickers).
	/// </summary>
	public class DropDownRange : DropDownList
	{
		public int Start
		{
			get { return (int) (ViewState["Start"] ?? 0); }
			set { ViewState["Start"] = value; }
		}

		public int End
		{
			get { return (int) (ViewState["End"] ?? 59); }
			set { ViewState["End"] = value; }
		}

		/// <summary>Digits shown for each number ("00" shows 5 as 05).</summary>
		public string Format
		{
			get { return (string) ViewState["Format"] ?? "00"; }
			set { ViewState["Format"] = value; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			EnsureItems();
		}

		private void EnsureItems()
		{
			if (Items.Count > 0)
				return;
			for (int i = Start; i <= End; i++)
				Items.Add(new ListItem(i.ToString(Format), i.ToString()));
		}

		public void SetSelected(int value)
		{
			EnsureItems();
			ListItem item = Items.FindByValue(value.ToString());
			if (item != null)
			{
				ClearSelection();
				item.Selected = true;
			}
		}

		public int GetSelected
		{
			get { return Globals.SafeInt(SelectedValue, Start); }
		}
	}

	/// <summary>
	/// The tags of a post as a comma separated text box, with the section's existing tags listed
	/// below it; a click on one adds it to the box.
	/// </summary>
	public class TagEditor : TextBox
	{
		private List<PostCategory> availableTags;

		public List<PostCategory> AvailableTags
		{
			get { return availableTags; }
			set { availableTags = value; }
		}

		public string[] SelectedTags
		{
			get
			{
				List<string> tags = new List<string>();
				foreach (string tag in Text.Split(','))
				{
					string name = tag.Trim();
					if (name.Length > 0 && !tags.Exists(delegate(string t) { return string.Compare(t, name, true) == 0; }))
						tags.Add(name);
				}
				return tags.ToArray();
			}
			set { Text = value == null ? string.Empty : string.Join(", ", value); }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);
			if (availableTags == null || availableTags.Count == 0)
				return;
			StringBuilder links = new StringBuilder();
			foreach (PostCategory tag in availableTags)
			{
				string script = string.Format("var b=document.getElementById('{0}'); b.value = (b.value.replace(/\\s+$/,'').length > 0 ? b.value.replace(/[\\s,]+$/,'') + ', ' : '') + '{1}'; return false;", ClientID, JavaScript.Encode(tag.Name));
				links.AppendFormat(" <a href=\"#\" onclick=\"{0}\">{1}</a>", Globals.HtmlEncode(script), Globals.HtmlEncode(tag.Name));
			}
			writer.Write("<div class=\"CommonTagEditorAvailable\">{0}</div>", links.ToString());
		}
	}

	/// <summary>
	/// Page regions of a control panel page: each Content is placed into the Container's template
	/// (TemplateFile, a user control) at the control of the same ID.
	/// </summary>
	public class Content : PlaceHolder
	{
	}

	public class Container : Control, INamingContainer
	{
		public string TemplateFile
		{
			get { return (string) ViewState["TemplateFile"] ?? string.Empty; }
			set { ViewState["TemplateFile"] = value; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (string.IsNullOrEmpty(TemplateFile))
				return;
			Control template = Page.LoadControl(TemplateFile);
			List<Content> regions = new List<Content>();
			foreach (Control c in Controls)
				if (c is Content)
					regions.Add((Content) c);
			foreach (Content region in regions)
			{
				Control target = template.FindControl(region.ID);
				if (target == null)
					continue;
				Controls.Remove(region);
				target.Controls.Add(region);
			}
			Controls.AddAt(0, template);
		}
	}
}
