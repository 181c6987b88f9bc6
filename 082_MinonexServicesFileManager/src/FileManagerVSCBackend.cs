/*
 * Wraps the backend calls the file manager pages need and gives each page object one lazily
 * created backend. Each call invokes a named operation with no arguments, reads one field from the
 * returned dictionary, and rethrows failures as a new Exception.
 */
using System;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// Summary description for FileManagerVSCBackend.
	/// </summary>
	public class FileManagerVSCBackend : VirtualServiceComponentBackendWrapper
	{
		public FileManagerVSCBackend()
		{
		}

		public bool SetDefaultFSPermissions()
		{
			EDictionary resultStruct;
			try
			{
				resultStruct = (EDictionary) Invoke("SetDefaultDomainPermissions",null);
			}
			catch(Exception e)
			{
				throw new Exception (string.Format(_("MSGID_WVH_2DF1AC3C"),e.Message));
			}
			// Casting outside the try means a missing or non-bool "status" entry throws without
			// being wrapped.
			return (bool) resultStruct["status"];
		}

		/// <summary>
		/// Returns its argument unchanged, so the message keys below reach string.Format as they
		/// are.
		/// </summary>
		public static string _(string str)
		{
			return str;
		}

		public string GetFileManagerUrl()
		{
			string url = null;
			try
			{
				EDictionary resultStruct = (EDictionary) Invoke("GetFileManagerUrl",null);
				url=(string) resultStruct["url"];
			}
			catch(Exception e)
			{
				throw new Exception (string.Format(_("MSGID_WVH_164D7919"),e.Message));
			}
			return url;
		}		
	}

	/// <summary>
	/// Summary description for FileManagerOrgAdminPage.
	/// </summary>
	public class FileManagerOrgAdminPage : VirtualServiceComponentOrgAdminPage
	{
		private FileManagerVSCBackend _VSCBackend;
		protected virtual FileManagerVSCBackend VSCBackend
		{
			get
			{
				// Created on first access, then reused by the same page object.
				if(_VSCBackend == null)
				{
					_VSCBackend = new FileManagerVSCBackend();
				}
				return _VSCBackend;
			}
		}
	}
}
