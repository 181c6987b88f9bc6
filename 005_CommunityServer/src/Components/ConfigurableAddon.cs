using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Components
{
	/// <summary>
	/// An base class for an add-on that can be configured using Community Server's dynamic configuration
	/// </summary>
	public abstract class ConfigurableAddon : ConfigurationDataBase
	{
		/// <summary>
		/// Values are kept as strings. An empty collection counts as "not loaded yet" for
		/// GetValueInternal and SetSerializerData.
		/// </summary>
		private NameValueCollection _values = new NameValueCollection();
		/// <summary>
		/// Built on the first PropertyGroups read and then reused.
		/// </summary>
		private PropertyGroup[] _propertyGroups;

		/// <summary>
		/// The GUID for this add-on.  An add-on cannot be created or saved without a GUID.
		/// </summary>
		public abstract Guid AddonId { get; }
		/// <summary>
		/// The name of this add-on.  An add-on must have a name to be saved and registered.
		/// </summary>
		public abstract string AddonName { get; }

		/// <summary>
		/// Gets the property groups.  This is called to create the property list and should not
		/// be called from other methods.
		/// </summary>
		public abstract PropertyGroup[] GetPropertyGroups();

		/// <summary>
		/// Gets the resource or text.
		/// </summary>
		/// <param name="resourceName">Name of the resource.</param>
		/// <param name="resourceFile">The resource file.</param>
		/// <param name="text">The text.</param>
		public override string GetResourceOrText(string resourceName, string resourceFile, string text)
		{
			if (!string.IsNullOrEmpty(resourceName))
			{
				return ResourceManager.GetString(resourceName, resourceFile);
			}

			return text;
		}

		/// <summary>
		/// Gets the value internal.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="defaultValue">The default value.</param>
		protected override string GetValueInternal(string propertyName, string defaultValue)
		{
			// An empty store is filled from the saved copy of this add-on, found by AddonId. If
			// that copy is empty too, the lookup repeats on each call.
			if (_values == null || _values.Count == 0)
			{
				ConfigurableAddon addon = ConfigurableAddons.GetConfigurableAddon(this.AddonId);
				this.SetSerializerData(addon.GetSerializerData());
			}
			// NameValueCollection returns null for a missing key, which selects the default.
			return _values[propertyName] ?? defaultValue;
		}

		/// <summary>
		/// Commits the changes made in this class to the Community Server database.
		/// </summary>
		protected override void InternalCommit()
		{
			ConfigurableAddons.Update(this);
		}

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="value">The value.</param>
		protected override void SetValueInternal(string propertyName, string value)
		{
			if (value == null)
			{
				// Removing the key instead of storing null keeps it out of serialized data and out
				// of Clone.
				_values.Remove(propertyName);	//value went away
				return;
			}

			_values[propertyName] = value;	//value added to serialized store
		}
		#region Public Interface
		/// <summary>
		/// Property groups.
		/// The groups are calculated once by calling the abstract GetPropertyGroups() method.
		/// </summary>
		public sealed override PropertyGroup[] PropertyGroups
		{
			get 
			{
				if (_propertyGroups == null)
				{
					_propertyGroups = GetPropertyGroups();
				}

				return _propertyGroups;
			}
		}

        /// <summary>
        /// Clone
        /// </summary>
        public sealed override ConfigurationDataBase Clone()
        {
            // The concrete type needs a parameterless constructor. Only values are copied;
            // property groups are rebuilt on demand.
            ConfigurableAddon impl = Activator.CreateInstance(this.GetType()) as ConfigurableAddon;

            foreach (string key in this._values.Keys)
            {
                impl.SetValueInternal(key, this._values[key]);
            }

            return impl;
        }

        /// <summary>
        /// Gets the serialized values.
        /// </summary>
		public string SerializePropertyData()
		{
			if (this.PropertyGroups == null)
			{
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder();

			foreach (PropertyGroup pg in this.PropertyGroups)
			{
				foreach (Property p in pg.GetAllProperties())
				{
					string propVal = this.GetValue(p);

					// Properties without a value are skipped. Pairs are joined with & and both
					// sides are URL-encoded, e.g. ID "color" with value "a b" becomes "color=a+b".
					if (propVal != null)
					{
						if (sb.Length > 0)
						{
							sb.Append(@"&");
						}

						sb.Append(HttpUtility.UrlEncode(p.ID));
						sb.Append(@"=");
						sb.Append(HttpUtility.UrlEncode(propVal));
					}
				}
			}

			return sb.ToString();
		
		}

        /// <summary>
        /// Deserializes the property data.
        /// </summary>
        /// <param name="serializedPropertyData">The serialized property data</param>
		public void DeserializePropertyData(string serializedPropertyData)
		{
			if (string.IsNullOrEmpty(serializedPropertyData))
			{
				return;
			}

			// Encoding leaves raw & and = only as separators. Pairs that do not split into exactly
			// two parts are dropped, as are IDs with no matching property.
			foreach (string propVal in serializedPropertyData.Split('&'))
			{
				string[] nameValPair = propVal.Split('=');

				if (nameValPair.Length == 2)
				{
					Property p = GetProperty(HttpUtility.UrlDecode(nameValPair[0]));

					if (p != null)
					{
						this.SetValue(p, HttpUtility.UrlDecode(nameValPair[1]));
					}
				}
			}
		}

        /// <summary>
        /// Gets the serializer data.
        /// </summary>
        public SerializerData GetSerializerData()
        {
			SerializerData sd = new SerializerData();

			Serializer.ConvertFromNameValueCollection(_values, ref sd.Keys, ref sd.Values, true);

			return sd;
        }

        /// <summary>
        /// Sets the values from serialized data.
        /// </summary>
        /// <param name="data">The serialized data.</param>
        public void SetSerializerData(SerializerData data)
        {
			// Incoming data is applied only while the store is empty, so values already present
			// are never overwritten.
			if (this._values == null || this._values.Count == 0)
			{
				this._values = Serializer.ConvertToNameValueCollection(data.Keys, data.Values);
			}

			// Make sure we do not end up with a null _values collection.
			if (this._values == null)
			{
				this._values = new NameValueCollection();
			}
        }
		#endregion
	}
}
