using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>A help icon whose text comes from the control panel resources unless ResourceFile names another file.</summary>
	public class HelpIcon : Base.HelpIcon
	{
		protected override string GetResourceString()
		{
			if (string.IsNullOrEmpty(_resourceName) || !string.IsNullOrEmpty(_resourceFile))
				return base.GetResourceString();
			return CommunityServer.ControlPanel.Components.ResourceManager.GetString(_resourceName);
		}
	}

	/// <summary>A form label reading the control panel resources by default.</summary>
	public class FormLabel : CommunityServer.Controls.FormLabel
	{
		public FormLabel()
		{
			ResourceFile = "ControlPanelResources.xml";
		}
	}

	/// <summary>A label reading the control panel resources by default.</summary>
	public class ResourceLabel : CommunityServer.Controls.ResourceLabel
	{
		public override string ResourceFile
		{
			get { return (string) ViewState["ResourceFile"] ?? "ControlPanelResources.xml"; }
			set { ViewState["ResourceFile"] = value; }
		}
	}

	/// <summary>A link whose text may come from the control panel resources.</summary>
	public class Hyperlink : HyperLink
	{
		public string ResourceName
		{
			get { return (string) ViewState["ResourceName"] ?? string.Empty; }
			set { ViewState["ResourceName"] = value; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!string.IsNullOrEmpty(ResourceName))
				Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString(ResourceName);
		}
	}

	/// <summary>The control panel's modal window link.</summary>
	public class Modal : CommunityServer.Controls.Modal
	{
	}

	/// <summary>
	/// A button that opens Url in the modal window; when the window closes with a value, the page
	/// posts back and Click is raised.
	/// </summary>
	public class ModalButton : System.Web.UI.WebControls.Button
	{
		public string Url
		{
			get { return (string) ViewState["Url"] ?? string.Empty; }
			set { ViewState["Url"] = value; }
		}

		public int Width { get; set; } = 500;
		public int Height { get; set; } = 400;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			OnClientClick = ModalScript.Open(this, Url, Width, Height);
		}
	}

	/// <summary>The link form of ModalButton.</summary>
	public class ModalLink : LinkButton
	{
		public string Url
		{
			get { return (string) ViewState["Url"] ?? string.Empty; }
			set { ViewState["Url"] = value; }
		}

		public int Width { get; set; } = 500;
		public int Height { get; set; } = 400;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			OnClientClick = ModalScript.Open(this, Url, Width, Height);
		}
	}

	internal static class ModalScript
	{
		/// <summary>Opens url in the modal window; a value returned on close posts the control back.</summary>
		public static string Open(Control control, string url, int width, int height)
		{
			string postBack = control.Page.ClientScript.GetPostBackEventReference(control, string.Empty);
			return ModalHelper.BuildHandler(control.Page, url, width, height, "function(r){ if (r) { " + postBack + "; } }", true);
		}
	}
}

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>A link whose text is written as markup (folder names in bold in the blog's file list).</summary>
	public class Href : System.Web.UI.WebControls.HyperLink
	{
	}
}
