/*
 * Turns the backend's spam filters into a one-column DataView for a list control, calling the
 * backend again on each GetData.
 */
namespace Minonex.Services.mail 
{
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Minonex.Lib;
	using Minonex.CP.Lib;
	using Minonex.CP.Lib.Pages;
	using Minonex.CP.Lib.Validation;
	using Minonex.Lib.Core;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.UI.FormTable;
	
	public class SpamFilterListData : DataSource 
	{
		private mailVSCBackend _backend;

		public SpamFilterListData (mailVSCBackend backend)
		{
			_backend = backend;			
		}  

		protected override DataView GetData()
		{
			SpamFilter[] sf = _backend.GetSpamFilterList();

			DataTable dt = new DataTable("Fliplist Data Table");
			dt.Columns.Add (new DataColumn ("SpamFilter", typeof(string)));

			// Unlike the distribution-list data, no entry is skipped, so an empty address still
			// produces a row.
			for (int i=0; i < sf.Length; i++)
			{
				DataRow dr = dt.NewRow();
				dr["SpamFilter"] = sf[i].SpamFilterAddress;
				dt.Rows.Add(dr);
			}
			return dt.DefaultView;
		}
	}
}
