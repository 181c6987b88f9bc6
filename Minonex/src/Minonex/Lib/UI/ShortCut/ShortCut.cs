/*
 * ShortCutTable turns a three-level tree of sections, groups and links into controls.
 * CreateChildControls writes the heading, the description and the optional tutorial link, then
 * adds the control returned by each section's Render. Each section renders its groups, and each
 * group renders its links inside a list. Sections and their contents are read only when the child
 * controls are created, and each Render call builds new controls.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.ShortCut
{
	/// <summary>A page of links: sections (a titled box each), in them groups (icon, title, link), in them the links.</summary>
	public class ShortCutTable : WebControl
	{
		/// <summary>
		/// Holds ShortCutSection objects; the loop in CreateChildControls casts each item, so an
		/// item of any other type throws there.
		/// </summary>
		public ArrayList Sections = new ArrayList();
		/// <summary>Heading and text above the sections; with DisplayHelpTutorial a link to the help's tutorial follows them.</summary>
		public string Title;
		public string Description;
		public bool DisplayHelpTutorial;

		public ShortCutTable() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "shortcuts";
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		protected override void CreateChildControls()
		{
			// Clearing first keeps a second call from adding the heading and the sections twice.
			Controls.Clear();
			if (Title != null)
				Controls.Add(new LiteralControl("<h2 class=\"shortcuts-title\">" + HtmlUtil.Encode(Title) + "</h2>"));
			if (Description != null)
				Controls.Add(new LiteralControl("<p class=\"shortcuts-description\">" + HtmlUtil.Encode(Description) + "</p>"));
			if (DisplayHelpTutorial)
			{
				HyperLink tutorial = new HyperLink();
				// The caption is encoded here because HyperLink.Text is written out as given.
				tutorial.Text = HtmlUtil.Encode(_("Tutorial"));
				tutorial.NavigateUrl = new ContextHelp("tutorial").Url;
				tutorial.Target = "online_help_window";
				Controls.Add(tutorial);
			}
			foreach (ShortCutSection section in Sections)
				Controls.Add(section.Render());
		}
	}

	public class ShortCutSection
	{
		public string Title;
		public ArrayList Groups = new ArrayList();

		public ShortCutSection() { }

		public ShortCutSection(string title)
		{
			Title = title;
		}

		public virtual Control Render()
		{
			Panel panel = new Panel();
			panel.CssClass = "shortcut-section";
			if (Title != null)
				panel.Controls.Add(new LiteralControl("<div class=\"shortcut-section-title\">" + HtmlUtil.Encode(Title) + "</div>"));
			// Each item in Groups must be a ShortCutGroup, since the loop casts it.
			foreach (ShortCutGroup group in Groups)
				panel.Controls.Add(group.Render());
			return panel;
		}
	}

	public class ShortCutGroup
	{
		public string IconUrl;
		public string Title;
		public string Url;
		public ArrayList ShortCuts = new ArrayList();

		/// <summary>
		/// A group with a title only: no icon and no link on the heading.
		/// </summary>
		public ShortCutGroup(string title) : this(null, title, null) { }

		public ShortCutGroup(string iconUrl, string title, string url)
		{
			IconUrl = iconUrl;
			Title = title;
			Url = url;
		}

		public virtual Control Render()
		{
			Panel panel = new Panel();
			panel.CssClass = "shortcut-group";
			// The title is encoded once and then wrapped. The link goes around the text and the
			// icon goes before the link. For example, icon "i.png", Url "/a" and Title "Mail" give
			// an img tag, a space, then a link to "/a" reading "Mail".
			string title = HtmlUtil.Encode(Title);
			if (Url != null)
				title = "<a href=\"" + HtmlUtil.Encode(Url) + "\">" + title + "</a>";
			if (IconUrl != null)
				title = "<img src=\"" + HtmlUtil.Encode(IconUrl) + "\" alt=\"\" /> " + title;
			// The list opened here is closed after the loop, with each link in its own item. A
			// group with no shortcuts still writes an empty list.
			panel.Controls.Add(new LiteralControl("<div class=\"shortcut-group-title\">" + title + "</div><ul>"));
			foreach (ShortCut shortCut in ShortCuts)
			{
				panel.Controls.Add(new LiteralControl("<li>"));
				panel.Controls.Add(shortCut.Render());
				panel.Controls.Add(new LiteralControl("</li>"));
			}
			panel.Controls.Add(new LiteralControl("</ul>"));
			return panel;
		}
	}

	/// <summary>One link: its text, address and the window it opens in.</summary>
	public class ShortCut
	{
		public string Title;
		public string Url;
		public string Target;

		public ShortCut(string title, string url) : this(title, url, null) { }

		public ShortCut(string title, string url, string target)
		{
			Title = title;
			Url = url;
			Target = target;
		}

		public virtual Control Render()
		{
			HyperLink link = new HyperLink();
			link.Text = HtmlUtil.Encode(Title);
			link.NavigateUrl = Url;
			// With no Target, the link's target is left unset.
			if (Target != null)
				link.Target = Target;
			return link;
		}
	}
}
