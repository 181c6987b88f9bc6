using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Components;

namespace CommunityServer.Components
{
    public class ThemeConfigurationData : ConfigurationDataBase
    {
        private NameValueCollection _values;
        private Guid _previewID = Guid.Empty;
        private int _sectionID = -1;
        private string _themeName = string.Empty;
        private string _baseThemePath = string.Empty;
        private Dictionary<string, List<IContentFragment>> _contentFragmentsCache = new Dictionary<string, List<IContentFragment>>();
        private object _contentFragmentsLock = new object();

        public ThemeConfigurationData()
            : base()
        {
            _values = new NameValueCollection();
        }

        public ThemeConfigurationData(string themeName, string baseThemePath, int sectionID)
            : base()
        {
            _values = new NameValueCollection();
            _themeName = themeName;
            _baseThemePath = baseThemePath;
            _sectionID = sectionID;
        }

        public ThemeConfigurationData(string themeName, string baseThemePath, int sectionID, Guid previewID)
            : base()
        {
            _values = new NameValueCollection();
            _themeName = themeName;
            _baseThemePath = baseThemePath;
            _sectionID = sectionID;
            _previewID = previewID;
        }

        public bool IsPreview
        {
            get
            {
                // An empty Guid means live data; any other id marks a preview.
                return PreviewID != Guid.Empty;
            }
        }

        public Guid PreviewID
        {
            get { return _previewID; }
            set { _previewID = value; }
        }

        public int SectionID
        {
            get { return _sectionID; }
        }

        public string ThemeName
        {
            get { return _themeName; }
        }

        public string BaseThemePath
        {
            get { return _baseThemePath; }
        }

        public bool Exists
        {
            get
            {
                return ThemeConfiguration.PropertyGroups.Length != 0;
            }
        }

        public ThemeConfiguration ThemeConfiguration
        {
            get 
            { 
                if(!string.IsNullOrEmpty(ThemeName))
                {
                    if (!string.IsNullOrEmpty(BaseThemePath))
                    {
                        return ThemeConfigurations.GetThemeConfiguration(ThemeName, BaseThemePath);
                    }
                    else
                    {
                        return ThemeConfigurations.GetThemeConfiguration(ThemeName);
                    }
                }

                // Without a theme name, a placeholder configuration is returned instead of null.
                return new ThemeConfiguration("Unknown", "Unknown");
            }
        }

        protected override void InternalCommit()
        {
            ThemeConfigurationDatas.Update(this);
        }

        /// <summary>
        /// The clone does not carry the preview id or the cached fragments.
        /// </summary>
        public override ConfigurationDataBase Clone()
        {
            ThemeConfigurationData clone = new ThemeConfigurationData(ThemeName, BaseThemePath, SectionID);

            foreach(string key in _values.Keys)
            {
                clone.SetValueInternal(key, this._values[key]);
            }

            return clone;
        }

        protected override string GetValueInternal(string propertyName, string defaultValue)
        {
            return _values[propertyName] ?? defaultValue;
        }

        /// <summary>
        /// A null value removes the key, so reads fall back to the default value.
        /// </summary>
        protected override void SetValueInternal(string propertyName, string value)
        {
            if (value == null)
            {
                _values.Remove(propertyName);
                return;
            }

            _values[propertyName] = value; 
        }

        public override string GetResourceOrText(string resourceName, string resourceFile, string text)
        {
            if(!string.IsNullOrEmpty(resourceName))
            {
                return ResourceManager.GetString(resourceName, resourceFile);
            }
            
            return text;
        }

        public override PropertyGroup[] PropertyGroups
        {
            get { return ThemeConfiguration.PropertyGroups; }
        }

        public void AddContentFragment(string propertyName, IContentFragment contentFragment)
        {
            List<IContentFragment> contentFragments = GetContentFragments(propertyName);

            // New fragments get an id here, so the id-based update and remove can find them later.
            if(contentFragment.FragmentID == Guid.Empty)
                contentFragment.FragmentID = Guid.NewGuid();

            // An order of zero means unset and places the fragment last, e.g. index 3 when three
            // already exist.
            if(contentFragment.OrderNumber == 0)
                contentFragment.OrderNumber = contentFragments.Count;

            contentFragments.Add(contentFragment);

            SaveContentFragments(propertyName, contentFragments);
        }

        public void UpdateContentFragment(string propertyName, IContentFragment contentFragment)
        {
            List<IContentFragment> contentFragments = GetContentFragments(propertyName);

            // An unknown id changes nothing, but the list is still saved.
            for (int i = 0; i < contentFragments.Count; i++)
            {
                if (contentFragments[i].FragmentID == contentFragment.FragmentID)
                {
                    contentFragments[i] = contentFragment;
                    break;
                }
            }

            SaveContentFragments(propertyName, contentFragments);
        }

        public void RemoveContentFragment(string propertyName, Guid contentFragmentID)
        {
            List<IContentFragment> contentFragments = GetContentFragments(propertyName);

            for (int i = 0; i < contentFragments.Count; i++)
            {
                if (contentFragments[i].FragmentID == contentFragmentID)
                {
                    contentFragments.RemoveAt(i);
                    break;
                }
            }

            SaveContentFragments(propertyName, contentFragments);
        }

        public List<IContentFragment> GetContentFragments(string propertyName)
        {

            List<IContentFragment> contentFragments;
            
            // This read happens outside the lock, and the check is repeated under the lock before
            // the fragments are deserialized.
            _contentFragmentsCache.TryGetValue(propertyName, out contentFragments);
            
            if (contentFragments == null)
            {
                lock (_contentFragmentsLock)
                {
                    _contentFragmentsCache.TryGetValue(propertyName, out contentFragments);

                    if (contentFragments == null)
                    {
                        contentFragments = ContentFragments.DeserializeContentFragments(GetStringValue(propertyName, ""));
                        
                        foreach(IContentFragment ff in contentFragments)
                        {
                            if(ff is ConfigurableContentFragmentBase)
                            {
                                ((ConfigurableContentFragmentBase)ff).SetParentThemeConfigurationData(this, propertyName);
                            }
                        }
                        _contentFragmentsCache[propertyName] = contentFragments;
                    }
                }
            }

            // A copy is returned so callers can edit it without changing the cache until they
            // save.
            return new List<IContentFragment>(contentFragments);
        }

        private void SaveContentFragments(string propertyName, List<IContentFragment> contentFragments)
        {
            lock (_contentFragmentsLock)
            {
                SetStringValue(propertyName, ContentFragments.SerializeContentFragments(contentFragments));
                // The edited list becomes the cached one, and the stored string is written under
                // the same lock to keep them in step.
                _contentFragmentsCache[propertyName] = contentFragments;
            }
        }
        
        public SerializerData GetSerializerData()
        {
            SerializerData data = new SerializerData();

            string keys = null;
            string values = null;

            Serializer.ConvertFromNameValueCollection(_values, ref keys, ref values, true);

            data.Keys = keys;
            data.Values = values;

            return data;
        }
        
        public void SetSerializerData(SerializerData data)
        {
            // Data is loaded only into an empty collection, so values already set are not
            // overwritten.
            if(_values == null || _values.Count == 0)
            {
                _values = Serializer.ConvertToNameValueCollection(data.Keys, data.Values);
            }

            if(_values == null)
                _values = new NameValueCollection();
        }

        public override string EncodeStringValue(string value)
        {
            return Globals.EnsureHtmlEncoded(value);
        }

        public override string DecodeStringValue(string value)
        {
            return Globals.HtmlDecode(value);
        }
    }
}
