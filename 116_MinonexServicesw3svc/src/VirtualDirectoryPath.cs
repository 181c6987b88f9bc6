/*
 * Holds a slash-separated virtual directory path as a mutable string, with the empty string
 * meaning the root. It is serializable so pages can keep it in ViewState.
 */
using System;
using System.Security.Permissions;

namespace Minonex.Services.w3svc
{
	[Serializable]
	public class VirtualDirectoryPath
	{	
		private string _path = null;
		public VirtualDirectoryPath()
		{
			_path = "";
		}
		public VirtualDirectoryPath(string path) : this()
		{
			if(null != path)
			{
				_path = path;
			}
		}

		public VirtualDirectoryPath ParentFolder
		{
			get
			{
				if(IsRoot)
				{
					throw new System.IO.DirectoryNotFoundException();
				}
				// Cuts at the last separator, so "/docs/img" gives "/docs" and "/docs" gives the
				// root "".
				int last = _path.LastIndexOf(this.Separator);
				return new VirtualDirectoryPath(_path.Substring(0, last));
			}
		}

		/// <summary>
		/// Adds a separator only when one is missing, so Append("docs") on the root "" yields
		/// "/docs" and on "/a" yields "/a/docs".
		/// </summary>
		public void Append(string relPath)
		{
			if(! _path.EndsWith(Separator))
			{	_path += Separator;		}
			_path += relPath;
		}

		public VirtualDirectoryPath Combine(string relPath)
		{
			// Works on a copy, so Combine leaves this instance unchanged while Append alters it in
			// place.
			VirtualDirectoryPath newInstance = new VirtualDirectoryPath( (string)_path.Clone());
			newInstance.Append(relPath);
			return newInstance;
		}

		public override string ToString()
		{
			return _path;
		}
		public string DisplayString
		{
			get
			{
				if(IsRoot)
				{
					return Separator;
				}
				else
				{
					return this.ToString();
				}
			}
		}
		public string UrlEncode
		{
			get
			{
				return Minonex.Lib.UI.HtmlUtil.UrlEncode(this.ToString());
			}
		}
		public bool IsRoot
		{
			get
			{
				return (_path == String.Empty);
			}
		}
		public string Separator
		{
			get
			{
				return "/";
			}
		}
	}
}
