/*
 * Turns stored profile data into a collection of settings values. Every property defined for
 * ASP.NET profiles gets an entry, then the packed name list in ProfileData is decoded and matching
 * entries receive their string or binary slice. The constructor does all the parsing up front.
 * GetPropertyValue then only looks names up, returning null for unknown names or a missing
 * collection.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Configuration;
using System.Web.Profile;
using System.Configuration;
using System.Security.Permissions;
using CommunityServer.Components;
namespace CommunityServer.ASPNet20MemberRole {
	public class CSProfileReader : ProfileReader {
		private SettingsPropertyValueCollection _propertyValue;
		public CSProfileReader(ProfileData pd) : base(pd) {
			_propertyValue = Parse(pd);
		}
		
		internal SettingsPropertyValueCollection PropertyValues {
			get { return _propertyValue;}
		}
		public override object GetPropertyValue(string propertyName) {
			if (_propertyValue == null)
				return null;
			SettingsPropertyValue pV = PropertyValues[propertyName];
			if (pV == null)
				return null;
			return pV.PropertyValue;
		}
		static private SettingsPropertyValueCollection Parse(ProfileData pd) {
			SettingsPropertyValueCollection spvc = GetPropertyValues(pd);
			
			return spvc;
		}
		static private SettingsPropertyValueCollection GetPropertyValues(ProfileData pd) {
			SettingsPropertyValueCollection properties = new SettingsPropertyValueCollection();
			// Load default profile properties
			foreach (SettingsProperty property in ProfileBase.Properties) {
				// Definitions marked ProviderSpecific are rewritten on the shared definition
				// itself: primitives and strings become String, everything else becomes Xml.
				if (property.SerializeAs == SettingsSerializeAs.ProviderSpecific) {
					if (property.PropertyType.IsPrimitive || property.PropertyType == typeof(string))
						property.SerializeAs = SettingsSerializeAs.String;
					else
						property.SerializeAs = SettingsSerializeAs.Xml;
				}
				SettingsPropertyValue spv = new SettingsPropertyValue(property);
				properties.Add(spv);
			}

			// Any exception while decoding is swallowed. Entries filled before the failure keep
			// their values, and the rest keep their defaults.
			try {
				ParseProfileData(pd, properties);
			} catch (Exception) {
				return properties;
			}

			return properties;
		}
		
		static private void ParseProfileData(ProfileData pd, SettingsPropertyValueCollection properties) {
			if (pd.PropertyNames == null)
				return;
			// PropertyNames holds groups of four colon-separated fields: name, kind S or B, start
			// and length. For example, "Email:S:0:13:" splits into five parts, which gives 5 / 4 =
			// 1 group, and the trailing empty part is ignored.
			string[] propNames = pd.PropertyNames.Split(new Char[] {':'});
			for (int iP = 0; iP < propNames.Length / 4; iP++) {
				string name = propNames[iP * 4];
				SettingsPropertyValue sp = properties[name];
				if (sp != null) {
					int startPos = Int32.Parse(propNames[iP * 4 + 2], CultureInfo.InvariantCulture);
					int length =   Int32.Parse(propNames[iP * 4 + 3], CultureInfo.InvariantCulture);
					// A length of -1 marks a stored null. It is applied only to reference types,
					// so value types keep their default.
					if (length == -1) {
						if (!sp.Property.PropertyType.IsValueType) {
							sp.PropertyValue = null;
							sp.IsDirty = false;
							sp.Deserialized = true;
						}
					} else {
						if (propNames[iP * 4 + 1] == "S" && startPos >= 0 && 
							length > 0 && pd.PropertyValues != null) {
							// Slices that would run past the end of the stored string or byte
							// array are skipped, which leaves the default value in place.
							if (pd.PropertyValues.Length >= startPos + length) {
								// When Serializer.CanBinarySerialize is true, the raw slice
								// becomes the value's serialized form; otherwise it is converted
								// here to the property type.
								if (Serializer.CanBinarySerialize) {
									SetSearializedValue(sp, pd.PropertyValues.Substring(startPos, length));
								}
								else {
									sp.PropertyValue = GetValue(pd.PropertyValues.Substring(startPos, length), sp.Property.PropertyType);
								}
							}
						}
						if (propNames[iP * 4 + 1] == "B" && startPos >= 0 && 
							length > 0 && pd.PropertyValuesBinary != null) {
							if (pd.PropertyValuesBinary.Length >= startPos + length) {
								byte[] buf = new byte[length];
								Buffer.BlockCopy(pd.PropertyValuesBinary, startPos, buf, 0, length);
								if (Serializer.CanBinarySerialize) {
									SetSearializedValue(sp, buf);
								}
								else {
									sp.PropertyValue = buf;
								}
							}
						}
					}
				}
			}
		}
		
		static private void SetSearializedValue(SettingsPropertyValue spv, string value) {
			spv.SerializedValue = value;
		}

		static private void SetSearializedValue(SettingsPropertyValue spv, byte[] buffer) {
			spv.SerializedValue = buffer;
		}
		
		/// <summary>
		/// Strings are returned as they are. Int, bool, DateTime and double are parsed, and any
		/// other type, or a failed parse, goes to Serializer.ConvertToObject. If that throws or
		/// yields null, the raw string is returned, so "abc" for an int property can come back as
		/// the string "abc".
		/// </summary>
		static private object GetValue(string value, Type t) {
			if (t == typeof(string))
				return value;
			object val = null;
			if (t == typeof(int) || t == typeof(Int32))
				val = GetInt(value);
			if (t == typeof(bool))
				val = GetBool(value);
			if (t == typeof(DateTime))
				val = GetDateTime(value);
			if (t == typeof(double))
				val = GetDouble(value);
			if (val == null)
			{
				try
				{
					val = Serializer.ConvertToObject(value, t);
				}
				catch {}

			}

			if (val == null)
				return value;
			return val;
		}
		
		/// <summary>
		/// Null, blank or unparsable input gives null, so GetValue moves on to its next conversion
		/// attempt.
		/// </summary>
		static private object GetBool(string b) {
			if (b == null || b.Trim().Length == 0)
				return null;
			try {
				return Boolean.Parse(b);
			} catch {}
			return null;
		}
		
		static private object GetInt(string i) {
			if (i == null || i.Trim().Length == 0)
				return null;
			try {
				return Int32.Parse(i);
			} catch {}
			return null;
		}
		
		static private object GetDouble(string d) {
			if (d == null || d.Trim().Length == 0)
				return null;
			try {
				return Double.Parse(d);
			} catch {}
			return null;
		}

		static private object GetDateTime(string d) {
			if (d == null || d.Trim().Length == 0)
				return null;
			try {
				return DateTime.Parse(d);
			} catch {}
			return null;
		}
	}
}
