/*
 * Describes one configuration option of a power tool, parsed from an option element of the dsp
 * XML. Flags and Required come from attributes of the option element. Title and help text come
 * from child elements. Type-specific settings go into the Properties table. Only the SingleInput
 * form is parsed so far, storing password as a bool and prefix, suffix, default and currentValue
 * as strings. Value and the indexer read those stored properties.
 */
using System;
using System.Xml;
using System.Collections;

namespace Minonex.Services.PowerTools
{
	[Serializable]
	public enum PowerToolOptionType
	{
		None,
		Boolean,
		ExclusiveSelect,
		MultiSelect,
		SingleInput,
		MultiInput,
		Label
	};

	[Serializable]
	public class PowerToolOption
	{
		public string															Name;
		public bool																Install;
		public bool																Reconfigure;
		public bool																Upgrade;
		public bool																InSummary;
		public bool																Hidden;
		public bool																ReadOnly;
		public bool																Localize;
		public bool																InSchema;
		public string															Required;
		public string															Title;
		public string															HelpMsg;
		public PowerToolOptionType												Type;
		public IDictionary														Properties;

		/// <summary>
		/// Because of the as cast, a missing key or a non-string value such as the boolean password
		/// entry yields null.
		/// </summary>
		public string this [string key]
		{
			get { return Properties[key] as string; }
		}

		// this me be correct only for certain PowerToolOptionTypes
		public bool GetBoolProperty(string key) 
		{
			// Unboxing throws NullReferenceException for a missing key and InvalidCastException
			// for a non-bool value; only password is stored as a bool.
			return (bool)Properties[key];
		}

		// this me be correct only for certain PowerToolOptionTypes
		public string Value
		{
			get 
			{ 
				// This is a switch statement since I expect more cases to be added when we 
				// support other types of options.

				switch (Type)
				{
				// Only SingleInput yields a value, its default element text; every other type
				// gives an empty string.
				case PowerToolOptionType.SingleInput:
					return this["default"];
				}
				return "";
			}
		}

		/// <summary>
		/// The boolean flags start false and Required starts null until Parse runs.
		/// </summary>
		public PowerToolOption() 
			: base()
		{
			Name		= "";
			Title		= "";
			HelpMsg		= "";
			Type		= PowerToolOptionType.None;
			Properties	= new Hashtable();
		}

		public PowerToolOption(XmlNode option)
			: this()
		{
			Parse( option );
		}

		public PowerToolOption(PowerToolOption p)
		{
			Name = p.Name;
			Install = p.Install;
			Reconfigure = p.Reconfigure;
			Upgrade = p.Upgrade;
			InSummary = p.InSummary;
			Hidden = p.Hidden;
			ReadOnly = p.ReadOnly;
			Localize = p.Localize;
			InSchema = p.InSchema;
			Required = p.Required;
			Title = p.Title;
			HelpMsg = p.HelpMsg;
			Type = p.Type;
			// Properties gets a new Hashtable with the same entries, so adding or replacing
			// entries in one option's table leaves the other's unchanged.
			Properties = new Hashtable(p.Properties);
		}

		public void Parse( XmlNode option )
		{
			Name					= GetXmlAttributeStringValue( option, "name"									);
			// When an attribute is absent, install, upgrade and localize default to true and the
			// other flags to false.
			Install					= GetXmlAttributeBoolValue( option, "install", true								);
			Reconfigure				= GetXmlAttributeBoolValue( option, "reconfigure", false						);	
			Upgrade					= GetXmlAttributeBoolValue( option, "upgrade", true								);
			InSummary				= GetXmlAttributeBoolValue( option, "insummary", false							);
			Hidden					= GetXmlAttributeBoolValue( option, "hidden", false								);
			ReadOnly				= GetXmlAttributeBoolValue( option, "readonly", false							);
			Localize				= GetXmlAttributeBoolValue( option, "localize", true							);
			InSchema				= GetXmlAttributeBoolValue( option, "inschema", false							);
			Required				= GetXmlAttributeStringValue( option, "required"								);
			Title					= GetXmlElementStringValue( option, "title"										);
			HelpMsg					= GetXmlElementStringValue( option, "helpmsg"									);

			// Only a SingleInput child is recognised. Without one, Type is left as it was (None
			// after construction).
			ParseSingleInput( option );
		}

		public bool ParseSingleInput(XmlNode option)
		{
			XmlNode optionTypeNode					= option.SelectSingleNode( "SingleInput" );
			if( null != optionTypeNode)				
			{
				Type								= PowerToolOptionType.SingleInput;
				Properties["password"]				= GetXmlAttributeBoolValue( optionTypeNode, "password", false );
				Properties["prefix"]				= GetXmlElementStringValue( optionTypeNode, "prefix" );
				Properties["suffix"]				= GetXmlElementStringValue( optionTypeNode, "suffix" );
				Properties["default"]				= GetXmlElementStringValue( optionTypeNode, "default" );
				Properties["currentValue"]			= GetXmlElementStringValue( optionTypeNode, "currentValue" );
				return true;
			}

			return false;
		}

		public static string GetXmlAttributeStringValue( XmlNode node, string attrname )
		{
			XmlAttribute attr = node.Attributes[attrname];
			if ( null == attr )
				return "";
			return attr.Value;
		}

		public static bool GetXmlAttributeBoolValue(XmlNode node, string attrname, bool defaultValue)
		{
			XmlAttribute attr = node.Attributes[attrname];
			if ( null == attr )
				return defaultValue;
			// Only the exact text "1" is true, so "true" gives false even where the
			// missing-attribute default is true.
			return attr.Value == "1";
		}

		private static string GetXmlElementStringValue( XmlNode root, string tagname )
		{
			XmlNode node2 = root.SelectSingleNode( tagname );
			if ( null == node2 )
			{
				return "";
			}
			// Gives an empty string when the child is absent, otherwise its InnerText including
			// nested text.
			return node2.InnerText;
		}
	}
}
