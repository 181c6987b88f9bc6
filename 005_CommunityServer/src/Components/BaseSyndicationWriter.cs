using System;
using System.IO;
using System.Xml;
using CommunityServer.Components;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// Encapsulates how syndication xml is created.
	/// </summary>
	public abstract class BaseSyndicationWriter : XmlTextWriter
	{
		protected const string styleElement = "<?xml-stylesheet type=\"text/xsl\" href=\"{0}\" media=\"screen\"?>";
		protected string BaseUrl;
		private StringWriter _stringWriter;
		private Section _section;	
		/// <summary>
		/// The default style sheet comes from site URLs when the writer is created; callers may
		/// replace it through StyleSheet.
		/// </summary>
		private string _styleSheet = Globals.GetSiteUrls().RssStyleSheet();
		protected List<Post> posts;
		protected abstract string EnclosureUrl(PostAttachment postAttachment);
		private bool _isBuilt = false;

		/// <summary>
		/// Builds the RSS Xml Feed
		/// </summary>
		protected abstract void Build();

		/// <summary>
		/// XSL style sheet used to transform the rss xml
		/// </summary>
		public string StyleSheet
		{
			get{return _styleSheet;}
			set{_styleSheet = value;}
		}

		/// <summary>
		/// Creates the xml-stylesheet node
		/// </summary>
		/// <param name="path"></param>
		protected virtual void WriteStyleSheet(string path) 
		{
			this.WriteRaw(string.Format(styleElement, BaseUrl + path));
		}

		/// <summary>
		/// Convienience method to return the current section.
		/// </summary>
		protected Section CurrentSection
		{
			get{return _section;}
		}

		/// <summary>
		/// The private constructor shares one StringWriter between the XML writer and GetXml, and
		/// writes the XML declaration straight to it before any element.
		/// </summary>
		private BaseSyndicationWriter(List<Post> posts, Section section, string baseUrl, StringWriter stringWriter):base(stringWriter)
		{
			this.posts = posts;
			_stringWriter = stringWriter;
			_section = section;
			BaseUrl = baseUrl;
			stringWriter.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
			
		}

		public BaseSyndicationWriter(List<Post> posts, Section section,string baseUrl):this(posts, section, baseUrl, new StringWriter()) {}
		
		/// <summary>
		/// Retrieve the xml string.
		/// </summary>
		/// <returns></returns>
		public string GetXml()
		{
			// Build runs only once per instance, so later calls return the same text instead of
			// writing the document a second time.
			if (!_isBuilt)
			{
				this.Build();
				_isBuilt = true;
			}
			return _stringWriter.ToString();
		}

		/// <summary>
		/// the xml string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return GetXml();
		}

		protected virtual bool UseAggBugs
		{
			get{return false;}
		}

		protected virtual bool AllowComments
		{
			get{return true;}
		}

		protected virtual string FormatUrl(string url) 
		{
			if (url.IndexOf("http://",0) >= 0)
				return url;
			return BaseUrl + url;
		}
	}
}
