/*
 * Holds one named view type with a display label and a default flag. The label comes from a
 * resource file when a resource name is given, and otherwise from the literal text passed to the
 * constructor. Values cannot be changed after construction.
 */
using System;
using System.Text;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
    public class MediaGalleryViewType
    {
		private string _name = null;
		private string _text = null;
		private string _resourceName = null;
		private string _resourceFile = null;
		private bool   _isDefault = false;

		public MediaGalleryViewType(string name, string text, string resourceName, string resourceFile, bool isDefault)
		{
			_name = name;
			_text = text;
			_resourceName = resourceName;
			_resourceFile = resourceFile;
			_isDefault = isDefault;
		}

		/// <summary>
		/// Gets the view type name.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the view type text.
		/// </summary>
		public string Text
		{
			get 
			{ 
				// A null or empty resource name falls back to the literal text, so either source
				// can be left unset.
				if (!String.IsNullOrEmpty(_resourceName))
				{
					return ResourceManager.GetString(_resourceName, _resourceFile);
				}

				return _text; 
			}
		}

		public bool IsDefault
		{
			get { return _isDefault; }
		}
    }
}
