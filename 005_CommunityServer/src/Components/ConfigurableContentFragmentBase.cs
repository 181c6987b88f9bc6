using System;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Components
{
    /// <summary>
    /// Base class for configurable page blocks; property values are kept as strings in _values and
    /// can be saved back into a parent theme's configuration.
    /// </summary>
    public abstract class ConfigurableContentFragmentBase : ConfigurationDataBase, IContentFragment
    {
        #region Members

        private NameValueCollection _values = new NameValueCollection();
        private Guid _id; // The Content Fragment Id
        private int _orderNumber; // The OrderNumber of this Content Fragment
        private ThemeConfigurationData _parentThemeData;
        private string _parentThemeDataPropertyName;
        private PropertyGroup[] _propertyGroups;

        #endregion

        #region Constructor

        protected ConfigurableContentFragmentBase()
        {
            ;
        }

        #endregion

        #region IContentFragment Members

        Guid IContentFragment.FragmentID
        {
            get { return _id; }
            set { _id = value; }
        }

        int IContentFragment.OrderNumber
        {
            get { return _orderNumber; }
            set { _orderNumber = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This is the primary entry funciton that is called to inject your controls onto the page.
        /// This is where the developer should programattically construct the ascx file and perform all necessary Control.LoadControl steps.
        /// <para>
        /// A ContentFragment should be completely self-sufficient and load it's own CSS and other web resources
        /// </para>
        /// </summary>
        /// <param name="control">the control YOU will add your content to; this is not the Page</param>
        public abstract void AddContentControls(Control control);

        /// <summary>
        /// Returns the property groups that describe the configurable values of this fragment.
        /// </summary>
        public abstract PropertyGroup[] GetPropertyGroups();

        /// <summary>
        /// This is how a Content Fragment controls its header. Typically, good practice would be static text that is built into the UI. 
        /// </summary>
        public virtual string GetFragmentHeader(Control control)
        {
            return FragmentName;
        }

        /// <summary>
        /// If FragmentHeader is not null, this URL is used to wrap the FragmentHeader with a more link. Typically, this would link to a view-all 
        /// version of your fragment's content.
        /// </summary>
        public virtual string GetFragmentMoreUrl(Control control)
        {
            return string.Empty;
        }

        /// <summary>
        /// The name of the fragment.
        /// </summary>
        public abstract string FragmentName
        {
            get;
        }

        /// <summary>
        /// The description of the fragment.
        /// </summary>
        public abstract string FragmentDescription
        {
            get;
        }

        /// <summary>
        /// This is used to associate a ContentFragment with specific CommunityServer applications.
        /// For example, if you want a ContentFragment to be available on blog pages, pages would return ApplicationType.WeblogApplication.
        /// Overriding is optional, and by default a ContentFragment set to be available everywhere.
        /// </summary>
        public virtual ApplicationType[] GetApplicationTypes()
        {
            return null;
        }

        /// <summary>
        /// This method serializes all of the property values contained in this ThemeConfiguration into a string.
        /// If no property values are present, String.Empty is returned.
        /// </summary>
        public string SerializePropertyData()
        {
            if (PropertyGroups == null)
                return String.Empty;
            StringBuilder sb = new StringBuilder();
            string thisVal;
            foreach (PropertyGroup pg in PropertyGroups)
            {
                foreach (Property prop in pg.GetAllProperties())
                {
                    thisVal = this.GetValue(prop);
                    if (thisVal != null)
                    {
                        // An "&" goes between pairs only, never at the start.
                        if (sb.Length > 0)
                            sb.Append("&");
                        sb.Append(HttpUtility.UrlEncode(prop.ID));
                        sb.Append("=");
                        sb.Append(HttpUtility.UrlEncode(thisVal));
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// This method deserializes the serializedPropertyData string to populate all property values contained in this ThemeConfiguration.
        /// </summary>
        public void DeserializePropertyData(string serializedPropertyData)
        {
            if (String.IsNullOrEmpty(serializedPropertyData))
                return;
            // Splitting on '&' and '=' is reliable only because both parts were URL-encoded when
            // serialized.
            string[] properties = serializedPropertyData.Split('&');
            string[] parts;
            Property prop;
            foreach (string property in properties)
            {
                parts = property.Split('=');
                // Malformed pairs and unknown property IDs are skipped silently.
                if (parts.Length == 2)
                {
                    prop = base.GetProperty(HttpUtility.UrlDecode(parts[0]));
                    if (prop != null)
                    {
                        this.SetValue(prop, HttpUtility.UrlDecode(parts[1]));
                    }
                }
            }
        }

        #endregion

        #region Internal Methods

        internal void SetParentThemeConfigurationData(ThemeConfigurationData data, string propertyName)
        {
            this._parentThemeData = data;
            this._parentThemeDataPropertyName = propertyName;
        }

        #endregion

        #region Internal Overrides

        /// <summary>
        /// Committing a fragment writes it into its parent theme data and commits that; a fragment
        /// with no parent attached is never persisted here.
        /// </summary>
        protected sealed override void InternalCommit()
        {
            if (this._parentThemeData != null && this._parentThemeDataPropertyName != null)
            {
                this._parentThemeData.UpdateContentFragment(this._parentThemeDataPropertyName, this);
                this._parentThemeData.Commit();
            }
        }

        public sealed override ConfigurationDataBase Clone()
        {
            // The clone copies values only and has no parent theme. The type must have a public
            // parameterless constructor for Activator to create it.
            ConfigurableContentFragmentBase clone = Activator.CreateInstance(this.GetType()) as ConfigurableContentFragmentBase;

            foreach (string key in this._values.Keys)
                clone.SetValueInternal(key, this._values[key]);

            return clone;
        }

        protected sealed override string GetValueInternal(string propertyName, string defaultValue)
        {
            return _values[propertyName] ?? defaultValue;
        }

        protected sealed override void SetValueInternal(string propertyName, string value)
        {
            // Setting null removes the key, so GetValueInternal then returns the default value.
            if (value == null)
                this._values.Remove(propertyName);
            else
                this._values[propertyName] = value;
        }

        public override string GetResourceOrText(string resourceName, string resourceFile, string text)
        {
            if (!string.IsNullOrEmpty(resourceName))
                return ResourceManager.GetString(resourceName, resourceFile);
            else
                return text;
        }

        public sealed override PropertyGroup[] PropertyGroups
        {
            get
            {
                // The property groups are built once per instance and cached.
                if (_propertyGroups == null)
                    _propertyGroups = GetPropertyGroups();

                return _propertyGroups;
            }
        }

        public override string EncodeStringValue(string value)
        {
            return Globals.EnsureHtmlEncoded(value);
        }

        public override string DecodeStringValue(string value)
        {
            return Globals.HtmlDecode(value);
        }

        #endregion

        void IContentFragment.AddContentControls(Control control)
        {
            AddContentControls(control);
        }

        string IContentFragment.FragmentName
        {
            get { return FragmentName; }
        }

        string IContentFragment.FragmentDescription
        {
            get { return FragmentDescription; }
        }

        ApplicationType[] IContentFragment.GetRelatedApplicationTypes()
        {
            return GetApplicationTypes();
        }

        string IContentFragment.GetFragmentHeader(Control control)
        {
            return GetFragmentHeader(control);
        }

        string IContentFragment.GetFragmentMoreUrl(Control control)
        {
            return GetFragmentMoreUrl(control);
        }
    }
}
