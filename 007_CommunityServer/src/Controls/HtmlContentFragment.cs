/*
 * Configurable content fragment that shows a stored HTML value. GetPropertyGroups declares its two
 * settings, a "title" string and an "html" string edited in an HTML editor. AddContentControls
 * reads "html" back, renders it through GenericContent for a page target and adds the result as a
 * literal. GetFragmentHeader returns the "title" setting.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
	public class HtmlContentFragment : ConfigurableContentFragmentBase
	{
		public override string FragmentName 
		{ 
			get 
			{ 
				return ResourceManager.GetString("CF_GenericContent"); 
			}
		}
		public override string FragmentDescription
		{
			get
			{
				return ResourceManager.GetString("CF_GenericContentDesc");
			}
		}

		/// <summary>
		/// Adds relevant content controls.
		/// </summary>
		/// <param name="control">Target control to add content controls to.</param>
		public override void AddContentControls(Control control)
		{
			// Nothing is added when no HTML is stored, or when rendering turns it into an empty
			// string.
			string html = GetHtmlValue("html","");
			if (!string.IsNullOrEmpty(html))
			{
				html = new GenericContent(html).RenderedBody(PostTarget.Page);

				if (!string.IsNullOrEmpty(html))
				{
					control.Controls.Add(new LiteralControl(html));
				}
			}
		}
		
		public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup group1 = new PropertyGroup("group1", ResourceManager.GetString("Options"), 1);
			// The title's default is the fragment's localized name, which is also the fallback
			// GetFragmentHeader uses when no title is stored.
			Property prop1 = new Property("title", ResourceManager.GetString("CF_Title"), PropertyType.String, 1, FragmentName);
			group1.Properties.Add(prop1);

			Property prop2 = new Property("html", ResourceManager.GetString("CF_Content"), PropertyType.HtmlString, 2, "");
			prop2.ControlType = typeof(HtmlEditorStringControl);
			prop2.Attributes["width"] = "100%";
			prop2.Attributes["height"] = "250px";
			group1.Properties.Add(prop2);

			return new PropertyGroup[] { group1 };
		}

		public override string GetFragmentHeader(Control control)
		{
			return GetStringValue("title", FragmentName);
		}
	}
}
