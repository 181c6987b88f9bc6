// Stand-in for the SOAP client of the SharePoint integration's web service (CommunityServer.Wss.WebServices
// .SharePointServices): uploads a document to a SharePoint list and reads a list item back, by SOAP calls.
using System.Web.Services;
using System.Web.Services.Protocols;

namespace CommunityServer.Wss.WebServices.SharePointServices
{
	[WebServiceBinding(Name = "CommunityServerSoap", Namespace = "http://tempuri.org/")]
	public class CommunityServer : SoapHttpClientProtocol
	{
		[SoapDocumentMethod("http://tempuri.org/UploadDocumentAndReturnItem")]
		public SharePointListItem UploadDocumentAndReturnItem(string title, byte[] contents, string listId, string email)
		{
			return (SharePointListItem)Invoke("UploadDocumentAndReturnItem", new object[] { title, contents, listId, email })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetItem")]
		public SharePointListItem GetItem(string listId, int id)
		{
			return (SharePointListItem)Invoke("GetItem", new object[] { listId, id })[0];
		}
	}

	public class SharePointListItem
	{
		public int Id;
		public string ListId;
		public string CommunityServerFileUrl;
	}
}
