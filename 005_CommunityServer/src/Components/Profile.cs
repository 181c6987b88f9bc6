/*
 * Reads each profile value from the first source that has it: values set locally on this object,
 * then the editable profile, then the reader over stored data, then the provider's default
 * profile. Writes go to the editable profile when there is one and otherwise stay in the local
 * dictionary, so they are lost with the object. The typed properties convert the raw values under
 * the invariant culture, and they fall back to a default when a value is missing, empty or cannot
 * be converted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CommunityServer.Components
{
	/// <summary>
	/// A user's profile. It reads through one of three sources from the member/role/profile
	/// provider: an editable profile (IProfileBase, the only one that saves), a reader over stored
	/// profile data, or the default profile. Values set on a read-only profile hold for this
	/// object only.
	/// </summary>
	public class Profile
	{
		private IProfileBase profileBase;
		private ProfileReader reader;
		/// <summary>
		/// Fetched lazily, only by reads on a profile that has neither an editable profile nor a
		/// reader.
		/// </summary>
		private DefaultProfile defaultProfile;
		/// <summary>
		/// Filled only while no editable profile is set. Because it is checked first, its entries
		/// shadow the reader's and the default profile's values.
		/// </summary>
		private Dictionary<string, object> localValues = new Dictionary<string, object>();

		/// <summary>
		/// A profile with the default values.
		/// </summary>
		public Profile()
		{
		}

		/// <summary>
		/// An editable profile.
		/// </summary>
		public Profile(IProfileBase profileBase)
		{
			this.profileBase = profileBase;
		}

		/// <summary>
		/// A read-only profile over stored profile data.
		/// </summary>
		public Profile(ProfileData data)
		{
			reader = MemberRoleProfileProvider.Instance().Profiles.Create(data);
		}

		public IProfileBase ProfileBase
		{
			get { return profileBase; }
		}

		/// <summary>
		/// True for both the reader-backed profile and the default-only profile.
		/// </summary>
		public bool IsReadOnly
		{
			get { return profileBase == null; }
		}

		/// <summary>
		/// Stores the profile; read-only profiles have nothing to store into.
		/// </summary>
		public void Save()
		{
			if (profileBase != null)
				profileBase.Save();
		}

		public object GetPropertyValue(string key)
		{
			object value;
			if (localValues.TryGetValue(key, out value))
				return value;
			if (profileBase != null)
				return profileBase.GetPropertyValue(key);
			if (reader != null)
				return reader.GetPropertyValue(key);

			// The default profile is cached after the first fetch. If the provider returns null,
			// every later call asks again and yields null.
			if (defaultProfile == null)
				defaultProfile = MemberRoleProfileProvider.Instance().Profiles.GetDefaultProfile();
			return defaultProfile != null ? defaultProfile.GetPropertyValue(key) : null;
		}

		public void SetPropertyValue(string key, object value)
		{
			if (profileBase != null)
				profileBase.SetPropertyValue(key, value);
			else
				localValues[key] = value;
		}

		private string GetString(string key)
		{
			object value = GetPropertyValue(key);
			// A null value becomes an empty string, so the string properties never return null.
			// The invariant culture makes numbers and dates render the same whatever the thread
			// culture is.
			return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private T GetValue<T>(string key, T defaultValue)
		{
			object value = GetPropertyValue(key);
			// An empty string counts as missing. For example, a stored "" for "fontsize" gives the
			// default 0 and does not throw.
			if (value == null || (value is string && (string)value == string.Empty))
				return defaultValue;
			try
			{
				// Enum names are parsed case-insensitively. Numbers are mapped with ToObject. An
				// unknown name throws ArgumentException, which is caught below and yields the
				// default.
				if (typeof(T).IsEnum)
					return value is string ? (T)Enum.Parse(typeof(T), (string)value, true) : (T)Enum.ToObject(typeof(T), value);
				// For example, a stored "5" for "fontsize" gives 5, while "abc" throws
				// FormatException and so gives 0.
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return defaultValue;
			}
			catch (InvalidCastException)
			{
				return defaultValue;
			}
			catch (ArgumentException)
			{
				return defaultValue;
			}
		}

		public string CommonName { get { return GetString("commonName"); } set { SetPropertyValue("commonName", value); } }

		public string PublicEmail { get { return GetString("publicEmail"); } set { SetPropertyValue("publicEmail", value); } }

		public string WebAddress { get { return GetString("webAddress"); } set { SetPropertyValue("webAddress", value); } }

		public string WebLog { get { return GetString("webLog"); } set { SetPropertyValue("webLog", value); } }

		public string WebGallery { get { return GetString("webGallery"); } set { SetPropertyValue("webGallery", value); } }

		public string Location { get { return GetString("location"); } set { SetPropertyValue("location", value); } }

		public string Occupation { get { return GetString("occupation"); } set { SetPropertyValue("occupation", value); } }

		public string Interests { get { return GetString("interests"); } set { SetPropertyValue("interests", value); } }

		public string Bio { get { return GetString("bio"); } set { SetPropertyValue("bio", value); } }

		public string Signature { get { return GetString("signature"); } set { SetPropertyValue("signature", value); } }

		public string SignatureFormatted { get { return GetString("signatureFormatted"); } set { SetPropertyValue("signatureFormatted", value); } }

		public string AolIM { get { return GetString("aolIM"); } set { SetPropertyValue("aolIM", value); } }

		public string MsnIM { get { return GetString("msnIM"); } set { SetPropertyValue("msnIM", value); } }

		public string YahooIM { get { return GetString("yahooIM"); } set { SetPropertyValue("yahooIM", value); } }

		public string IcqIM { get { return GetString("icqIM"); } set { SetPropertyValue("icqIM", value); } }

		public string Language { get { return GetString("language"); } set { SetPropertyValue("language", value); } }

		public string DateFormat { get { return GetString("dateFormat"); } set { SetPropertyValue("dateFormat", value); } }

		public Gender Gender { get { return GetValue("gender", Gender.NotSet); } set { SetPropertyValue("gender", value); } }

		public DateTime BirthDate { get { return GetValue("birthdate", DateTime.MinValue); } set { SetPropertyValue("birthdate", value); } }

		/// <summary>
		/// Hours from GMT; without a value of its own, the site's zone.
		/// </summary>
		public double Timezone
		{
			// The site offset is evaluated as the argument on every read, even when a stored value
			// exists, so this getter needs a current CSContext.
			get { return GetValue("timezone", (double)CSContext.Current.SiteSettings.TimezoneOffset); }
			set { SetPropertyValue("timezone", value); }
		}

		public int FontSize { get { return GetValue("fontsize", 0); } set { SetPropertyValue("fontsize", value); } }

		/// <summary>
		/// Emoticons are on unless a value says otherwise.
		/// </summary>
		public bool EnableEmoticons { get { return GetValue("enableEmoticons", true); } set { SetPropertyValue("enableEmoticons", value); } }

		public bool EnablePostPreviewPopup { get { return GetValue("enablePostPreviewPopup", false); } set { SetPropertyValue("enablePostPreviewPopup", value); } }
	}
}
