/*
 * Maps each WrappedControlTag value to the HTML element name written for it, using a dictionary
 * filled once by the static constructor. A lookup of a value absent from the map throws rather
 * than falling back to a default element. Every mapped name is a lowercase tag name ready to be
 * written directly into markup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;

namespace CommunityServer.Controls
{
	public static class WrappedControlTagHelper
	{
		static WrappedControlTagHelper()
		{
			// Runs once, before the first use of the class. Entries are added only here, so the
			// mapping is fixed afterwards.
			WrappedControlTagHelper.tags = new Dictionary<WrappedControlTag, string>();
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Acronym, "acronym");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.B, "b");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Blockquote, "blockquote");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Caption, "caption");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Center, "center");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Dd, "dd");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Div, "div");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Dl, "dl");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Dt, "dt");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Em, "em");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.H1, "h1");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.H2, "h2");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.H3, "h3");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.H4, "h4");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.H5, "h5");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.H6, "h6");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.I, "i");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Li, "li");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Ol, "ol");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.P, "p");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Span, "span");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Small, "small");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Strike, "strike");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Strong, "strong");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Sub, "sub");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Sup, "sup");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.U, "u");
			// Unknown renders as a span, the same as Span, so two enum values share one element
			// name.
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Unknown, "span");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Td, "td");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Th, "th");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Ul, "ul");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Fieldset, "fieldset");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Label, "label");
			WrappedControlTagHelper.tags.Add(WrappedControlTag.Legend, "legend");
		}

		/// <summary>
		/// Returns the element name for a tag; for example H2 gives "h2" and Fieldset gives
		/// "fieldset".
		/// </summary>
		public static string GetRenderedTagName(WrappedControlTag tag)
		{
			// Checked first, so a value outside the map, such as an integer cast to the enum,
			// raises InvalidEnumArgumentException rather than the dictionary's
			// KeyNotFoundException.
			if (!WrappedControlTagHelper.tags.ContainsKey(tag))
			{
				throw new InvalidEnumArgumentException("WrappedControlTag does not exist");
			}
			return WrappedControlTagHelper.tags[tag];
		}

		/// <summary>
		/// Keyed by enum value; Add rejects duplicate keys, so each listed value appears exactly
		/// once.
		/// </summary>
		private static Dictionary<WrappedControlTag, string> tags;
	}
}
