using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// The control panel's message box: a success or error line (Text, or ResourceName from the control
	/// panel resources), hidden until a page sets Visible.
	/// </summary>
	public class StatusMessage : Label
	{
		public StatusMessage()
		{
			Visible = false;
		}

		public bool Success
		{
			get { return (bool) (ViewState["Success"] ?? true); }
			set { ViewState["Success"] = value; }
		}

		/// <summary>A message about the site's licence (shown in its own style).</summary>
		public bool IsLicenseMessage
		{
			get { return (bool) (ViewState["IsLicenseMessage"] ?? false); }
			set { ViewState["IsLicenseMessage"] = value; }
		}

		public string ResourceName
		{
			get { return (string) ViewState["ResourceName"] ?? string.Empty; }
			set { ViewState["ResourceName"] = value; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			string text = string.IsNullOrEmpty(ResourceName) ? Text : CommunityServer.ControlPanel.Components.ResourceManager.GetString(ResourceName);
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, IsLicenseMessage ? "CommonMessageLicense" : (Success ? "CommonMessageSuccess" : "CommonMessageError"));
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.Write(text);
			writer.RenderEndTag();
		}
	}

	/// <summary>The "configuration saved" message of the settings pages.</summary>
	public class ConfigOKStatusMessage : StatusMessage
	{
		public ConfigOKStatusMessage()
		{
			ResourceName = "CP_Config_OK";
		}
	}

	/// <summary>Tells that the settings are read from their file only and can't be changed here.</summary>
	public class FileOnlyStatusMessage : StatusMessage
	{
		public FileOnlyStatusMessage()
		{
			ResourceName = "CP_Config_FileOnly";
			Success = false;
		}
	}
}
