using System;
using System.Web;
using System.Xml;
using System.IO;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Components
{
	public class ThemeConfigurationDataExporterHandler : IHttpHandler
	{
		public bool IsReusable
		{
			get { return false; }
		}

		public virtual void ProcessRequest(HttpContext context)
		{
			CSContext csContext = CSContext.Current;

			// A "theme" query value overrides the site theme.
			string themeName = context.Request.QueryString["theme"] ?? csContext.SiteTheme;

			ThemeConfigurationData data = ThemeConfigurationDatas.GetThemeConfigurationData(themeName, false);
			// An unknown theme writes nothing, leaving an empty response.
			if(data != null)
			{
				ThemeConfigurationDataExporter exporter = new ThemeConfigurationDataExporter(data, context, csContext);
				exporter.Export();
			}
		}
	}

	public class ThemeConfigurationDataExporter : PropertyValueExporter
	{
		private CSContext _csContext;
		private HttpContext _httpContext;
		private ThemeConfigurationData _themeData;

        public ThemeConfigurationDataExporter(ThemeConfigurationData themeData, HttpContext httpContext, CSContext csContext) : base(themeData)
        {
			_themeData = themeData;
			_csContext = csContext;
			_httpContext = httpContext;
		}

		public CSContext CSContext
		{
			get { return _csContext; }
		}

		public HttpContext HttpContext
		{
			get { return _httpContext; }
		}

		public ThemeConfigurationData ThemeConfigurationData
		{
			get { return _themeData; }
		}

		public virtual void Export()
		{
			HttpContext.Response.Clear();
			HttpContext.Response.ContentType = "text/xml";
			HttpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			// UrlEncode turns spaces into '+', so they are swapped for %20 to keep them in the
			// saved name: "My Theme" becomes "My%20Theme-ThemeConfiguration.xml".
			HttpContext.Response.AddHeader("Content-disposition", "attachment; filename=" + HttpContext.Server.UrlEncode(ThemeConfigurationData.ThemeName + "-ThemeConfiguration.xml").Replace("+", "%20"));

			StringWriter output = new StringWriter();
			XmlTextWriter xml = new XmlTextWriter(output);
			xml.Formatting = Formatting.Indented;

			// output
			xml.WriteStartElement("theme");
			xml.WriteAttributeString("name", ThemeConfigurationData.ThemeName);

			xml.WriteStartElement("dynamicConfiguration");
			ExportToXml(xml);
			xml.WriteEndElement();

			// Closes the theme element with an explicit end tag.
			xml.WriteFullEndElement();
			xml.Close();
		
			// The document is built in memory and written in one piece after the headers are set.
			HttpContext.Response.Write(output.ToString());
		}

		protected override byte[] GetUrlContent(string url, Valbeto.DynamicConfiguration.Components.Property property)
		{
			// File contents are only fetched for themes with no section (SectionID of zero or
			// less) when site file storage is on. A failed fetch returns null, the same as not
			// fetching.
			if(ThemeConfigurationData.SectionID <= 0 && CSContext.Config.EnableSiteFileStorage)
			{
				try
				{
					return SiteFiles.GetFileContentFromUrl(url);
				}
				catch {}
			}
			return null;
		}
	}
}
