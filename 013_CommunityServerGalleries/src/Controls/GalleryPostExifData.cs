/*
 * Exposes a single metadata Tag to templated controls. The "name" and "value" properties map to
 * the tag's name and description, and every other property falls through to the base class. When
 * no Tag has been assigned, the DataSource getter finds the current one through
 * GalleryControlUtility and keeps it in a field.
 */
using System;
using System.Web.UI.WebControls;
using Valbeto.CommunityServer.MetadataExtractor;
using Tag = Valbeto.CommunityServer.MetadataExtractor.Tag;
using CommunityServer.Controls;
using CommunityServer.Components;


namespace CommunityServer.Galleries.Controls
{
	public class GalleryPostExifData : ObjectDataBase
	{
		Tag _tag;

		protected override System.Web.UI.WebControls.HyperLink GetHyperLink()
		{
			return null;
		}

		protected override object GetPropertyValue(string property)
		{
			// Matching is case-insensitive because the property name is lowered before the switch.
			if (DataSource != null && !string.IsNullOrEmpty(property))
			{
				Tag tag = (Tag)DataSource;
				switch (property.ToLower())
				{
					case "name":
						return ((Tag)DataSource).GetTagName();

					case "value":
						return ((Tag)DataSource).GetDescription();

				}
			}

			return base.GetPropertyValue(property);
		} 

		public override object DataSource
		{
			get
			{
				// The lookup runs once. If it returns null, it is tried again on the next read.
				if (_tag == null)
					_tag = GalleryControlUtility.Instance().GetCurrent<Tag>(this);

				return _tag;
			}
			set
			{
				// Anything that is not a Tag, including null, is rejected with an
				// InvalidCastException.
				if (value is Tag)
				{
					_tag = value as Tag;
				}
				else
					throw new InvalidCastException("DataSource must be a valid Tag object");
			}
		}
	}
}
