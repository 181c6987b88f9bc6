// Stands in for IISOle.IISMimeType / IISOle.MimeMapClass of the IIS ADSI provider's interop assembly:
// one entry of a site's MimeMap (a file extension and the MIME type IIS sends for it).
namespace IISOle
{
	public interface IISMimeType
	{
		string Extension { get; set; }
		string MimeType { get; set; }
	}

	public class MimeMapClass : IISMimeType
	{
		public string Extension { get; set; }
		public string MimeType { get; set; }
	}
}
