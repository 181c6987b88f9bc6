using System;
using System.Web;
using System.Xml.Serialization;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// The tabs of a tab.config file, read by TabControl through the XML serializer.
	/// </summary>
	[XmlRoot("Tabs")]
	public class TabCollection
	{
		[XmlElement("Tab")]
		public Tab[] Tabs = new Tab[0];
	}

	/// <summary>
	/// One tab of a tab.config file: its link (UrlName with parameters, or a legacy Href), its text
	/// (Text or a resource), the roles that see it, and an optional IMenuItem that decides whether it shows.
	/// </summary>
	public class Tab
	{
		[XmlAttribute] public string Name;
		[XmlAttribute] public string Text;
		[XmlAttribute] public string ResourceName;
		[XmlAttribute] public string ResourceFile;
		[XmlAttribute] public string UrlName;
		[XmlAttribute] public string Href;
		[XmlAttribute] public string QueryString;
		[XmlAttribute] public string Roles;
		[XmlAttribute] public string Filter;
		[XmlAttribute] public string Parameters;
		[XmlAttribute] public bool IsRoot;
		[XmlAttribute] public bool Enabled = true;
		/// <summary>Type name of an IMenuItem that decides whether the tab shows.</summary>
		[XmlAttribute] public string Validator;

		[XmlElement("Tab")]
		public Tab[] Children = new Tab[0];

		public bool HasChildren { get { return Children != null && Children.Length > 0; } }
		public bool HasText { get { return !string.IsNullOrEmpty(Text); } }
		public bool HasHref { get { return !string.IsNullOrEmpty(Href); } }
		public bool HasQueryString { get { return !string.IsNullOrEmpty(QueryString); } }
		public bool HasRoles { get { return !string.IsNullOrEmpty(Roles); } }
		public bool HasParameters { get { return !string.IsNullOrEmpty(Parameters); } }

		/// <summary>The comma separated Parameters, handed to the url's format.</summary>
		public object[] UrlParameters
		{
			get { return HasParameters ? (object[]) Parameters.Split(',') : new object[0]; }
		}

		public bool IsValid(HttpContext context)
		{
			if (!Enabled)
				return false;
			if (string.IsNullOrEmpty(Validator))
				return true;
			Type t = Type.GetType(Validator, true);
			return ((IMenuItem) Activator.CreateInstance(t)).IsValid(context);
		}
	}

	/// <summary>
	/// Decides whether a control panel tab or menu item is shown for the request.
	/// </summary>
	public interface IMenuItem
	{
		bool IsValid(HttpContext context);
	}
}
