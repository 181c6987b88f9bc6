/*
 * Plain data holder for a package's name, version, string id and install date. The install date is
 * nullable, so it stays null until set.
 */
using System;
using System.Security.Policy;
using Valbeto.Components;

namespace CommunityServer.Components
{
	public class Package
	{
		private string _name;
		private string _version;
		private DateTime? _dateInstalled;
		private String _id;


		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Version
		{
			get { return _version; }
			set	{_version = value;	}
		}


		public DateTime? DateInstalled
		{
			get { return _dateInstalled; }
			set { _dateInstalled = value; }
		}

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}
	}

}
