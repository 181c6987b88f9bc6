/*
 * Holds the settings of one named blog theme, read from the skin.config file in that theme's
 * folder under the configured theme location. Create starts from defaults (CSS and print CSS on,
 * date format "f", no parent, no roles) and overrides each one that appears as an attribute on the
 * Skin root element. If the file is missing, the parent falls back to the configured default
 * theme. Create and ThemeDirectoryPath map paths through the current HttpContext, so they need a
 * live request.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Security.Principal;
using System.Web.Security;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Controls {
	/// <summary>
	/// Summary description for ThemeConfig.
	/// </summary>
	public class ThemeConfig
	{
		#region Properties

		private string _name;
		public string Name
		{
			get { return _name; }
		}

		private string _parent = null;
		public string Parent
		{
			get { return _parent; }
		}

		private bool _enableCSS = true;
		public bool EnableCSS
		{
			get { return _enableCSS; }
		}

		private bool _enableprintCSS = true;
		public bool EnablePrintCSS
		{
			get { return _enableprintCSS; }
		}

		private string[] _roles = null;
		public string[] Roles
		{
			get { return _roles; }
		}

		private string _dateFormat = "f";
		public string DateFormat
		{
			get { return _dateFormat; }
		}

		public bool HasRoles
		{
			// Only the first entry is checked, so roles="" splits to [""] and gives false.
			get { return (Roles != null && Roles.Length > 0 && Roles[0].Trim().Length > 0); }
		}
		#endregion

		#region Constructs

		public ThemeConfig(string name) {
			this._name = name;
		}

		#endregion

		#region Public Methods

		public static ThemeConfig Create(string name) 
		{
			ThemeConfig t = new ThemeConfig(name);
			string skinConfig = HttpContext.Current.Server.MapPath(config.ThemeLocation + name + "/skin.config");
			if (File.Exists(skinConfig)) 
			{
				XmlDocument skin = new XmlDocument();
				skin.Load(skinConfig);
				XmlAttributeCollection xmlAttributes = skin.SelectSingleNode("Skin").Attributes;
				XmlAttribute parent = xmlAttributes["parent"];
				if (parent != null)
					t._parent = parent.Value;
						
				XmlAttribute roles = xmlAttributes["roles"];
				if (roles != null)
					t._roles = roles.Value.Split(';');
						
				XmlAttribute dateFormat = xmlAttributes["dateFormat"];
				if (dateFormat != null)
					t._dateFormat = dateFormat.Value;
						
				XmlAttribute enableCss = xmlAttributes["enableCSS"];
				if (enableCss != null)
					t._enableCSS = Boolean.Parse(enableCss.Value);

				XmlAttribute enableprintCss = xmlAttributes["enablePrintCSS"];
				if (enableprintCss != null)
					t._enableprintCSS = Boolean.Parse(enableprintCss.Value);
					
			} 
			else 
			{
				// When the default theme itself has no file, this makes it name itself as parent;
				// HasParent filters that case out.
				t._parent = config.DefaultTheme;
			}
			return t;
		}

		private string dirPath = null;
		public string ThemeDirectoryPath 
		{
			get 
			{
				if (dirPath == null)
				{
					// The path is computed once per instance and then cached; the trailing
					// backslash lets callers append file names directly.
					dirPath = HttpContext.Current.Server.MapPath(config.ThemeLocation + this.Name)+@"\";
				}

				return dirPath;
			}
		}

		#endregion
		
		#region Private Properties

		private static WeblogConfiguration config = WeblogConfiguration.Instance();
		public bool IsDefault 
		{
			// The comparison ignores case, so "Default" and "default" match.
			get { return String.Compare(Name, config.DefaultTheme, true)==0; }
		}

		public bool HasParent 
		{
			get { return (!IsDefault && !Globals.IsNullorEmpty(Parent)); }
		}

		#endregion
	}
}
