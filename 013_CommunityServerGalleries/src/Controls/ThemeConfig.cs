/*
 * Reads a theme's settings from skin.config in its folder under the gallery ThemeLocation. Create
 * fills the parent and a semicolon-separated roles list from the Skin element's attributes, and
 * when the file is absent sets the parent to the default theme. The other properties derive their
 * answers from those values and the shared gallery configuration.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;

using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
	public class ThemeConfig
	{
		private string _name;
		private string _parent = null;
		private string[] _roles = null;
		private string _dateFormat = "f";

		public ThemeConfig(string name)
		{
			this._name = name;
		}

		public string Name
		{
			get{ return this._name; }
		}

		public string Parent
		{
			get{ return this._parent; }
		}

		public string[] Roles
		{
			get{ return this._roles; }
		}

		public string DateFormat
		{
			get{ return this._dateFormat; }
		}

		/// <summary>
		/// Whether the theme lists at least one role
		/// </summary>
		public bool HasRoles
		{
			get
			{
				// A blank list counts as none: roles="" splits into one empty string, so this
				// returns false.
				return Roles != null && Roles.Length > 0 && Roles[0].Trim().Length > 0;
			}
		}

		public static ThemeConfig Create(string name)
		{
			ThemeConfig themeConfig = new ThemeConfig(name);

			string path = HttpContext.Current.Server.MapPath(config.ThemeLocation + name + "/skin.config");
			if (File.Exists(path))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);

				XmlAttributeCollection attributes = doc.SelectSingleNode("Skin").Attributes;

				XmlAttribute attr_parent = attributes["parent"];
				if (attr_parent != null)
					themeConfig._parent = attr_parent.Value;

				XmlAttribute attr_roles = attributes["roles"];
				if (attr_roles != null)
					themeConfig._roles = attr_roles.Value.Split(';');
			}
			else
			{
				themeConfig._parent = config.DefaultTheme; 
			}

			return themeConfig;
		}

		private string dirPath = null;
		public string ThemeDirectoryPath
		{
			get
			{
				if (this.dirPath == null)
					this.dirPath = HttpContext.Current.Server.MapPath(config.ThemeLocation + Name) + "";
				return this.dirPath;
			}
		}

		public bool IsDefault
		{
			get
			{
				return string.Compare(this.Name, config.DefaultTheme, true) == 0;
			}
		}

		public bool HasParent
		{
			get
			{
				// The default theme never reports a parent, even when its skin.config names one.
				return !this.IsDefault && !Globals.IsNullorEmpty(Parent);
			}
		}

		private static GalleryConfiguration config = GalleryConfiguration.Instance();
	}
}
