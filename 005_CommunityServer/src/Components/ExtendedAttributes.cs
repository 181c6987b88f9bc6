using System;
using System.Collections.Specialized;
using System.Globalization;

namespace CommunityServer.Components
{
	/// <summary>
	/// Named string values kept with an object (user, post, section, ...) beyond its own columns.
	/// The data provider stores them as one SerializerData (keys and values strings) and hands
	/// them back through SetSerializerData.
	/// </summary>
	[Serializable]
	public abstract class ExtendedAttributes
	{
		private NameValueCollection extendedAttributes = new NameValueCollection();

		/// <summary>
		/// The value, or null when the name is not set.
		/// </summary>
		public string GetExtendedAttribute(string name)
		{
			return extendedAttributes[name];
		}

		/// <summary>
		/// Sets the value; a null or empty value removes the name.
		/// </summary>
		public void SetExtendedAttribute(string name, string value)
		{
			if (value == null || value.Length == 0)
				extendedAttributes.Remove(name);
			else
				extendedAttributes[name] = value;
		}

		public int ExtendedAttributesCount
		{
			get { return extendedAttributes.Count; }
		}

		public string[] ExtendedAttributesKeys
		{
			get { return extendedAttributes.AllKeys; }
		}

		#region Typed reads

		public string GetString(string name, string defaultValue)
		{
			string value = GetExtendedAttribute(name);
			return value ?? defaultValue;
		}

		public bool GetBool(string name, bool defaultValue)
		{
			bool result;
			return bool.TryParse(GetExtendedAttribute(name), out result) ? result : defaultValue;
		}

		public int GetInt(string name, int defaultValue)
		{
			int result;
			return int.TryParse(GetExtendedAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public DateTime GetDateTime(string name, DateTime defaultValue)
		{
			DateTime result;
			return DateTime.TryParse(GetExtendedAttribute(name), CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : defaultValue;
		}

		#endregion

		#region Serialization

		public SerializerData GetSerializerData()
		{
			SerializerData data = new SerializerData();
			string keys = null;
			string values = null;
			Serializer.ConvertFromNameValueCollection(extendedAttributes, ref keys, ref values);
			data.Keys = keys;
			data.Values = values;
			return data;
		}

		public void SetSerializerData(SerializerData data)
		{
			if (data.Keys != null && data.Values != null)
				extendedAttributes = Serializer.ConvertToNameValueCollection(data.Keys, data.Values);
			if (extendedAttributes == null)
				extendedAttributes = new NameValueCollection();
		}

		#endregion
	}
}
