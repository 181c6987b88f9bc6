using System;
using System.Data;
using System.Web.Services;
using System.Web.Services.Protocols;
using Minonex.Client;
using Minonex.Lib.DataBase;
using Minonex.WVH;

namespace Minonex.PEConnection
{
	/// <summary>
	/// A program's own session with the provisioning engine (network configuration tools and the
	/// like): the engine's web service with the login the program sets, and the engine calls
	/// those tools make besides the command-line ones.
	/// </summary>
	[WebServiceBinding(Name = "ProvEngineSoap", Namespace = NS)]
	public class ProvEngineConn : ProvEngineSoap
	{
		/// <summary>
		/// Sends the credentials (and the child organisation unit to act as, none for null) with
		/// every later call; with verify set the engine checks them at once and a bad login throws.
		/// </summary>
		public void SetLoginInfo(string username, string password, string childName, bool verify)
		{
			AuthInfoHeader header = new AuthInfoHeader();
			header.username = username;
			header.password = password;
			header.childName = childName == null ? "" : childName;
			AuthInfoHeaderValue = header;
			if (verify)
				VerifyLogin();
		}

		/// <summary>Drops the credentials; later calls go without them.</summary>
		public void Logout()
		{
			AuthInfoHeaderValue = null;
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSiteDataList")]
		public SiteDataList GetSiteDataList(SearchObject search)
		{
			return (SiteDataList)Invoke("GetSiteDataList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetResellerInfoList")]
		public ResellerInfoList GetResellerInfoList(SearchObject search)
		{
			return (ResellerInfoList)Invoke("GetResellerInfoList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetVirtualServiceComponent")]
		public VirtualServiceComponentInfo GetVirtualServiceComponent(VirtualServiceComponentKey key)
		{
			return (VirtualServiceComponentInfo)Invoke("GetVirtualServiceComponent", new object[] { key })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetVirtualServiceComponent")]
		public void SetVirtualServiceComponent(VirtualServiceComponentKey key, ConfigData config)
		{
			Invoke("SetVirtualServiceComponent", new object[] { key, config });
		}

		/// <summary>The database tools of a type ("" for all) that the search matches, one row each.</summary>
		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetDBToolsList")]
		public DataTable GetDBToolsList(string tooltype, SearchObject search)
		{
			return (DataTable)Invoke("GetDBToolsList", new object[] { tooltype, search })[0];
		}
	}
}
