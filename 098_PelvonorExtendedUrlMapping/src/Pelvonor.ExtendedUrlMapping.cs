/*
 * Adds a configurable layer of path-prefix mappings on top of the base site URL handling.
 * SiteUrlsData reads add, remove and clear entries from the extendedMappings section of the site
 * URLs XML into a collection keyed by public path, with internal paths as values. FormatUrl turns
 * generated internal URLs back into public ones. UrlReWriter maps incoming public paths to
 * internal ones before passing them to the base rewriter. Both sides depend on the same key form:
 * application path prefix plus a trailing slash.
 */
using System;
using System.Collections.Specialized;

using System.Xml;

using CommunityServer.Components;

namespace Pelvonor.ExtendedUrlMapping
{
    public class SiteUrlsData : CommunityServer.Components.SiteUrlsData
    {
        private NameValueCollection _siteMappings;

        public NameValueCollection SiteMappings 
        {
            get
            {
                return _siteMappings;
            }
        }

        public SiteUrlsData(string siteUrlsXmlFile)
            : base(siteUrlsXmlFile)
        {
            string appPath = Globals.ApplicationPath;
            // A null application path stays null, and concatenating null leaves just the attribute
            // value.
            if (appPath != null) appPath = appPath.Trim();
            
            XmlDocument doc = CreateDoc(siteUrlsXmlFile);
            
            // If the section is missing, the mapping collection stays empty rather than null.
            XmlNode root = doc.SelectSingleNode("SiteUrls/extendedMappings");
            _siteMappings = new NameValueCollection();

            if (root != null)
            {
                foreach (XmlNode child in root.ChildNodes)
                {
                    if (child.NodeType == XmlNodeType.Comment) continue;
                    // Entries apply in document order, so a clear drops everything added before
                    // it. Unknown element names are ignored.
                    switch (child.Name.ToLower())
                    {
                        case "add":
                            if (child.Attributes["path"] != null && child.Attributes["newPath"] != null)
                            {
                                string path = appPath + child.Attributes["path"].Value;
                                string newPath = appPath + child.Attributes["newPath"].Value;
                                // Both sides end in a slash so that prefix matches stop at segment
                                // boundaries. For example, app path "/app" and path "/blog" give
                                // the key "/app/blog/".
                                if (!path.EndsWith("/")) path += "/";
                                if (!newPath.EndsWith("/")) newPath += "/";
                                _siteMappings.Add(path, newPath);
                            }
                            break;
                        case "remove":
                            if (child.Attributes["path"] != null)
                            {
                                // Uses the same normalization as add, so it removes the key that
                                // add produced.
                                string path = appPath + child.Attributes["path"].Value;
                                if (!path.EndsWith("/")) path += "/";
                                _siteMappings.Remove(path);
                            }
                            break;
                        case "clear":
                            _siteMappings.Clear();
                            break;
                    }
                }
            }
        }

        public override string FormatUrl(string name, params object[] parameters)
        {
            string path = base.FormatUrl(name, parameters);
            if (_siteMappings != null)
            {
                // The first mapping in insertion order whose internal path prefixes the URL,
                // ignoring case, wins. With "/blog/" mapped to "/blogs/main/", the URL
                // "/blogs/main/a.aspx" becomes "/blog/a.aspx".
                foreach (string key in _siteMappings.AllKeys)
                {
                    if (path.ToLower().StartsWith(_siteMappings[key].ToLower()))
                    {
                        path = key + path.Substring(_siteMappings[key].Length);
                        break;
                    }
                }
            }
            return path;
        }
    }



    public class UrlReWriter : CSASPNET20UrlReWriteProvider
    {
        public override string GetRewrittenUrl(string path, string queryString)
        {
            SiteUrlsData siteMappings = SiteUrls.Instance().UrlData as SiteUrlsData;

            string rewritePath = null;

            bool pathFound = false;

            foreach(string key in siteMappings.SiteMappings.AllKeys)
            {
                // A "/" key would match every path, so it is held back until the unmapped path has
                // been tried.
                if (key == "/")
                {
                    pathFound = true; // skip the extended mappings, now we need to add base path
                    continue;
                }
                // When the base rewriter returns null for a mapped path, the loop goes on to the
                // next matching key.
                if (path.ToLower().StartsWith(key.ToLower()))
                {
                    string extendedMappedPath = siteMappings.SiteMappings[key] + path.Substring(key.Length);
                    rewritePath = base.GetRewrittenUrl(extendedMappedPath, queryString);
                    if (rewritePath != null) return rewritePath;
                }
            }

            rewritePath = base.GetRewrittenUrl(path, queryString);


            if (rewritePath == null && pathFound)
            {
                // we have a base site extended mapping - check if a standard mapping does not exist, otherwise try base extended path
                string extendedMappedPath = siteMappings.SiteMappings["/"] + path.Substring("/".Length);
                // The "/" value replaces the leading slash. With "/sites/main/", the path
                // "/forums/x.aspx" becomes "/sites/main/forums/x.aspx".
                return base.GetRewrittenUrl(extendedMappedPath, queryString);
            }

            return rewritePath;
        }
    }
    
}
