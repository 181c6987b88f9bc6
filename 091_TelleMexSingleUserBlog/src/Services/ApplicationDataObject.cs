/*
 * Gives stored objects a shared id, display name and creation and modification timestamps, and
 * fills them from either a database row or an XML node. A row is mapped by reflection, with each
 * column going to the public property of the same name, while XML uses fixed attribute names.
 * Dates read in are treated as universal time and shifted into the configured blog time zone.
 * Persist shifts them back to universal time and writes them in the sortable "s" format, so Fill
 * can parse what Persist wrote.
 */
using System;
using System.Xml.Serialization;

using TelleMex.SingleUserBlog.Common;
using System.Data;
using System.Xml;
using System.Reflection;

namespace TelleMex.SingleUserBlog.Services
{
	#region ApplicationDataObject Summary
	/// <summary>
	/// Base object for all objects whose data is stored in the database
	/// </summary>
	#endregion
	[Serializable]
	public abstract class ApplicationDataObject
	{
		#region Constructors
		public ApplicationDataObject()
		{ }
		#endregion

		#region Public Properties
		[XmlAttribute("id")]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
		[XmlAttribute("name")]
		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}
		[XmlAttribute("dateCreated")]
		public DateTime DateCreated
		{
			get { return _dateCreated; }
			set { _dateCreated = value; }
		}
		[XmlAttribute("dateModified")]
		public DateTime DateModified
		{
			get { return _dateModified; }
			set { _dateModified = value; }
		}
		public abstract string Description
		{
			get;
			set;
		}
		#endregion

		#region Protected Properties
		/// <summary>
		/// The zone is looked up on first use and cached. A failed lookup is swallowed and leaves
		/// the field null, so the lookup is retried on the next access and callers must allow for
		/// null.
		/// </summary>
		protected TimeZoneInformation TimeZoneInformation
		{
			get
			{
				if (_timeZoneInformation == null)
				{
					try
					{
						_timeZoneInformation = TimeZoneInformation.FromName(BlogConfigurationSettings.TimeZoneName);
					}
					catch
					{ }
				}

				return _timeZoneInformation;
			}
		}
		#endregion
		#region Public Methods
        /// <summary>
        /// Columns with no matching property are ignored, as are properties lacking a getter or
        /// setter. The match uses the runtime type, so subclass properties are filled too.
        /// </summary>
        public virtual void Fill(IDataReader reader)
        {
            for (int index = 0; index < reader.FieldCount; index++)
            {
                string fieldName = reader.GetName(index);
                PropertyInfo member = this.GetType().GetProperty(fieldName);

                if (member != null && member.CanRead && member.CanWrite)
                {
                    if (member.PropertyType == typeof(DateTime))
                    {
                        // A DBNull date sets MinValue, whereas a DBNull string, enum or other
                        // value leaves the property at its current value.
                        DateTime value = DateTime.MinValue;
                        if (reader[fieldName] != DBNull.Value)
                        {
                            // The date is round-tripped through its string form, then shifted from
                            // universal time into the blog zone.
                            value = DateTime.Parse(reader[fieldName].ToString());
                            value = TryConvertDate(value);
                        }

                        member.SetValue(this, value, null);
                    }
                    else if (member.PropertyType == typeof(string))
                    {
                        if (reader[fieldName] != DBNull.Value)
                        {
                            member.SetValue(this, reader[fieldName].ToString(), null);
                        }
                    }
                    else if (typeof(Enum).IsAssignableFrom(member.PropertyType))
                    {
                        if (reader[fieldName] != DBNull.Value)
                        {
                            // Enum.Parse accepts either a member name or numeric text, so the
                            // column may hold either.
                            member.SetValue(this, Enum.Parse(member.PropertyType, reader[fieldName].ToString()), null);
                        }
                    }
                    else
                    {
                        if (reader[fieldName] != DBNull.Value)
                        {
                            // The raw value is assigned as is, and SetValue throws when the
                            // column's type cannot be assigned to the property.
                            member.SetValue(this, reader[fieldName], null);
                        }
                    }
                }
            }
        }
		/// <summary>
		/// The attribute read here is "displayName", not the "name" used for XML serialization of
		/// DisplayName. All four attributes must be present, because the indexer yields null for an
		/// absent one.
		/// </summary>
		public virtual void Fill(XmlNode node)
		{
			Id = node.Attributes["id"].Value;
			DisplayName = node.Attributes["displayName"].Value;
			DateCreated = TryConvertDate(DateTime.Parse(node.Attributes["dateCreated"].Value));
			DateModified = TryConvertDate(DateTime.Parse(node.Attributes["dateModified"].Value));
		}
		/// <summary>
		/// Returns the input unchanged when no zone is available or the conversion throws.
		/// </summary>
		private DateTime TryConvertDate(DateTime utcTime)
		{
			DateTime convertedTime = utcTime;

			if (TimeZoneInformation != null)
			{
				try
				{
					convertedTime = TimeZoneInformation.FromUniversalTime(utcTime);
				}
				catch
				{ }
			}

			return convertedTime;
		}
		/// <summary>
		/// Looks up the zone afresh on each call instead of using the cached property. If the
		/// lookup or conversion throws, both dates are written unconverted.
		/// </summary>
		public virtual void Persist(XmlNode node)
		{
			XmlAttribute attribute;

			attribute = node.OwnerDocument.CreateAttribute("id");
			// Id defaults to an empty string, but assigning null to it would make this call throw.
			attribute.Value = Id.ToString();
			node.Attributes.Append(attribute);

			attribute = node.OwnerDocument.CreateAttribute("displayName");
			attribute.Value = DisplayName;
			node.Attributes.Append(attribute);

			try
			{
				TimeZoneInformation timeZone = TimeZoneInformation.FromName(BlogConfigurationSettings.TimeZoneName);
				DateTime created = timeZone.ToUniversalTime(DateCreated);
				DateTime modified = timeZone.ToUniversalTime(DateModified);

				attribute = node.OwnerDocument.CreateAttribute("dateCreated");
				attribute.Value = FormatDateTime(created);
				node.Attributes.Append(attribute);
				attribute = node.OwnerDocument.CreateAttribute("dateModified");
				attribute.Value = FormatDateTime(modified);
				node.Attributes.Append(attribute);
			}
			catch
			{
				attribute = node.OwnerDocument.CreateAttribute("dateCreated");
				attribute.Value = FormatDateTime(DateCreated);
				node.Attributes.Append(attribute);
				attribute = node.OwnerDocument.CreateAttribute("dateModified");
				attribute.Value = FormatDateTime(DateModified);
				node.Attributes.Append(attribute);
			}
		}
		#endregion
		#region Protected Methods
		protected string FormatDateTime(DateTime date)
		{
            // The "s" pattern yields yyyy-MM-ddTHH:mm:ss with no offset, which DateTime.Parse in
            // Fill reads back.
            return date.ToString("s");
		}
		#endregion

		#region Protected Properties
		protected string _id = String.Empty;
		protected string _displayName = String.Empty;
		/// <summary>
		/// MinValue marks a date that was never set or that was DBNull in the reader.
		/// </summary>
		protected DateTime _dateCreated = DateTime.MinValue;
		protected DateTime _dateModified = DateTime.MinValue;
		#endregion

		#region Member Variables
		TimeZoneInformation _timeZoneInformation;
		#endregion
	}
}
