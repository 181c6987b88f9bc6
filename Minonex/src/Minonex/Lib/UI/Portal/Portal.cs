using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.Portal
{
	/// <summary>
	/// A site administrator's start page of three columns of boxes (modules). The page class fills the
	/// columns in the handlers of PrepareLeftColumn, PrepareCenterColumn and PrepareRightColumn, which run
	/// when the page is initialized; SetupCssFiles names the page's style sheets.
	/// </summary>
	public class SiteAdminPortal : BaseWebForm
	{
		public event EventHandler PrepareLeftColumn;
		public event EventHandler PrepareCenterColumn;
		public event EventHandler PrepareRightColumn;

		protected PortalColumn LeftColumn = new PortalColumn();
		protected PortalColumn CenterColumn = new PortalColumn();
		protected PortalColumn RightColumn = new PortalColumn();

		/// <summary>The site the page works on, with its services.</summary>
		public Minonex.WVH.SiteInfo SiteInfo
		{
			get { return Minonex.CP.Lib.Globals.WorkingSiteInfo(); }
		}

		/// <summary>The style sheets of the panel's level.</summary>
		protected virtual void SetupCssFiles()
		{
			CssFiles.Add(GetApplicationPath() + "/brandingFiles/isp/isp_standard.css");
		}

		protected override void OnInit(EventArgs e)
		{
			SetupCssFiles();
			if (PrepareLeftColumn != null)
				PrepareLeftColumn(this, EventArgs.Empty);
			if (PrepareCenterColumn != null)
				PrepareCenterColumn(this, EventArgs.Empty);
			if (PrepareRightColumn != null)
				PrepareRightColumn(this, EventArgs.Empty);
			base.OnInit(e);
		}

		public override void RenderForm()
		{
			Html html = new Html();
			Table table = new Table();
			table.Width = Unit.Percentage(100);
			TableRow row = new TableRow();
			foreach (PortalColumn column in new PortalColumn[] { LeftColumn, CenterColumn, RightColumn })
			{
				TableCell cell = new TableCell();
				cell.VerticalAlign = VerticalAlign.Top;
				cell.Controls.Add(column);
				row.Cells.Add(cell);
			}
			table.Rows.Add(row);
			html += table;
			SetHtml(html);
		}
	}

	/// <summary>A column of the portal: titles and modules, one under the other.</summary>
	public class PortalColumn : WebControl, INamingContainer
	{
		/// <summary>Heading shown above the column's rows and modules.</summary>
		public string Title;

		public PortalColumn() : base(HtmlTextWriterTag.Div) { }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (Title != null)
				writer.Write("<div class=\"portal-column-title\">" + HtmlUtil.Encode(Title) + "</div>");
			base.RenderContents(writer);
		}

		public void AddTitleRow(string title)
		{
			Controls.Add(new LiteralControl("<div class=\"portal-title\">" + HtmlUtil.Encode(title) + "</div>"));
		}

		public void AddModule(PortalModule module)
		{
			Controls.Add(module);
		}
	}

	/// <summary>A box of the portal with its title; modules add their content in CreateChildControls.</summary>
	public class PortalModule : WebControl, INamingContainer
	{
		public string Title;

		public PortalModule() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "portal-module";
		}

		public PortalModule(string title) : this()
		{
			Title = title;
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (Title != null)
				writer.Write("<div class=\"portal-module-title\">" + HtmlUtil.Encode(Title) + "</div>");
			base.RenderContents(writer);
		}
	}

	/// <summary>A portal box of links, one a line.</summary>
	public class PortalLinksModule : PortalModule
	{
		public PortalLinksModule() { }

		public PortalLinksModule(string title) : base(title) { }

		public HyperLink AddLink(string text, string url)
		{
			HyperLink link = new HyperLink();
			link.Text = HtmlUtil.Encode(text);
			link.NavigateUrl = url;
			Controls.Add(link);
			Controls.Add(new LiteralControl("<br />"));
			return link;
		}
	}

	/// <summary>A wide portal box of links, each with a line telling what it is for, under a subtitle.</summary>
	public class PortalCenterLinksModule : PortalModule
	{
		public string Subtitle;

		public PortalCenterLinksModule(string title) : base(title) { }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (Title != null)
				writer.Write("<div class=\"portal-module-title\">" + HtmlUtil.Encode(Title) + "</div>");
			if (Subtitle != null)
				writer.Write("<div class=\"portal-module-subtitle\">" + HtmlUtil.Encode(Subtitle) + "</div>");
			RenderChildren(writer);
		}

		public HyperLink AddLink(string text, string url, string description)
		{
			HyperLink link = new HyperLink();
			link.Text = HtmlUtil.Encode(text);
			link.NavigateUrl = url;
			Controls.Add(link);
			Controls.Add(new LiteralControl("<div class=\"portal-link-description\">" + HtmlUtil.Encode(description) + "</div>"));
			return link;
		}
	}
}
