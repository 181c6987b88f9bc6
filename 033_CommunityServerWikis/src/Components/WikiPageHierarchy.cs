using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.Caching;

using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
    /// <summary>
    /// Holds the parent/child structure of the pages of a wiki.
    /// </summary>
    public class PageHierarchy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PageHierarchy"/> class.
        /// </summary>
        /// <param name="wikiID">The wiki ID.</param>
        internal PageHierarchy(int wikiID)
        {
            _wikiID = wikiID;
            _hierarchy = new Dictionary<int, Collection<PageHierarchyItem>>();
            _items = new Dictionary<int, PageHierarchyItem>();


        }


        private readonly object _locker = new object();

        /// <summary>
        /// Any parent ID of zero or below maps to -1, so pages with no parent, whether marked 0 or
        /// negative, all fall under the root key used by Items.
        /// </summary>
        private int GetPageHierarchyKey(int parentPageID)
        {
            if (parentPageID <= 0)
                return -1;

            return parentPageID;
        }

        /// <summary>
        /// When a parent's last child is removed, its entry is dropped, so GetChildren(-1) finding
        /// no entry later triggers a reload from storage.
        /// </summary>
        private void RemoveParentPageHierarchyItem(PageHierarchyItem phi)
        {
            // The lock is re-entrant, so calls from Add and Remove that already hold it do not
            // deadlock.
            lock (_locker)
            {
                int key = GetPageHierarchyKey(phi.ParentPageID);
                Collection<PageHierarchyItem> item;
                if (_hierarchy.TryGetValue(key, out item))
                {
                    int index = item.IndexOf(phi);
                    if (index != -1)
                        item.RemoveAt(index);
                    if (item.Count == 0)
                        _hierarchy.Remove(key);
                }

            }
        }

        /// <summary>
        /// Adds the specified page ID.
        /// </summary>
        /// <param name="pageID">The page ID.</param>
        /// <param name="parentPageID">The parent page ID.</param>
        /// <param name="pageKey">The page key.</param>
        /// <param name="title">The title.</param>
        public void Add(int pageID, int parentPageID, string pageKey, string title)
        {
            PageHierarchyItem pageHierarchyItem = new PageHierarchyItem(this, pageID, parentPageID, pageKey, title);
            PageHierarchyItem previousHierarchyItem;

            // Re-adding an existing page ID first detaches the old item from its former parent's
            // list, which lets a re-parented page move instead of appearing twice.
            lock (_locker)
            {
                // check to see if a item already exists
                if (_items.TryGetValue(pageID, out previousHierarchyItem))
                    RemoveParentPageHierarchyItem(previousHierarchyItem);

                // The index by ID and the parent lists must change together under one lock, or Get
                // and GetChildren could disagree.
                _items[pageID] = pageHierarchyItem;

                // and now the parent stuff
                int key = GetPageHierarchyKey(parentPageID);
                Collection<PageHierarchyItem> items;
                if (!_hierarchy.TryGetValue(key, out items))
                {
                    items = new Collection<PageHierarchyItem>();
                    _hierarchy[key] = items;
                }

                items.Add(pageHierarchyItem);

            }
        }

        /// <summary>
        /// Removes the specified page id.
        /// </summary>
        /// <param name="pageId">The page id.</param>
        public void Remove(int pageId)
        {
            lock (_locker)
            {
                PageHierarchyItem item;
                if (_items.TryGetValue(pageId, out item))
                {
                    _items.Remove(pageId);
                    RemoveParentPageHierarchyItem(item);
                }
            }
        }

        private readonly int _wikiID;

        /// <summary>
        /// Gets the wiki ID.
        /// </summary>
        /// <value>The wiki ID.</value>
        public int WikiID
        {
            get { return _wikiID; }
        }

        /// <summary>
        /// Gets the wiki.
        /// </summary>
        /// <value>The wiki.</value>
        public Wiki Wiki
        {
            get { return Wikis.GetWiki(WikiID); }
        }


        private readonly Dictionary<int, Collection<PageHierarchyItem>> _hierarchy;
        private readonly Dictionary<int, PageHierarchyItem> _items;


        /// <summary>
        /// Gets a <see cref="Collection&lt;PageHierarchyItem&gt;"/> of the root pageHierarchyItem collection.
        /// </summary>
        public Collection<PageHierarchyItem> Items
        {
            get
            {
                // Reading Items can load the whole wiki from storage when the root list is empty.
                return GetChildren(-1);
            }
        }

        /// <summary>
        /// Gets the pageHierarchyItem information by page instance.
        /// </summary>
        /// <param name="page">The page.</param>
        public PageHierarchyItem Get(Page page)
        {
            return Get(page.ID);
        }

        internal PageHierarchyItem Get(int pageID)
        {
            lock(_locker)
            {
                PageHierarchyItem item;
                if(_items.TryGetValue(pageID, out item))
                    return item;
            }
            return null;
        }

        internal Collection<PageHierarchyItem> GetChildren(int pageID)
        {   
            lock (_locker)
            {
                Collection<PageHierarchyItem> children;
                // The live collection is returned, not a copy, so callers enumerating it can
                // observe, or be broken by, concurrent Add and Remove calls.
                if (_hierarchy.TryGetValue(pageID, out children))
                    return children;
            }

            // Only the root triggers a lazy load; a child ID with no entry just returns an empty
            // collection.
            if (pageID == -1)
            {
                // The page list is fetched outside the lock, so two threads may both load; Add
                // replaces items by ID, so duplicates do not build up.
                PagedSet<Page> pages = Wikis.GetPages(this.Wiki, 0, 99999);

                if (pages != null && pages.Items.Count > 0)
                {
                    lock (_locker)
                    {
                        foreach (Page page in pages.Items)
                            Add(page.ID, page.ParentPageID, page.PageKey, page.Title);
                    }
                }

                lock (_locker)
                {
                    Collection<PageHierarchyItem> children;
                    if (_hierarchy.TryGetValue(pageID, out children))
                        return children;
                }
            }

            // An empty collection is returned instead of null, so callers never need a null check.
            return new Collection<PageHierarchyItem>();
        }
    }

    /// <summary>
    /// A single page within a <see cref="T:PageHierarchy"/>.
    /// </summary>
    public class PageHierarchyItem : IEquatable<PageHierarchyItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PageHierarchyItem"/> class.
        /// </summary>
        /// <param name="hierarchy">The owning hierarchy.</param>
        /// <param name="pageID">The page ID.</param>
        /// <param name="parentPageID">The parent page ID.</param>
        /// <param name="pageKey">The page key.</param>
        /// <param name="title">The title.</param>
        internal PageHierarchyItem(PageHierarchy hierarchy, int pageID, int parentPageID, string pageKey, string title)
        {
            _pageID = pageID;
            _parentPageID = parentPageID;
            _title = title;
            _pageKey = pageKey;
            _hierarchy = hierarchy;
        }


        private readonly int _pageID;
        private readonly int _parentPageID;
        private readonly string _title;
        private readonly string _pageKey;

        /// <summary>
        /// Gets the page ID.
        /// </summary>
        /// <value>The page ID.</value>
        public int PageID
        {
            get { return _pageID; }
        }

        /// <summary>
        /// Gets the parent page ID.
        /// </summary>
        /// <value>The parent page ID.</value>
        public int ParentPageID
        {
            get { return _parentPageID; }
        }

        /// <summary>
        /// Gets the page key.
        /// </summary>
        /// <value>The page key.</value>
        public string PageKey
        {
            get { return _pageKey; }
        }

        private readonly PageHierarchy _hierarchy;

        /// <summary>
        /// Gets the parent item (if any)
        /// </summary>
        public PageHierarchyItem Parent
        {
            get
            {
                // A root item's ParentPageID (zero or below) finds no item, so Parent is null.
                return _hierarchy.Get(ParentPageID);
            }
        }

        /// <summary>
        /// Gets the child items (if any)
        /// </summary>
        public Collection<PageHierarchyItem> Children
        {
            get
            {
                return _hierarchy.GetChildren(PageID);
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return _title; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="PageHierarchyItem"/> is equal to the current <see cref="PageHierarchyItem"/>.
        /// </summary>
        /// <param name="other">The <see cref="PageHierarchyItem"/> to compare with the current <see cref="PageHierarchyItem"/>.</param>
        /// <returns>
        /// true if the specified <see cref="PageHierarchyItem"/> is equal to the current <see cref="PageHierarchyItem"/>; otherwise, false.
        /// </returns>
        public bool Equals(PageHierarchyItem other)
        {
            // Equality is by page ID only, which IndexOf relies on to find a replaced item; a null
            // argument throws.
            return _pageID == other._pageID;
        }

        /// <summary>
        /// Returns a hash code for the <see cref="PageHierarchyItem"/>.
        /// </summary>
        /// <returns>
        /// A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            return _pageID.GetHashCode();
        }
    }
}
