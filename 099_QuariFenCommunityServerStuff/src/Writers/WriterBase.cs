/*
 * Base for XML writers that fill a StringWriter. GetXml, and ToString through it, runs Build only
 * on the first call and then returns the accumulated text, so repeated calls never write twice.
 */
using System.IO;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace QuariFen.CommunityServerStuff.Writers {
	internal class WriterBase : XmlTextWriter {
		private Section _currentSection;
		private CSContext _csContext;
		private SiteSettings _siteSettings;
		private StringWriter _sw;
		private bool isBuilt = false;

		public CSContext CSContext {
			get {
				return _csContext;
			}
		}

		public SiteSettings SiteSettings {
			get {
				return _siteSettings;
			}
		}

		public WriterBase(SiteSettings siteSettings, StringWriter sw) : base(sw) {
			this._csContext = CSContext.Current;
			this._siteSettings = _csContext.SiteSettings;
			this._sw = sw;
		}

		public virtual void Build() { }

		protected Section GetCurrentWeblog {
			get {
				// Loads the weblog for the context's application key once, and runs the View
				// permission check only on that first load.
				if (this._currentSection == null) {
					this._currentSection = Weblogs.GetWeblog(_csContext.ApplicationKey);
					Permissions.AccessCheck(_currentSection, Permission.View, this._csContext.User);
				}
				return this._currentSection;
			}
		}

		public string GetXml() {
			if (!isBuilt) {
				this.Build();
				isBuilt = true;
			}
			return this._sw.ToString();
		}

		public override string ToString() {
			return GetXml();
		}
	}
}
