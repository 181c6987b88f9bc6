/*
 * Describes one editor choice by name, type and whether it is the default, with an optional
 * resource name and file and a per-instance dictionary of string options. Only the constructors
 * set these values; Options is handed out by reference, so callers add entries to the same
 * dictionary.
 */
using System;
using System.Collections.Generic;
namespace CommunityServer.Components
{
	public class SelectableEditor
	{
		private string _name;
		private bool _isDefault;
		private string _type;
		private string _resourceName;
		private string _resourceFile;
		private Dictionary<string, string> _options;

		/// <summary>
		/// Leaves ResourceName and ResourceFile null.
		/// </summary>
		public SelectableEditor(string name, string type, bool isDefault)
            : this(name, type, isDefault, null, null)
		{
		}

        public SelectableEditor(string name, string type, bool isDefault, string resourceName, string resourceFile)
		{
			_name = name;
			_isDefault = isDefault;
			_type = type;
			_options = new Dictionary<string, string>();
            _resourceName = resourceName;
            _resourceFile = resourceFile;
		}

		public string Name { get { return _name; } }

		public bool IsDefault { get { return _isDefault; } }

		public string Type { get { return _type; } }

        public string ResourceName { get { return _resourceName; } }

        public string ResourceFile { get { return _resourceFile; } }

		public Dictionary<string, string> Options { get { return _options; } }
	}
}
