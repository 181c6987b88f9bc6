using System;
using System.Xml;

using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Manages the settings for the Wiki application.
	/// </summary>
	public class WikiConfiguration : ApplicationConfiguration
	{
		#region Constructor / GetConfig / Instance

		/// <summary>
		/// Gets the current instance of <see cref="T:WikiConfiguration"/>.
		/// </summary>
		/// <returns>The current instance of <see cref="T:WikiConfiguration"/>.</returns>
		public static new WikiConfiguration GetConfig()
		{
			return GetConfig( true );
		}

		/// <summary>
		/// Gets an instance of <see cref="T:WikiConfiguration"/>.
		/// </summary>
		/// <returns>The instance of <see cref="T:WikiConfiguration"/>.</returns>
		public static WikiConfiguration Instance()
		{
			return GetConfig( true );
		}

		/// <summary>
		/// Gets an instance of <see cref="T:WikiConfiguration"/>.
		/// </summary>
		/// <param name="useCache">If <see langword="true"/>, the configuration instance is cached.</param>
		/// <returns>An instance of <see cref="T:WikiConfiguration"/>. A newly created <see cref="T:WikiConfiguration"/>, or a cached instance, whichever is applicable.</returns>
		public static new WikiConfiguration GetConfig(bool useCache)
		{
			// This is shared by GetConfig() and Instance(), so both return the same cached object
			// when caching is used.
			return Instance(thisType, useCache) as WikiConfiguration;
		}

		private static readonly Type thisType = typeof(WikiConfiguration);

		#endregion

		#region Protected Methods

		/// <summary>
		/// Parses the current configuration instance node.
		/// </summary>
		/// <param name="node">The node.</param>
		protected override void Initialize(XmlNode node)
		{
			base.Initialize (node);

			// A missing node leaves the built-in extension list in place, and the base class has
			// already run by this point.
			if(node == null) return;

			XmlAttributeCollection attributeCollection = node.Attributes;

			// The attribute name is spelled "wikiFileStorageExtentensions", so the configuration
			// file must use exactly that spelling for it to be read.
			XmlAttribute attr = attributeCollection["wikiFileStorageExtentensions"];

			if (attr != null)
			{
				// A present attribute replaces the default list entirely rather than adding to it.
				WikiFileStorageExtensions = attr.Value;
			}
		}

		/// <summary>
		/// Gets the config section.
		/// </summary>
		/// <value>The section.</value>
		protected override string ConfigSection
		{
			get {return "CommunityServer/Wikis";}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the Community Server application type.
		/// </summary>
		/// <value>The type of the application.</value>
		public override ApplicationType ApplicationType
		{
            get { return WikiRoleConstants.WikiApplicationType; }
		}

		/// <summary>
		/// This is a comma-separated list of extensions without dots, used when the configuration
		/// gives no override.
		/// </summary>
		private string _wikiFileStorageExtentensions = "123,aac,ai,aiff,art,asf,asx,avi,bmp,config,csd,css,db,db,dmg,doc,docx,drw,eml,flac,flv,gif,gz,htm,html,ics,jpeg,jpg,log,m4a,m4p,m4v,mdb,mdbx,mid,midi,mmv,mov,mp3,mp4,mpg,msg,ogg,pdf,png,pps,ppt,pptx,ps,psd,qt,ram,rar,rm,rtf,sit,sitx,sql,swf,tif,tiff,txt,vcf,vcs,wav,wma,wmv,wpd,wps,xls,xlsx,xml,zip";

		/// <summary>
		/// Gets or sets the wiki file storage extentensions.
		/// </summary>
		/// <value>The wiki file storage extentensions.</value>
		public virtual string WikiFileStorageExtensions
		{
			get { return _wikiFileStorageExtentensions; }
			set { _wikiFileStorageExtentensions = value; }
		}
		#endregion
	}
}
