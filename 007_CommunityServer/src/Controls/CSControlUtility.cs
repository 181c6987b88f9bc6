namespace CommunityServer.Controls
{
    #region Uses

    using CommunityServer.Components;
    using CommunityServer.Hubs.Components;
    using CommunityServer.Configuration;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Valbeto.Glow;
    using DropDownList = System.Web.UI.WebControls.DropDownList;
    using Content = CommunityServer.Components.Content;

    #endregion

    /// <summary>
    /// Provides a very forgiving control utility that allows GetCurrent() unified access 
    /// to context information beyond simple page constraints.
    ///
    /// Intended to be overwritten to mock 'page' data context for MVC/MVT page frameworks.
    ///
    /// </summary>
    public class CSControlUtility
    {
        private static CSControlUtility _csControlUtility = null;

        static CSControlUtility()
        {
            _csControlUtility = new CSControlUtility();
        }

        protected CSControlUtility() { }

        public static CSControlUtility Instance()
        {
            return _csControlUtility;
        }

        /// <summary>
        /// Gets the page context for a specific page.
        /// </summary>
        /// <param name="page">The page. If null, HttpContext.CurrentHandler is used.</param>
        /// <returns></returns>
        public virtual IPageContext GetPageContext(Page page)
        {
            if (page == null)
                page = HttpContext.Current.CurrentHandler as Page;

            IPageContext pageContext = page.Items["CommunityServer.Controls.CSControlUtility:PageContext"] as IPageContext;
            if (pageContext == null)
            {
                CSApplicationData applicationData = ApplicationSet.Applications[CSContext.Current.ApplicationType];
                if (applicationData != null)
                    pageContext = applicationData.GetPageContext(page);

                if (pageContext == null)
                    pageContext = new CSPageContext(page);

                page.Items["CommunityServer.Controls.CSControlUtility:PageContext"] = pageContext;
            }

            return pageContext;
        }

        public static void SetPageContext(IPageContext pageContext)
        {
            pageContext.CurrentPage.Items["CommunityServer.Controls.CSControlUtility:PageContext"] = pageContext;
        }


        /// <summary>
        /// Gets the current CSContext object that was created by the CSHttpModule
        /// </summary>
        /// <returns></returns>
        public virtual CSContext GetCurrentCSContext(Page page)
        {
            return GetPageContext(page).CurrentCSContext;
        }

        /// <summary>
        /// Gets Community Server user invitation current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual UserInvitation GetCurrentUserInvitation(Control currentControl)
        {
            return GetCurrent<UserInvitation>(currentControl);
        }

        /// <summary>
        /// Gets Community Server friendship current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Friendship GetCurrentFriendship(Control currentControl)
        {
            Friendship friendship = GetCurrent<Friendship>(currentControl);

            if (friendship != null)
                return friendship;

            User userOne = GetCurrentUser(currentControl);
            User userTwo = GetCurrentCSContext(currentControl.Page).User;

            if (userOne != null && !userOne.IsAnonymous && !userTwo.IsAnonymous)
                return Friendships.GetFriendship(userOne.UserID, userTwo.UserID);

            return null;
        }

        /// <summary>
        /// Gets Community Server API key current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual ApiKey GetCurrentApiKey(Control currentControl)
        {
            return GetCurrent<ApiKey>(currentControl);
        }

        /// <summary>
        /// Gets Community Server user current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual User GetCurrentUser(Control currentControl)
        {
            return GetCurrent<User>(currentControl);
        }

        /// <summary>
        /// Gets Community Server user folder current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual UserFolder GetCurrentUserFolder(Control currentControl)
        {
            return GetCurrent<UserFolder>(currentControl);
        }

        /// <summary>
        /// Gets Community Server user file current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual UserFile GetCurrentUserFile(Control currentControl)
        {
            return GetCurrent<UserFile>(currentControl);
        }

        /// <summary>
        /// Gets Community Server index post current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual IndexPost GetCurrentIndexPost(Control currentControl)
        {
            return GetCurrent<IndexPost>(currentControl);
        }

        /// <summary>
        /// Gets Community Server openid current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual OpenId GetCurrentOpenId(Control currentControl)
        {
            return GetCurrent<OpenId>(currentControl);
        }

        /// <summary>
        /// Gets Community Server content current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Content GetCurrentContent(Control currentControl)
        {
            return GetCurrent<Content>(currentControl);
        }

        /// <summary>
        /// Gets Community Server hub current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Hub GetCurrentHub(Control currentControl)
        {
            return GetCurrent<Hub>(currentControl);
        }

        /// <summary>
        /// Gets Community Server temporary RSS feed current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual TemporaryRssFeed GetCurrentTemporaryRssFeed(Control currentControl)
        {
            return GetCurrent<TemporaryRssFeed>(currentControl);
        }

        /// <summary>
        /// Gets Community Server temporary RSS feed item current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual TemporaryRssFeedItem GetCurrentTemporaryRssFeedItem(Control currentControl)
        {
            return GetCurrent<TemporaryRssFeedItem>(currentControl);
        }

        /// <summary>
        /// Gets Community Server tag current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Tag GetCurrentTag(Control currentControl)
        {
            return GetCurrent<Tag>(currentControl);
        }


        /// <summary>
        /// Gets the application type current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual ApplicationType GetCurrentApplicationType(Control currentControl)
        {
            return GetPageContext(currentControl.Page).CurrentApplicationType;
        }

        /// <summary>
        /// Gets the CSApplicationData current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual CSApplicationData GetCurrentApplicationData(Control currentControl)
        {
            ApplicationType curApplicationType = GetCurrentApplicationType(currentControl);
            if (curApplicationType != ApplicationType.Unknown)
            {
                return ApplicationSet.Applications[curApplicationType];
            }

            return null;
        }

        /// <summary>
        /// Gets Community Server tag names current to the layout that 
        /// contains the specified control.
        /// 
        /// Will return both related tags and query string tags
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual string[] GetCurrentTags(Control currentControl)
        {
            List<string> tagNames = new List<string>();
            Dictionary<string, bool> tags = new Dictionary<string, bool>(StringComparer.CurrentCulture);

            CSContext csContext = GetCurrentCSContext(currentControl.Page);
            if (csContext.Tags != null)
            {
                foreach (string tag in csContext.Tags)
                {
                    if (!tags.ContainsKey(tag))
                    {
                        tagNames.Add(tag);
                        tags.Add(tag, true);
                    }
                }
            }

            DataContainer parent = GetParentDataContainer(currentControl);
            while (parent != null)
            {

                if (parent.Get<ITag>() != null)
                {
                    ITag currentTag = parent.Get<ITag>();
                    if (!tags.ContainsKey(currentTag.Name))
                    {
                        tagNames.Add(currentTag.Name);
                        tags.Add(currentTag.Name, true);
                    }
                }
                parent = GetParentDataContainer(parent.Control);
            }

            if (tagNames.Count > 0)
            {
                return tagNames.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Gets Community Server message current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Message GetCurrentMessage(Control currentControl)
        {
            return GetCurrent<Message>(currentControl);
        }

        /// <summary>
        /// Gets Community Server section membership current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual SectionMembership GetCurrentSectionMembership(Control currentControl, bool useAccessingUser)
        {
            if (useAccessingUser)
            {
                User currentUser = GetCurrentCSContext(currentControl.Page).User;
                if (!currentUser.IsAnonymous)
                {
                    Section currentSection = GetCurrentSection(currentControl);
                    if (currentSection != null)
                    {
                        List<SectionMembership> sectionMemberships = SectionMemberships.GetSectionMemberships(currentUser.UserID);
                        if (sectionMemberships != null && sectionMemberships.Count > 0)
                        {
                            foreach (SectionMembership sectionMembership in sectionMemberships)
                            {
                                if (sectionMembership.SectionID == currentSection.SectionID)
                                {
                                    return sectionMembership;
                                }
                            }
                        }
                    }
                }
                return null;
            }
            else
            {
                return GetCurrent<SectionMembership>(currentControl);
            }
        }

        /// <summary>
        /// Gets Community Server post current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Post GetCurrentPost(Control currentControl)
        {
            return GetCurrent<Post>(currentControl);
        }

        /// <summary>
        /// Gets Community Server thread ID current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual int GetCurrentThreadID(Control currentControl)
        {
            DataContainer parent = GetParentDataContainer(currentControl);
            while (parent != null)
            {
                if (parent.Get<IThread>() != null)
                {
                    return parent.Get<IThread>().ThreadID;
                }
                else if (parent.Get<Post>() != null)
                {
                    return parent.Get<Post>().ThreadID;
                }
                parent = GetParentDataContainer(parent.Control);
            }
            return GetPageContext(currentControl.Page).CurrentCSContext.GetIntFromQueryString("ThreadID", -1);
        }

        /// <summary>
        /// Gets content container current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual IContentContainer GetCurrentContentContainer(Control currentControl)
        {
            return GetCurrent<IContentContainer>(currentControl);
        }

        /// <summary>
        /// Gets viewable content current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual IViewableContent GetCurrentViewableContent(Control currentControl)
        {
            return GetCurrent<IViewableContent>(currentControl);
        }

        /// <summary>
        /// Gets tags container current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual ITagsContainer GetCurrentTagsContainer(Control currentControl)
        {
            return GetCurrent<ITagsContainer>(currentControl);
        }

        /// <summary>
        /// Gets taggable content current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual ITaggableContent GetCurrentTaggableContent(Control currentControl)
        {
            return GetCurrent<ITaggableContent>(currentControl);
        }

        /// <summary>
        /// Gets rateable content current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual IRateableContent GetCurrentRateableContent(Control currentControl)
        {
            return GetCurrent<IRateableContent>(currentControl);
        }

        /// <summary>
        /// Gets favorable content current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual IFavorableContent GetCurrentFavorableContent(Control currentControl)
        {
            return GetCurrent<IFavorableContent>(currentControl);
        }

        /// <summary>
        /// Gets Community Server post category current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual PostCategory GetCurrentPostCategory(Control currentControl)
        {
            return GetCurrent<PostCategory>(currentControl);
        }

        /// <summary>
        /// Gets Community Server section current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Section GetCurrentSection(Control currentControl)
        {
            return GetCurrent<Section>(currentControl);
        }

        /// <summary>
        /// Gets group current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Group GetCurrentGroup(Control currentControl)
        {
            return GetCurrent<Group>(currentControl);
        }

        /// <summary>
        /// Gets Community Server link category current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual LinkCategory GetCurrentLinkCategory(Control currentControl)
        {
            return GetCurrent<LinkCategory>(currentControl);
        }

        /// <summary>
        /// Gets Community Server link current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Link GetCurrentLink(Control currentControl)
        {
            return GetCurrent<Link>(currentControl);
        }

        /// <summary>
        /// Gets Community Server rating current to the layout that contains the specified control.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <returns></returns>
        public virtual Rating GetCurrentRating(Control currentControl)
        {
            return GetCurrent<Rating>(currentControl);
        }

        public virtual T GetCurrent<T>(Control currentControl)
            where T : class
        {
            DataContainer parent = GetParentDataContainer(currentControl);

            while (parent != null)
            {
                if (parent.Get<T>() != null)
                    return parent.Get<T>();
                parent = GetParentDataContainer(parent.Control);
            }
            return currentControl == null ? default(T) : GetPageContext(currentControl.Page).GetCurrent<T>();
        }


        protected class DataContainer
        {
            private DataContainer(Control control)
            { _control = control; }

            public Control Control
            { get { return _control; } }

            public T Get<T>()
                where T : class
            {
                T value;
                if (_control is IDataItemContainer)
                {
                    value = ((IDataItemContainer)_control).DataItem as T;
                    if (value != null) return value;

                    IRelatedDataContainer related = ((IDataItemContainer)_control).DataItem as IRelatedDataContainer;
                    if (related != null && related.GetCurrentRelated<T>(out value))
                        return value;
                }
                if (_control is IDataItemsContainer)
                {
                    object[] items = ((IDataItemsContainer)_control).DataItems;

                    if (items != null)
                        for (int i = 0; i < items.Length; i++)
                        {
                            value = items[i] as T;
                            if (value != null) return value;
                            IRelatedDataContainer related = items[i] as IRelatedDataContainer;
                            if (related != null && related.GetCurrentRelated<T>(out value))
                                return value;
                        }
                }

                return default(T);
            }

            public static DataContainer GetDataContainer(Control control)
            {
                if (control is IDataItemContainer || control is IDataItemsContainer)
                    return new DataContainer(control);
                return null;
            }
            private Control _control;
        }

        protected virtual DataContainer GetParentDataContainer(Control currentControl)
        {
            DataContainer dataContainer = null;

            if (currentControl != null)
            {
                while (currentControl.Parent != null && !(currentControl is Page))
                {
                    currentControl = currentControl.Parent;
                    dataContainer = DataContainer.GetDataContainer(currentControl);
                    if (dataContainer != null)
                        return dataContainer;
                }
            }
            return null;
        }

        public virtual Control GetControlBinding<T>(Control currentControl)
            where T : class
        {
            DataContainer parent = GetParentDataContainer(currentControl);
            while (parent != null)
            {
                if (parent.Get<T>() != null)
                    return parent.Control;
                parent = GetParentDataContainer(parent.Control);
            }

            return null;
        }

        /// <summary>
        /// Validates content contains HTML.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// <c>true</c> if HTML is contained within the specified text.
        /// </returns>
        public bool ContainsHtml(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            return CSRegex.ContainsHtmlRegex().IsMatch(text);
        }

        /// <summary>
        /// Validates content in HTML exists.
        /// </summary>
        /// <param name="html">The HTML.</param>
        /// <returns>
        /// <c>true</c> if the specified HTML contains content.
        /// </returns>
        public bool HtmlContainsContent(string html)
        {
            if (string.IsNullOrEmpty(html))
                return false;

            return !string.IsNullOrEmpty(CSRegex.WhitespaceHtmlRegex().Replace(html, string.Empty).Trim());
        }

        /// <summary>
        /// Encodes content.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns></returns>
        public string Encode(string text, ContentEncoding encoding)
        {
            switch (encoding)
            {
                case ContentEncoding.None:
                    break;
                case ContentEncoding.HTML:
                    text = Globals.EnsureHtmlEncoded(text);
                    break;
                case ContentEncoding.JavaScript:
                    text = JavaScript.Encode(text);
                    break;
                case ContentEncoding.URL:
                    text = Globals.UrlEncode(text);
                    break;
            }

            return text;
        }

        /// <summary>
        /// Sets the title for the current page.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="includeHubOrSectionName">if set to <c>true</c> [include hub or section name].</param>
        /// <param name="includeSiteName">if set to <c>true</c> [include site name].</param>
        /// <param name="page">The page.</param>
        public void SetTitle(string text, bool includeHubOrSectionName, bool includeSiteName, Page page)
        {
            if (text == null) text = string.Empty;

            IPageContext pageContext = GetPageContext(page);

            // if in a hub, the name of the hub is added as well
            Hub currentHub = pageContext.GetCurrent<Hub>();
            Section currentSection = pageContext.GetCurrent<Section>();

            // Track where the current user currently is
            if (currentHub != null)
            {
                if (pageContext.CurrentCSContext.IsTokenRequest)
                    UsersOnline.PrivateLocation();
                else if (Permissions.ValidatePermissions(currentHub, Permission.Read, Users.GetAnonymousUser(true)))
                    UsersOnline.SetLocation(text, pageContext.CurrentCSContext.RawUrl);
                else
                    UsersOnline.PrivateLocation();

                if (includeHubOrSectionName)
                {
                    if (text.Length > 0)
                    {
                        text = text + " - " + currentHub.Name;
                    }
                    else
                    {
                        text = currentHub.Name;
                    }
                }
            }
            else if (currentSection != null)
            {
                if (pageContext.CurrentCSContext.IsTokenRequest)
                    UsersOnline.PrivateLocation();
                else if (Permissions.ValidatePermissions(currentSection, Permission.Read, Users.GetAnonymousUser(true)))
                    UsersOnline.SetLocation(text, pageContext.CurrentCSContext.RawUrl);
                else
                    UsersOnline.PrivateLocation();

                if (includeHubOrSectionName)
                {
                    if (text.Length > 0)
                    {
                        text = text + " - " + currentSection.Name;
                    }
                    else
                    {
                        text = currentSection.Name;
                    }
                }
            }
            else if (pageContext.CurrentCSContext.IsTokenRequest)
                UsersOnline.PrivateLocation();
            else
                UsersOnline.SetLocation(text, pageContext.CurrentCSContext.RawUrl);

            if (includeSiteName)
            {
                Head.AddSiteNameTitle(text, HttpContext.Current);
            }
            else
            {
                Head.AddTitle(text, HttpContext.Current);
            }
        }

        /// <summary>
        /// Parses URL path for theme insertion.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public string ResolveThemeUrl(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            if (path.StartsWith("~/"))
            {
                return Path.Combine(Globals.GetSkinPath(), path.Substring(2)).Replace("\\", "/");
            }
            return path;
        }

        /// <summary>
        /// Finds the control in the web form.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public Control FindControl(Control currentControl, string id)
        {
            return WebControlUtils.FindControl(currentControl, id);
        }

        /// <summary>
        /// Finds the button control in the web form.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public IButton FindButtonControl(Control currentControl, string id)
        {
            return ButtonManager.Create(FindControl(currentControl, id));
        }

        /// <summary>
        /// Finds the text control in the web form.
        /// </summary>
        /// <param name="currentControl">The current control.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public IText FindTextControl(Control currentControl, string id)
        {
            return TextManager.Create(FindControl(currentControl, id));
        }

        /// <summary>
        /// Validates that content is included during rendering cycle.
        /// </summary>
        /// <param name="c">The possibly included control.</param>
        /// <returns></returns>
        public bool WillBeRendered(Control c)
        {
            for (; c != null; c = c.Parent)
            {
                if (c is Page)
                    return true;
                if (!c.Visible)
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Modifies the internal URL to include the last modified date.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public string ApplyFileDateToUrl(string url, HttpContext context)
        {
            Uri uri = null;

            if (url.StartsWith("~/"))
                uri = new Uri(context.Request.Url, context.Response.ApplyAppPathModifier(url));
            else
                uri = new Uri(context.Request.Url, url);

            if (uri.Host == context.Request.Url.Host && uri.AbsolutePath.StartsWith(context.Request.ApplicationPath))
            {
                Dictionary<string, FileLastModified> lastModifiedCache = CSCache.Get("CSControlUtility-FileLastModifiedCache") as Dictionary<string, FileLastModified>;
                if (lastModifiedCache == null)
                    lastModifiedCache = new Dictionary<string, FileLastModified>();

                FileLastModified modified = null;
                lastModifiedCache.TryGetValue(uri.ToString(), out modified);

                if (modified == null || DateTime.Now.Subtract(modified.LastCheckDate).TotalSeconds > 30)
                {
                    modified = new FileLastModified();
                    modified.LastCheckDate = DateTime.Now;
                    modified.LastModifiedDate = DateTime.MinValue;

                    try
                    {
                        FileInfo fi = new FileInfo(context.Request.MapPath(uri.AbsolutePath));
                        modified.LastModifiedDate = fi.LastWriteTimeUtc;
                    }
                    catch { }

                    lock (lastModifiedCache)
                    {
                        lastModifiedCache[uri.ToString()] = modified;
                    }

                    CSCache.Insert("CSControlUtility-FileLastModifiedCache", lastModifiedCache, CSCache.MinuteFactor * 4, System.Web.Caching.CacheItemPriority.AboveNormal);
                }

                url = ApplyUrlModification(url, "LastChanged=" + modified.LastModifiedDate.Ticks.ToString(), null);
            }

            return url;
        }

        private class FileLastModified
        {
            public DateTime LastCheckDate;
            public DateTime LastModifiedDate;
        }

        /// <summary>
        /// Modifies the internal URL to include query string parameters.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="queryStringModification">The query string modification.</param>
        /// <param name="targetLocationModification">The target location modification.</param>
        /// <returns></returns>
        public string ApplyUrlModification(string url, string queryStringModification, string targetLocationModification)
        {
            string query = string.Empty;
            string target = string.Empty;

            if (url.Contains("#"))
            {
                target = url.Substring(url.IndexOf("#") + 1);
                url = url.Substring(0, url.IndexOf("#"));
            }

            if (url.Contains("?"))
            {
                query = url.Substring(url.IndexOf("?") + 1);
                url = url.Substring(0, url.IndexOf("?"));
            }

            if (!string.IsNullOrEmpty(queryStringModification))
            {
                if (!string.IsNullOrEmpty(query))
                {
                    // Merge
                    Dictionary<string, string> queries = new Dictionary<string, string>();
                    foreach (string param in query.Split('&'))
                    {
                        if (!string.IsNullOrEmpty(param))
                        {
                            string[] nameValuePair = param.Split('=');
                            if (nameValuePair.Length == 2)
                            {
                                queries[nameValuePair[0]] = nameValuePair[1];
                            }
                            else
                            {
                                queries[param] = null;
                            }
                        }
                    }

                    foreach (string param in queryStringModification.Split('&'))
                    {
                        if (!string.IsNullOrEmpty(param))
                        {
                            string[] nameValuePair = param.Split('=');
                            if (nameValuePair.Length == 2)
                            {
                                queries[nameValuePair[0]] = nameValuePair[1];
                            }
                            else
                            {
                                queries[param] = null;
                            }
                        }
                    }

                    StringBuilder buffer = new StringBuilder();
                    foreach (string key in queries.Keys)
                    {
                        if (buffer.Length > 0)
                            buffer.Append("&");

                        buffer.Append(key);
                        if (queries[key] != null)
                        {
                            buffer.Append("=");
                            buffer.Append(queries[key]);
                        }
                    }

                    query = buffer.ToString();
                }
                else
                    query = queryStringModification;
            }

            if (!string.IsNullOrEmpty(targetLocationModification))
                target = targetLocationModification;

            return url + (string.IsNullOrEmpty(query) ? string.Empty : "?" + query) + (string.IsNullOrEmpty(target) ? string.Empty : "#" + target);
        }

        /// <summary>
        /// Registers a query string value for insertion on render.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public virtual void RegisterQueryStringValue(HttpContext context, string name, string value)
        {
            Dictionary<string, string> queryStringValues = context.Items["CSControlUtility.RegisteredQueryStringValues"] as Dictionary<string, string>;
            if (queryStringValues == null)
            {
                queryStringValues = new Dictionary<string, string>();
                context.Items["CSControlUtility.RegisteredQueryStringValues"] = queryStringValues;
            }

            queryStringValues[name] = value;
        }

        /// <summary>
        /// Inserts the registered query string values.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="url">The URL.</param>
        /// <returns></returns>
        public virtual string ApplyRegisteredQueryStringValues(HttpContext context, string url)
        {
            Dictionary<string, string> queryStringValues = context.Items["CSControlUtility.RegisteredQueryStringValues"] as Dictionary<string, string>;
            if (queryStringValues != null)
            {
                StringBuilder queryStringValuesStr = new StringBuilder();
                foreach (string key in queryStringValues.Keys)
                {
                    if (queryStringValuesStr.Length > 0)
                        queryStringValuesStr.Append("&");

                    queryStringValuesStr.Append(key);
                    queryStringValuesStr.Append("=");
                    queryStringValuesStr.Append(queryStringValues[key]);
                }

                return ApplyUrlModification(url, queryStringValuesStr.ToString(), null);
            }

            return url;
        }

        /// <summary>
        /// Populates the drop down list with a list of general UTC times.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithTimeZones(DropDownList list)
        {
            string selectedValue = list.SelectedValue;
            list.Items.Add(new ListItem("(GMT -12:00) International Dateline West", "-12"));
            list.Items.Add(new ListItem("(GMT -11:00) Midway Island, Samoa", "-11"));
            list.Items.Add(new ListItem("(GMT -10:00) Hawaii Island", "-10"));
            list.Items.Add(new ListItem("(GMT -09:00) Alaska", "-9"));
            list.Items.Add(new ListItem("(GMT -08:00) Pacific Time (US & Canada)", "-8"));
            list.Items.Add(new ListItem("(GMT -07:00) Mountain Time (US & Canada)", "-7"));
            list.Items.Add(new ListItem("(GMT -06:00) Central Time (US & Canada)", "-6"));
            list.Items.Add(new ListItem("(GMT -05:00) Eastern Time (US & Canada)", "-5"));
            list.Items.Add(new ListItem("(GMT -04:00) Atlantic Time (Canada)", "-4"));
            list.Items.Add(new ListItem("(GMT -03:00) Buenos Aires, Georgetown", "-3"));
            list.Items.Add(new ListItem("(GMT -02:00) Mid-Atlantic", "-2"));
            list.Items.Add(new ListItem("(GMT -01:00) Cape Verde Is.", "-1"));
            list.Items.Add(new ListItem("(GMT) Greenwich Mean Time : Dublin, London", "0"));
            list.Items.Add(new ListItem("(GMT +01:00) Amsterdam, Berlin, Rome, Vienna", "1"));
            list.Items.Add(new ListItem("(GMT +02:00) Athens, Bucharest, Istanbul, Minsk", "2"));
            list.Items.Add(new ListItem("(GMT +03:00) Moscow, St. Petersburg, Volgograd", "3"));
            list.Items.Add(new ListItem("(GMT +04:00) Abu Dhabi, Muscat", "4"));
            list.Items.Add(new ListItem("(GMT +05:00) Islamabad, Karachi, Tashkent", "5"));
            list.Items.Add(new ListItem("(GMT +06:00) Almaty, Novosibirsk", "6"));
            list.Items.Add(new ListItem("(GMT +07:00) Bangkok, Hanoi, Jakarta", "7"));
            list.Items.Add(new ListItem("(GMT +08:00) Beijing, Hong Kong", "8"));
            list.Items.Add(new ListItem("(GMT +09:00) Osaka, Sapporo, Tokyo", "9"));
            list.Items.Add(new ListItem("(GMT +10:00) Canberra, Melbourne, Sydney", "10"));
            list.Items.Add(new ListItem("(GMT +11:00) Magadan, Solomon Is., New Caledonia", "11"));
            list.Items.Add(new ListItem("(GMT +12:00) Auckland, Fiji, Marshal Is.", "12"));
            list.Items.Add(new ListItem("(GMT +13:00) Nuku'alfoa", "13"));

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Populates the drop down list with subscription type values.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithEmailSubscriptionTypes(DropDownList list)
        {
            string selectedValue = list.SelectedValue;
            list.Items.Clear();
            list.Items.Add(new ListItem(ResourceManager.GetString("EmailNotificationDropDownList_NeverSend"), 0.ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("EmailNotificationDropDownList_NewThreads"), 1.ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("EmailNotificationDropDownList_NewPosts"), 3.ToString()));

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Populates the drop down list with sort order values.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithSortOrders(DropDownList list)
        {
            string selectedValue = list.SelectedValue;
            list.Items.Clear();
            list.Items.Add(new ListItem(ResourceManager.GetString("SortOrderDropDownList_Desc"), ((int)SortOrder.Descending).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("SortOrderDropDownList_Asc"), ((int)SortOrder.Ascending).ToString()));

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Populates the drop down list with thread user filter values.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithThreadUsersFilters(DropDownList list)
        {
            string selectedValue = list.SelectedValue;
            list.Items.Clear();
            list.Items.Add(new ListItem(ResourceManager.GetString("UserFilterDropDownList_All"), ((int)ThreadUsersFilter.All).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("UserFilterDropDownList_ParticipatedIn"), ((int)ThreadUsersFilter.ParticipatedIn).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("UserFilterDropDownList_NotParticipatedIn"), ((int)ThreadUsersFilter.NotParticipatedIn).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("UserFilterDropDownList_HideAnonymous"), ((int)ThreadUsersFilter.HideAnonymous).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("UserFilterDropDownList_HideNonAnonymous"), ((int)ThreadUsersFilter.HideNonAnonymous).ToString()));

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Populates the drop down list with thread date filter values.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="user">The user.</param>
        public void PopulateWithThreadDateFilterModes(DropDownList list, User user)
        {
            string selectedValue = list.SelectedValue;
            list.Items.Clear();
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_All"), ((int)ThreadDateFilterMode.All).ToString()));
            if (!user.IsAnonymous)
                list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_LastVisit"), ((int)ThreadDateFilterMode.LastVisit).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_1Day"), ((int)ThreadDateFilterMode.Past24Hours).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_2Days"), ((int)ThreadDateFilterMode.Past2Days).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_3Days"), ((int)ThreadDateFilterMode.Past3Days).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_1Week"), ((int)ThreadDateFilterMode.PastWeek).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_2Weeks"), ((int)ThreadDateFilterMode.Past2Weeks).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_1Month"), ((int)ThreadDateFilterMode.PastMonth).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_2Months"), ((int)ThreadDateFilterMode.Past2Months).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_3Months"), ((int)ThreadDateFilterMode.Past3Months).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_6Months"), ((int)ThreadDateFilterMode.Past6Months).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFilter_1Year"), ((int)ThreadDateFilterMode.Past12Months).ToString()));

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Gets the current date.
        /// </summary>
        /// <param name="threadDateFilterMode">The thread date filter mode.</param>
        /// <returns></returns>
        public DateTime GetCurrentDate(ThreadDateFilterMode threadDateFilterMode)
        {
            switch (threadDateFilterMode)
            {
                case ThreadDateFilterMode.LastVisit:
                    return CSContext.Current.User.GetUserCookie().LastVisit;
                case ThreadDateFilterMode.Past24Hours:
                    return DateTime.Now.AddDays(-1);
                case ThreadDateFilterMode.Past2Days:
                    return DateTime.Now.AddDays(-2);
                case ThreadDateFilterMode.Past3Days:
                    return DateTime.Now.AddDays(-3);
                case ThreadDateFilterMode.PastWeek:
                    return DateTime.Now.AddDays(-7);
                case ThreadDateFilterMode.Past2Weeks:
                    return DateTime.Now.AddDays(-14);
                case ThreadDateFilterMode.PastMonth:
                    return DateTime.Now.AddMonths(-1);
                case ThreadDateFilterMode.Past2Months:
                    return DateTime.Now.AddMonths(-2);
                case ThreadDateFilterMode.Past3Months:
                    return DateTime.Now.AddMonths(-3);
                case ThreadDateFilterMode.Past6Months:
                    return DateTime.Now.AddMonths(-6);
                case ThreadDateFilterMode.Past12Months:
                    return DateTime.Now.AddYears(-1);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Populates the drop down list with thread status values.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithThreadStatuses(DropDownList list)
        {
            string selectedValue = list.SelectedValue;

            list.Items.Clear();
            list.Items.Add(new ListItem(ResourceManager.GetString("Status_NotSet"), ((int)ThreadStatus.NotSet).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Status_Answered"), ((int)ThreadStatus.Answered).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("Status_NotAnswered"), ((int)ThreadStatus.NotAnswered).ToString()));

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Populates the drop down list with post sorting options.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithPostSortBys(DropDownList list)
        {
            string selectedValue = list.SelectedValue;

            list.Items.Clear();
            list.Items.Add(new ListItem(ResourceManager.GetString("PostsSortDropDownList_OldToNew"), ((int)SortOrder.Ascending).ToString()));
            list.Items.Add(new ListItem(ResourceManager.GetString("PostsSortDropDownList_NewToOld"), ((int)SortOrder.Descending).ToString()));

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Populates the drop down list with themes.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithThemes(DropDownList list)
        {
            string selectedValue = list.SelectedValue;
            list.Items.Clear();
            
            GetCurrentCSContext(list.Page);

            List<ThemeConfiguration> configs = ThemeConfigurations.GetThemeConfigurations();

            foreach (ThemeConfiguration config in configs)
            {
                list.Items.Add(new ListItem(config.ThemeTitle, config.ThemeName.ToLower()));
            }

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Populates the drop down list with languages.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithLanguages(DropDownList list)
        {
            string selectedValue = list.SelectedValue;
            list.Items.Clear();

            NameValueCollection nc = ResourceManager.GetSupportedLanguages();
            foreach (string language in nc.Keys)
            {
                list.Items.Add(new ListItem(nc[language], language));
            }

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Populates the drop down list with date formats.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithDateFormats(DropDownList list)
        {
            string selectedValue = list.SelectedValue;
            list.Items.Clear();
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F1Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F1")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F2Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F2")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F3Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F3")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F4Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F4")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F5Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F5")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F6Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F6")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F7Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F7")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F8Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F8")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F9Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F9")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F10Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F10")));
            list.Items.Add(new ListItem(ResourceManager.GetString("Utility_DateFormatDropDownList_F11Text"), ResourceManager.GetString("Utility_DateFormatDropDownList_F11")));

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        /// <summary>
        /// Populates the drop down list with font sizes.
        /// </summary>
        /// <param name="list">The list.</param>
        public void PopulateWithFontSizes(DropDownList list)
        {
            string selectedValue = list.SelectedValue;
            list.Items.Clear();
            list.Items.Add(new ListItem(ResourceManager.GetString("Font_Small"), "-1"));
            list.Items.Add(new ListItem(ResourceManager.GetString("Font_Normal"), "0"));
            list.Items.Add(new ListItem(ResourceManager.GetString("Font_Large"), "1"));
            list.Items.Add(new ListItem(ResourceManager.GetString("Font_Largest"), "2"));

            if (!list.Page.IsPostBack && list.Items.FindByValue(selectedValue) != null)
                list.SelectedValue = selectedValue;
        }

        public void IncrementViewsCount(Page page, Post post)
        {
            Dictionary<int, bool> viewed = page.Items["CSControlUtility.IncrementPostViewsCount"] as Dictionary<int, bool>;
            if (viewed == null)
                viewed = new Dictionary<int, bool>();

            if (!viewed.ContainsKey(post.PostID))
            {
                Dictionary<int, bool> threadViewed = page.Items["CSControlUtility.IncrementThreadViewsCount"] as Dictionary<int, bool>;
                if (threadViewed == null)
                    threadViewed = new Dictionary<int, bool>();

                if (!threadViewed.ContainsKey(post.ThreadID))
                    Views.AddWebCount(post.PostID, true);
                else
                    Views.AddWebCount(post.PostID, false);

                viewed[post.PostID] = true;
                threadViewed[post.ThreadID] = true;

                page.Items["CSControlUtility.IncrementPostViewsCount"] = viewed;
                page.Items["CSControlUtility.IncrementThreadViewsCount"] = threadViewed;
            }
        }

        /// <summary>
        /// Inserts a trackback script block.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="title">The title.</param>
        /// <param name="permalink">The permalink.</param>
        /// <param name="pingUrl">The ping url.</param>
        public virtual void AddTrackback(Page page, string title, string permalink, string pingUrl)
        {
            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(permalink) && !string.IsNullOrEmpty(pingUrl))
            {
                string hostPath = Globals.HostPath(HttpContext.Current.Request.Url);

                page.ClientScript.RegisterStartupScript(
                    typeof(CSThemePageBase),
                    string.Format("Trackback({0})", permalink),
                    string.Format(@"
<!--
<rdf:RDF xmlns:rdf=""http://www.w3.org/1999/02/22-rdf-syntax-ns#""
xmlns:dc=""http://purl.org/dc/elements/1.1/""
xmlns:trackback=""http://madskills.com/public/xml/rss/module/trackback/"">
<rdf:Description
rdf:about=""{0}""
dc:identifier=""{0}""
dc:title=""{1}""
trackback:ping=""{2}"" />
</rdf:RDF>
-->
", HttpUtility.HtmlEncode(hostPath + permalink), HttpUtility.HtmlEncode(title), HttpUtility.HtmlEncode(hostPath + pingUrl)), false);
            }
        }

        /// <summary>
        /// Ensures the secure connection.
        /// </summary>
        /// <param name="context">The context.</param>
        public void EnsureSecureConnection(HttpContext context)
        {
            Globals.ValidateSecureConnection(SSLSettings.Required, context);
        }

        /// <summary>
        /// Transfers to a URL over a standard HTTP connection only.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="context">The context.</param>
        public void LeaveSecureConnection(string url, HttpContext context)
        {
            if (context.Request.IsSecureConnection && CSConfiguration.GetConfig().SSL != SSLSettings.Weak)
                url = new Uri(context.Request.Url, url).ToString().Replace("https://", "http://");

            context.Response.Redirect(url, true);
        }

        /// <summary>
        /// Validates user input within the specified validation group.
        /// </summary>
        /// <param name="validationGroup">The validation group.</param>
        /// <param name="page">The page.</param>
        /// <returns></returns>
        public bool IsValid(string validationGroup, Page page)
        {
            if (!string.IsNullOrEmpty(validationGroup))
            {
                foreach (IValidator v in page.GetValidators(validationGroup))
                {
                    v.Validate();
                    if (!v.IsValid)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Registers a client side resource with Glow.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="type">The type.</param>
        /// <param name="resourceName">Name of the resource.</param>
        public void RegisterClientScriptResource(Control control, Type type, string resourceName)
        {
            ClientScripts.RegisterClientScriptResource(control, type, resourceName);
        }

        /// <summary>
        /// Registers a startup script with Glow.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="type">The type.</param>
        /// <param name="key">The key.</param>
        /// <param name="script">The script.</param>
        /// <param name="addScriptTags">if set to <c>true</c> [add script tags].</param>
        public void RegisterStartupScript(Control control, Type type, string key, string script, bool addScriptTags)
        {
            ClientScripts.RegisterStartupScript(control, type, key, script, addScriptTags);
        }

        /// <summary>
        /// Registers a client block script with Glow.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="type">The type.</param>
        /// <param name="key">The key.</param>
        /// <param name="script">The script.</param>
        /// <param name="addScriptTags">if set to <c>true</c> [add script tags].</param>
        public void RegisterClientScriptBlock(Control control, Type type, string key, string script, bool addScriptTags)
        {
            ClientScripts.RegisterClientScriptBlock(control, type, key, script, addScriptTags);
        }
    }
}
