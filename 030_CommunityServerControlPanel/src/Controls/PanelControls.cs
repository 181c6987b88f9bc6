using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// The ink editor of the post form: the InkWeb.InkArea object of the browser, with its ink kept
	/// in a hidden field; buttons registered with RegisterLinkButton copy the ink into it before posting.
	/// </summary>
	public class InkWebControl : Control, INamingContainer
	{
		private HtmlInputHidden inkField;

		public bool Enabled
		{
			get { return (bool) (ViewState["Enabled"] ?? true); }
			set { ViewState["Enabled"] = value; }
		}

		public int Width
		{
			get { return (int) (ViewState["InkWidth"] ?? 600); }
			set { ViewState["InkWidth"] = value; }
		}

		public int Height
		{
			get { return (int) (ViewState["InkHeight"] ?? 480); }
			set { ViewState["InkHeight"] = value; }
		}

		public string InkData
		{
			get { EnsureChildControls(); return inkField.Value; }
			set { EnsureChildControls(); inkField.Value = value; }
		}

		protected override void CreateChildControls()
		{
			inkField = new HtmlInputHidden();
			inkField.ID = "InkData";
			Controls.Add(inkField);
		}

		public void RegisterLinkButton(WebControl button)
		{
			button.Attributes["onclick"] = ClientID + "_Save(); " + button.Attributes["onclick"];
		}

		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);
			if (!Enabled)
				return;
			writer.Write("<object id=\"{0}_Ink\" height=\"{3}\" width=\"{2}\" classid=\"{1}#InkWeb.InkArea\" ViewAsText=\"ViewAsText\"></object>", ClientID, Globals.GetSiteUrls().InkDll, Width, Height);
			writer.Write("<script type=\"text/javascript\">var {0}_ic = document.getElementById('{0}_Ink'); var {0}_hc = document.getElementById('{1}');"
				+ " if ({0}_ic != null && {0}_ic.InkEnabled) {0}_ic.InkData = {0}_hc.value;"
				+ " function {0}_Save() {{ try {{ if ({0}_ic.InkEnabled) {0}_hc.value = {0}_ic.InkData; }} catch (e) {{ }} }}</script>", ClientID, inkField.ClientID);
		}
	}

	/// <summary>
	/// Writes the folder of the weblog given by the SectionID query value again (the folder named
	/// after its key with a default.aspx sending visitors to the blog); shown when blogs get folders.
	/// </summary>
	public class DirectoryWriter : LinkButton
	{
		protected override void OnClick(EventArgs e)
		{
			Weblog weblog = Weblogs.GetWeblog(CSContext.Current.GetIntFromQueryString("SectionID", -1), false, false);
			if (weblog != null)
				Weblogs.CreateBlogDirectory(weblog);
			base.OnClick(e);
		}
	}

	/// <summary>The tabs of the page's tab.config shown as the control panel's side navigation.</summary>
	public class ControlPanelNavigationSidebar : PanelTabControl
	{
	}
}
