/*
 * Builds one flat dictionary from the attributes of every menu element in a configuration section,
 * skipping menus whose project attribute names a project other than the current one.
 */
namespace Minonex.CP.Configuration {
	using System;
	using System.Configuration;
	using System.Collections;
	using System.Xml;
	using Minonex.CP.Lib;

	public class PageFormatConfigHandler : IConfigurationSectionHandler {
		public object Create(object parent, object configContext, XmlNode section) {
			Hashtable models = new Hashtable();
			XmlElement cfg = (XmlElement)section;
			XmlNodeList nodes = cfg.SelectNodes("menu");
			foreach (XmlNode menu in nodes) {
				Hashtable data = new Hashtable();
				foreach (XmlAttribute a in menu.Attributes)
					data[a.Name] = a.Value.ToString();

				if (data.Contains("project")) {
					string project = data["project"] as string;
					if(project != Globals.ProjectName) {
						continue;
					}
				}
				foreach (DictionaryEntry de in data) {
					// Attributes of all kept menus merge into one table, and Hashtable.Add throws
					// if a later menu repeats a key that is already in it.
					models.Add(de.Key, de.Value);
				}
			}
			return (IDictionary) models;
		}
	}
}
