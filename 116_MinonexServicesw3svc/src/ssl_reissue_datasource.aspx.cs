/*
 * Turns a Hashtable of W3SVCSSLCertificate objects keyed by string id into a five-column table for
 * a Fliplist, holding the key id, common name, issuer and validity dates.
 */
namespace Minonex.Services.w3svc
{
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI;
	using Minonex.Lib;
	using System.Data;
	using System.Collections;
    using System.Web.UI.WebControls;

	public class SSLRecordListData : DataSource
	{
		private Hashtable _certTable;
		private W3SvcVSCBackend _backend;
		public SSLRecordListData(W3SvcVSCBackend backend, Hashtable certTable)
		{
			_backend = backend;
			_certTable = certTable;
		}
		
		protected override DataView GetData()
		{
			DataTable dTable = new DataTable("Fliplist Data Table");
			
			DataColumn dCol;
			dCol = new DataColumn("KeyId", typeof(string));
			dTable.Columns.Add(dCol);
			dCol = new DataColumn("CommonName", typeof(string));
			dTable.Columns.Add(dCol);
			dCol = new DataColumn("Issuer", typeof(string));
			dTable.Columns.Add(dCol);
			dCol = new DataColumn("ValidFrom", typeof(string));
			dTable.Columns.Add(dCol);
			dCol = new DataColumn("ValidTill", typeof(string));
			dTable.Columns.Add(dCol);

			// The table holds the whole set rather than one page. Rows follow Hashtable
			// enumeration order, not insertion order, and every value must be a
			// W3SVCSSLCertificate or the cast throws.
			foreach (string id in _certTable.Keys)
			{
				W3SVCSSLCertificate cert = (W3SVCSSLCertificate)_certTable[id];

				DataRow drow = dTable.NewRow();			
				drow["KeyId"] = id;
				drow["CommonName"] = cert.CommonName;
				drow["Issuer"] = cert.Issuer;
				drow["ValidFrom"] = cert.ValidFrom;
				drow["ValidTill"] = cert.ValidTill;
				dTable.Rows.Add(drow);					
			}
			            
			return dTable.DefaultView;
		}
	}
}
