/*
 * Turns raw stored profile data into property values at construction and answers lookups from
 * them. It creates one value for every defined profile property, then parses the stored name list
 * to attach each property's serialized text or bytes. Any parse error is swallowed, so entries
 * before the error keep their data and later ones stay unset.
 */
using System;
using System.Xml;
using System.Web;
using CommunityServer.Components;

using Microsoft.ScalableHosting.Profile;
using CommunityServer.Configuration;

namespace CommunityServer.MemberRole{
	public class CSProfileReader : ProfileReader {
		private SettingsPropertyValueCollection _propertyValue = null;

		public CSProfileReader(ProfileData pd) : base(pd) {
			_propertyValue = Parse(pd);
		}

		internal SettingsPropertyValueCollection PropertyValues{
			get{
				return _propertyValue;
			}
		}

		/// <summary>
		/// Returns null when nothing was parsed or the name is not a defined property.
		/// </summary>
		public override object GetPropertyValue(string propertyName){
			if(_propertyValue == null){
				return null;
			}

			SettingsPropertyValue prop = PropertyValues[propertyName];
			if(prop == null){
				return null;
			}
			return PropertyValues[propertyName].PropertyValue;
		}

		private static SettingsPropertyValueCollection Parse(ProfileData pd)
		{
			SettingsPropertyValueCollection properties = GetPropertyValues(pd);
			return properties;
		}
			
		private static SettingsPropertyValueCollection GetPropertyValues(ProfileData pd) {
			SettingsPropertyValueCollection properties = new SettingsPropertyValueCollection();
			foreach(SettingsProperty property in ProfileBase.Properties) {
				
				// Primitive or string properties marked provider-specific switch to string
				// serialization, and all others to XML. This changes the shared property
				// definition itself, not a copy.
				if(property.SerializeAs == SettingsSerializeAs.ProviderSpecific) {
					if(property.PropertyType.IsPrimitive || property.PropertyType == typeof(string)) {
						property.SerializeAs = SettingsSerializeAs.String;
					}
					else {
						property.SerializeAs = SettingsSerializeAs.Xml;
					}
				}
				properties.Add(new SettingsPropertyValue(property));
			}
			try
			{
			ParseProfileData(pd, properties);
			}
			catch
			{
			}
			return properties;
		}

		private static void ParseProfileData(ProfileData pd, SettingsPropertyValueCollection properties) {
			if(pd.PropertyNames == null)
				return;

			// Names come in groups of four colon-separated fields: name, format S or B, start
			// position and length. For example, "Age:S:0:2:" splits into five parts, giving one
			// group, so with stored text "42x" Age gets "42". Integer division drops the trailing
			// partial group, and names with no matching definition are skipped.
			string[] names = pd.PropertyNames.Split(':');
			for(int i=0; i < names.Length/4; i++) {
				string name = names[i*4+0];
				SettingsPropertyValue pp = properties[name];

				if(pp != null) {
					int startPos = Int32.Parse(names[i*4+2], System.Globalization.CultureInfo.InvariantCulture);
					int length = Int32.Parse(names[i*4+3], System.Globalization.CultureInfo.InvariantCulture);

					// A length of -1 marks a stored null: a reference-type property is set to null
					// and flagged as deserialized and not dirty.
					if(length == -1 && !pp.Property.PropertyType.IsValueType) {
						pp.PropertyValue = null;
						pp.IsDirty = false;
						pp.Deserialized = true;
					}

					// A slice of the stored text is taken only when the start and length fall
					// inside it; otherwise the value is left as it was.
					if(names[i*4+1] == "S" && startPos >= 0 && length > 0 && pd.PropertyValues != null && pd.PropertyValues.Length >= startPos + length) {
						pp.SerializedValue = pd.PropertyValues.Substring(startPos, length);
					}

					// The same bounds check applies to the binary store, whose bytes are copied
					// into a new array of exactly that length.
					if(names[i*4+1] == "B" && startPos >= 0 && length > 0 && pd.PropertyValuesBinary != null && pd.PropertyValuesBinary.Length >= startPos + length) {
						byte[] buf = new byte[length];

						Buffer.BlockCopy(pd.PropertyValuesBinary, startPos, buf, 0, length);
						pp.SerializedValue = buf;
					}
				}
			}
		}
	}
}
