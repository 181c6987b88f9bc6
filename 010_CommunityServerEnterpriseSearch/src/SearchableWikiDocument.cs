using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;

using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using CommunityServer.Components;
using CommunityServer.EnterpriseSearch.Components;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// Summary description for SearchableWikiDocument.
	/// </summary>
	public class SearchableWikiDocument
	{
		public SearchableWikiDocument()
		{
		}

		SearchConfig searchConfig = SearchConfig.Instance();
		
		/// <summary>
		/// Creates the Lucene Document object from given CS data object..
		/// </summary>
		/// <returns>A well defined Document that is ready to indexed.</returns>
		public virtual Document CreateDocument(Page page)
		{
			// Create a new document object.
			Document doc = new Document();
			
			// FormattedBody must not be null here, because Regex.Replace throws on null input.
			// RemoveHtml, by contrast, returns an empty string for null.
			string cleanBody = CleanText(page.FormattedBody);
			
			doc.Add(new Field(Fields.Wiki, page.Wiki.ApplicationKey, Field.Store.YES, Field.Index.UN_TOKENIZED));
			
			// Exact is not stored; the same cleaned text is kept once, in Body below. Term vectors
			// are recorded for both fields.
			doc.Add(new Field(Fields.Exact, cleanBody, Field.Store.NO, Field.Index.TOKENIZED, Field.TermVector.YES));

			// Pages in a hub wiki are indexed under the hub view URL rather than the plain wiki
			// view URL.
			if (page.Wiki.Hub == null)
				doc.Add(new Field(Fields.Url, FilterUrl(WikiUrls.Instance().View(page)), Field.Store.YES, Field.Index.UN_TOKENIZED));
			else
				doc.Add(new Field(Fields.Url, FilterUrl(WikiUrls.Instance().HubView(page)), Field.Store.YES, Field.Index.UN_TOKENIZED));
			
			doc.Add(new Field(Fields.Body, cleanBody, Field.Store.YES, Field.Index.TOKENIZED, Field.TermVector.YES));

			// ------------------------------------------------------------
			// Constrcut each of these fields function needs.
			doc.Add(new Field(Fields.Author, page.User.Username, Field.Store.YES, Field.Index.TOKENIZED));
			doc.Add(new Field(Fields.Title, page.Title, Field.Store.YES, Field.Index.TOKENIZED));
			doc.Add(new Field(Fields.PostID, page.ID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
			doc.Add(new Field(Fields.SectionID, page.WikiID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
			doc.Add(new Field(Fields.ApplicationType, CommunityServer.Components.ApplicationType.Wiki.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
			doc.Add(new Field(Fields.AuthorID, page.UserID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
			doc.Add(new Field(Fields.ApplicationKey, string.IsNullOrEmpty(page.Wiki.ApplicationKey)? string.Empty:page.Wiki.ApplicationKey, Field.Store.YES, Field.Index.UN_TOKENIZED));			
			doc.Add(new Field(Fields.SettingsID, CSContext.Current.SettingsID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
			// Day resolution drops the time of day, giving a yyyyMMdd term, so date ranges compare
			// whole days.
			doc.Add(new Field(Fields.PostDate, DateTools.DateToString(page.LastModifiedDate, DateTools.Resolution.DAY), Field.Store.YES, Field.Index.UN_TOKENIZED));
			// Parent and thread IDs both repeat the page ID, so each page stands alone wherever
			// results are grouped by thread.
			doc.Add(new Field(Fields.ParentID, page.ID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
			doc.Add(new Field(Fields.ThreadID, page.ID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
			doc.Add(new Field(Fields.GroupID, "0", Field.Store.YES, Field.Index.UN_TOKENIZED));
			doc.Add(new Field(Fields.App, ESearchProvider.GetApp(CommunityServer.Components.ApplicationType.Wiki), Field.Store.YES, Field.Index.UN_TOKENIZED));			
			doc.Add(new Field(Fields.RawBody, page.FormattedBody, Field.Store.YES, Field.Index.NO));
			doc.Add(new Field(Fields.Name, string.IsNullOrEmpty(page.Wiki.Name)? string.Empty : page.Wiki.Name, Field.Store.YES, Field.Index.UN_TOKENIZED));
			// The app type is prefixed to the ID, e.g. "Wiki" + 42 gives "Wiki42", so IDs from
			// different applications cannot collide.
			doc.Add(new Field(Fields.ApplicationContentID, CommunityServer.Components.ApplicationType.Wiki.ToString() + page.ID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));			
			PopulateLinks(page, doc);
			
			// A HubID of -1 is stored as "0".
			if (page.Wiki.HubID == -1)
				doc.Add(new Field(Fields.HubSectionID, "0", Field.Store.YES, Field.Index.UN_TOKENIZED));
			else
				doc.Add(new Field(Fields.HubSectionID, page.Wiki.HubID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
			
			if (page.Tags != null)
			{
				foreach(string tag in page.Tags)
				{
					// add tag as a tokenized and allow for reverse search
					Field f = new Field(Fields.Tag, string.IsNullOrEmpty(tag)? string.Empty : tag, Field.Store.YES, Field.Index.TOKENIZED);
					doc.Add(f);
					// Add a second tag field that is keyword/un_tokenized to allow for faceting/expansion
					Field k = new Field(Fields.TagKeyword, string.IsNullOrEmpty(tag)? string.Empty : tag.ToLower(), Field.Store.YES, Field.Index.UN_TOKENIZED);
					doc.Add(k);
				}
			}
			
			// The key joins the wiki ID and the search permission and must match the key used in
			// Insert below. Hub wikis always get "Everyone".
			string[] allowedRoles = CSCache.Get("AllowWikiRoles" + page.WikiID.ToString() + SearchPermission.GetPermission(CommunityServer.Components.ApplicationType.Wiki)) as string[];
			if (null == allowedRoles)
			{
				if (page.Wiki.Hub == null)
					allowedRoles = AllowedRoles(SearchPermission.GetPermission(CommunityServer.Components.ApplicationType.Wiki), page.Wiki);
				else
					allowedRoles = new string[] {"Everyone"};

				CSCache.Insert("AllowWikiRoles" + page.WikiID.ToString() + SearchPermission.GetPermission(CommunityServer.Components.ApplicationType.Wiki), allowedRoles, 5);
			}
			// One Role field is added per role. An empty role array leaves the page with no Role
			// field.
			foreach(string role in allowedRoles)
				doc.Add(new Field(Fields.Role, role, Field.Store.YES, Field.Index.UN_TOKENIZED));

			// Boost factor
			doc.SetBoost(BoostFactor(page));

			return doc;
		}
		
		private string FilterUrl(string url)
		{	
			
			// The application path is stripped first and the full site URL prefixed after, so
			// every stored URL has the same root.
			if(searchConfig.SearchAcrossApplicationName)
			{
				CSContext csContext = CSContext.Current;
					
				// Without a SiteUrl, the context is rebuilt from its SettingsID.
				if (csContext.SiteUrl == null)
					csContext = CSContext.Create(csContext.SettingsID);

				url = StripApplicationPath(csContext.SiteUrl, url);
				//Store URL as '/communities/blogs/blogpost.aspx?postid=123'
				url = Globals.FullPath(csContext.SiteUrl, url);
			}	
			else
			{
				// (the first request spins up the AppDomain before HttpContext.Current is accessible )
				string siteUrl;
				
				if( HttpContext.Current != null)
					siteUrl = Globals.ApplicationPath;
				else
				{
					CSContext csContext = CSContext.Current;

					if (csContext.SiteUrl == null)
						csContext = CSContext.Create(csContext.SettingsID);
					
					siteUrl = csContext.SiteUrl.ToLower();
				}

				// The application path is prefixed only when the URL does not already start with
				// it.
				if (! Globals.IsNullorEmpty(siteUrl) && !url.StartsWith(GetApplicationPath(siteUrl)))
				{
					url = GetApplicationPath(siteUrl) + url;
				}
			}	
			return url;
		}

		private string StripApplicationPath(string siteUrl, string relativePath)
		{
			string appPath = GetApplicationPath(siteUrl);
			if( appPath.Length > 0 )
				relativePath = relativePath.ToLower().Replace(appPath.ToLower(),"");

			return relativePath.ToLower();
		}


		private string GetApplicationPath(string siteUrl)
		{
			if( siteUrl.ToLower().StartsWith("http") == true )
				siteUrl = siteUrl.ToLower().Replace("http://","").Replace("https://","");
			string [] parts = siteUrl.Split(new char[]{'/'}) ;

			if( parts.Length > 1 )
			{
				System.Text.StringBuilder path = new System.Text.StringBuilder();
				for(int i=1; i<parts.Length; i++)
					path.Append( "/" + parts[i] );
				return path.ToString().ToLower();
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// Entities are replaced before tags are removed. Every remaining non-word character
		/// becomes a space, and runs of spaces collapse to one.
		/// </summary>
		private string CleanText(string dirtyText){
			string strCleanText = Regex.Replace(dirtyText, @"\&nbsp\;|\&quot\;", " ", RegexOptions.Multiline | RegexOptions.Compiled);
			strCleanText = Regex.Replace(strCleanText, @"\&\#39\;", "'", RegexOptions.Multiline | RegexOptions.Compiled);
			strCleanText = Regex.Replace(strCleanText, @"<[^>]+>", " ", RegexOptions.IgnoreCase | RegexOptions.Compiled);
			strCleanText = Regex.Replace(strCleanText, @"[^\w]", " ", RegexOptions.Multiline | RegexOptions.Compiled);
			strCleanText = Regex.Replace(strCleanText, @" {1,}", " ", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
			return strCleanText;
		}
		
		/// <summary>
		/// Length is measured after RemoveHtml, not CleanText. For example, 180 characters fall in
		/// the 150–199 band and give 0.2; under 100 characters gives 0.01.
		/// </summary>
		private float BoostFactor(Page page){
			int postLength = RemoveHtml(page.FormattedBody).Length;
			if (postLength >= 250)
				return 1F;
			else if (postLength >= 200)
				return 0.5F;
			else if (postLength >= 150)
				return 0.2F;
			else if (postLength >= 100)
				return 0.1F;
			
			return 0.01F;
		}

		/// <summary>
		/// A role qualifies if its AllowMask shares any bit with p.
		/// </summary>
		private string[] AllowedRoles(CommunityServer.Components.Permission p, CommunityServer.Wikis.Components.Wiki wiki)
		{
			ArrayList roles = new ArrayList();

			foreach (string key in wiki.PermissionSet.Keys)
				if ((((WikiPermission)wiki.PermissionSet[key]).AllowMask & p) != 0)
					roles.Add(key);

			return (string[])roles.ToArray(typeof(string));
		}

		/// <summary>
		/// Gets a list of links in the current html, and then adds them all into the Document doc as an unstored field.
		/// </summary>
		/// <param name="p">The Post object that we are populating the links from.</param>
		/// <param name="doc">The Lucene Document that we are going to populate.</param>
		private void PopulateLinks(Page p, Document doc)
		{
			// Get the links from the post body:
			StringCollection links = GetLinks(p.FormattedBody);

			if (links != null  && links.Count > 0)
			{
				foreach(string link in links)
				{
					// Add them in a fashion that the tokenizer can read them as seperate items.  We'll keep it unstored to keep the index smaller:
					doc.Add(new Field(Fields.Link, link, Field.Store.NO, Field.Index.TOKENIZED));
				}
			}
		}

		private static Regex htmlRegex = new Regex("<[^>]+>|\\&nbsp\\;|\\&lt\\;|\\&rt\\;", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// Remove the Html from this document.  I need this to do summaries
		/// that do not contain HTML.
		/// </summary>
		private static string RemoveHtml(string html)
		{
			if ( null == html || html.Trim().Length == 0)
				return string.Empty;
			html = htmlRegex.Replace(html, string.Empty);
			// Only runs of two or more whitespace characters are collapsed, so a single tab or
			// newline remains.
			return spacer.Replace(html.Trim()," ");
		}

		private static Regex spacer = new Regex(@"\s{2,}");

		/// <summary>
		/// Gets all links from this block of text.
		/// </summary>
		/// <param name="text">The input text to scan for hyperlinks.</param>
		/// <returns>A string collection that is all the links in the block of text.</returns>
		private static StringCollection GetLinks(string text)
		{
			StringCollection matches = new StringCollection();

			// The capture runs to the first whitespace, quote or '>'. Anchors, mailto, location.,
			// javascript, and values where "css" or "this." follow later in the text are skipped.
			string _linkPattern = @"(?:[hH][rR][eE][fF]\s*=)(?:[\s""']*)(?!#|[Mm]ailto|[lL]ocation.|[jJ]avascript|.*css|.*this\.)(.*?)(?:[\s>""'])";
			Regex r = new Regex(_linkPattern, RegexOptions.IgnoreCase);

			Match m = r.Match(text);
			while (m.Success)
			{
				if (m.Groups.ToString().Length > 0)
				{
					string link = m.Groups[1].ToString().ToLower();

					// Simple hack to strip off the http:// - if no one does, it's going to make us miss about 
					// 99% of HTTP links, which is what we really care about storing.  We'll keep www._____.com, 
					// although it isn't a perfect http:// delimiter, it will cover most common (probably 99+%) cases.
					if (link.StartsWith("https://") == true)
						link = link.Substring(8);
					else if (link.StartsWith("http://") == true)
						link = link.Substring(7);

					if (link.StartsWith("www.") == true)
						link = link.Substring(4);

					if( false == matches.Contains(link))
					{
						matches.Add(link);
					}
				}
				m = m.NextMatch();
			}
			return matches;
		}

	}
}
