/*
 * Reads package records from the site's Packages.Config XML and answers lookups by name. Each call
 * loads and parses the file again. GetPackage and IsPackageInstalled build on GetAllPackages and
 * add a licence check for two names.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Configuration;
using static Valbeto.Registration.Licensing;

namespace CommunityServer.Configuration
{
	public static class PackagesConfiguration
	{
		public static List<Package> GetAllPackages()
		{
			List<Package> _packages = new List<Package>();

			XmlDocument xdoc = new XmlDocument();
			xdoc.XmlResolver = null;

			xdoc.Load(CSContext.Current.MapPath("~/Packages.Config"));


			// Loop through each package and store the name
			foreach (XmlNode node in xdoc.SelectNodes("Packages/Package"))
			{
				Package package = new Package();
				package.Id = (node.Attributes["Id"] != null) ? node.Attributes["Id"].Value : null;
				package.Name = (node.Attributes["Name"] != null) ? node.Attributes["Name"].Value : null;
				package.Version = (node.Attributes["Version"] != null) ? node.Attributes["Version"].Value : null;

				// A missing DateInstalled attribute and text that does not parse as a date both
				// land in the catch, which leaves DateInstalled null.
				try
				{
					package.DateInstalled = Convert.ToDateTime(node.Attributes["DateInstalled"].Value);
				}
				catch (Exception)
				{
					package.DateInstalled = null;
				}

				_packages.Add(package);

			}
			return _packages;
		}

		public static Package GetPackage(string name)
		{
			List<Package> _packages = GetAllPackages();

			// The switch ignores case, but the Find below matches Name exactly. When the licence
			// check fails, null is returned even if the package is listed.
			switch (name.ToUpper())
			{
				case "EVOLUTION":
				case "LDAP":
					if (!Evolution.IsLicensed) return null;
					break;
			}

			return _packages.Find(delegate(Package p) { return p.Name == name; });

		}

		public static bool IsPackageInstalled(string name)
		{
			Package package = GetPackage(name);

			return (package == null) ? false : true;
		}
	}
}
