using System;
using System.Globalization;

namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>
    /// Values of a set of configuration properties (a theme's, an add-on's, a page block's, ...).
    /// A derived class says which properties there are (PropertyGroups) and where the values,
    /// kept as strings under the property ids, are stored. Text values go through
    /// EncodeStringValue/DecodeStringValue; markup values are stored as given.
    /// </summary>
    public abstract class ConfigurationDataBase
    {
        protected ConfigurationDataBase() { }

        public abstract PropertyGroup[] PropertyGroups { get; }

        public abstract ConfigurationDataBase Clone();

        /// <summary>The stored value of the property, or defaultValue when none is stored.</summary>
        protected abstract string GetValueInternal(string propertyName, string defaultValue);

        /// <summary>Stores the value of the property; null removes it.</summary>
        protected abstract void SetValueInternal(string propertyName, string value);

        /// <summary>Writes the values to their store.</summary>
        protected abstract void InternalCommit();

        /// <summary>Writes the values to their store.</summary>
        public void Commit()
        {
            InternalCommit();
        }

        /// <summary>The text of a label: the named resource if any, else the given text.</summary>
        public virtual string GetResourceOrText(string resourceName, string resourceFile, string text)
        {
            return text;
        }

        public virtual string EncodeStringValue(string value)
        {
            return value;
        }

        public virtual string DecodeStringValue(string value)
        {
            return value;
        }

        /// <summary>The property with that id in any group or sub-group; null if there is none.</summary>
        public Property GetProperty(string propertyName)
        {
            PropertyGroup[] groups = PropertyGroups;
            if (groups == null || propertyName == null)
                return null;
            foreach (PropertyGroup group in groups)
                foreach (Property property in group.GetAllProperties())
                    if (property.ID == propertyName)
                        return property;
            return null;
        }

        /// <summary>The value as stored (null when none), as used to copy values elsewhere.</summary>
        public string GetValue(Property property)
        {
            return GetValueInternal(property.ID, null);
        }

        /// <summary>Removes the stored value of the property, so its default applies again.</summary>
        public void ClearValue(Property property)
        {
            SetValueInternal(property.ID, null);
        }

        /// <summary>Stores a value in its stored form (as returned by GetValue).</summary>
        public void SetValue(Property property, string value)
        {
            SetValueInternal(property.ID, value);
        }

        public string GetStringValue(string propertyName, string defaultValue)
        {
            string value = GetValueInternal(propertyName, null);
            return value == null ? defaultValue : DecodeStringValue(value);
        }

        /// <summary>The text value of the property, its default value when none is stored.</summary>
        public string GetStringValue(Property property)
        {
            return GetStringValue(property.ID, property.DefaultValue);
        }

        public void SetStringValue(string propertyName, string value)
        {
            SetValueInternal(propertyName, value == null ? null : EncodeStringValue(value));
        }

        public void SetStringValue(Property property, string value)
        {
            SetStringValue(property.ID, value);
        }

        /// <summary>Markup as stored, not decoded.</summary>
        public string GetHtmlValue(string propertyName, string defaultValue)
        {
            return GetValueInternal(propertyName, defaultValue);
        }

        public string GetHtmlValue(Property property)
        {
            return GetHtmlValue(property.ID, property.DefaultValue);
        }

        /// <summary>The value as a whole number; defaultValue when none is stored or it is no number.</summary>
        public int GetIntValue(string propertyName, int defaultValue)
        {
            int value;
            string text = GetValueInternal(propertyName, null);
            return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>The value as true/false; defaultValue when none is stored or it is neither.</summary>
        public bool GetBoolValue(string propertyName, bool defaultValue)
        {
            bool value;
            string text = GetValueInternal(propertyName, null);
            return text != null && bool.TryParse(text.Trim(), out value) ? value : defaultValue;
        }

        /// <summary>The value as an absolute or relative address; defaultValue when none is stored or it is no address.</summary>
        public Uri GetUrlValue(string propertyName, Uri defaultValue)
        {
            Uri value;
            string text = GetValueInternal(propertyName, null);
            return !string.IsNullOrEmpty(text) && Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out value) ? value : defaultValue;
        }

        public void SetUrlValue(Property property, Uri value)
        {
            SetValueInternal(property.ID, value == null ? null : value.OriginalString);
        }

        /// <summary>
        /// The value of the property typed by its DataType (int, bool, Uri or string), its default
        /// value when none is stored; for a name no property has, the stored string or defaultValue.
        /// </summary>
        public object GetObjectValue(string propertyName, object defaultValue)
        {
            Property property = GetProperty(propertyName);
            if (property == null)
            {
                string stored = GetValueInternal(propertyName, null);
                return stored ?? defaultValue;
            }
            return GetObjectValue(property, defaultValue);
        }

        public object GetObjectValue(Property property, object defaultValue)
        {
            if (GetValueInternal(property.ID, null) == null && property.DefaultValue == null)
                return defaultValue;
            switch (property.DataType)
            {
                case PropertyType.Int:
                case PropertyType.Integer:
                    int defaultInt;
                    int.TryParse(property.DefaultValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out defaultInt);
                    return GetIntValue(property.ID, defaultInt);
                case PropertyType.Bool:
                    bool defaultBool;
                    bool.TryParse(property.DefaultValue, out defaultBool);
                    return GetBoolValue(property.ID, defaultBool);
                case PropertyType.Url:
                    Uri defaultUri = null;
                    if (!string.IsNullOrEmpty(property.DefaultValue))
                        Uri.TryCreate(property.DefaultValue, UriKind.RelativeOrAbsolute, out defaultUri);
                    return GetUrlValue(property.ID, defaultUri);
                case PropertyType.Html:
                case PropertyType.HtmlString:
                case PropertyType.HtmlBody:
                    return GetHtmlValue(property);
                default:
                    return GetStringValue(property.ID, property.DefaultValue);
            }
        }

        /// <summary>
        /// Stores a value given as an object in the form its DataType keeps: numbers and
        /// true/false in invariant form, addresses as written, markup as given, other text
        /// encoded. Null removes the value.
        /// </summary>
        public void SetObjectValue(Property property, object value)
        {
            if (value == null)
            {
                SetValueInternal(property.ID, null);
                return;
            }
            switch (property.DataType)
            {
                case PropertyType.Int:
                case PropertyType.Integer:
                    SetValueInternal(property.ID, Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    break;
                case PropertyType.Bool:
                    SetValueInternal(property.ID, Convert.ToBoolean(value, CultureInfo.InvariantCulture).ToString());
                    break;
                case PropertyType.Url:
                    Uri uri = value as Uri;
                    SetValueInternal(property.ID, uri != null ? uri.OriginalString : value.ToString());
                    break;
                case PropertyType.Html:
                case PropertyType.HtmlString:
                case PropertyType.HtmlBody:
                    SetValueInternal(property.ID, value.ToString());
                    break;
                default:
                    SetStringValue(property.ID, value.ToString());
                    break;
            }
        }
    }
}
