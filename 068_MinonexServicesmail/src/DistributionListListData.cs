/*
 * Turns the backend's distribution lists into a one-column DataView for a list control. The
 * backend is called again each time GetData runs, so the view reflects its current state.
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
	
	public class DistributionListListData : DataSource 
	{
		private mailVSCBackend _backend;

		public DistributionListListData (mailVSCBackend backend)
		{
			_backend = backend;			
		}  

		protected override DataView GetData()
		{
			DistributionList[] distribution = _backend.GetDistributionListList();

			DataTable dt = new DataTable("Fliplist Data Table");
			dt.Columns.Add (new DataColumn ("DistributionList", typeof(string)));

			for (int i=0; i < distribution.Length; i++)
			{
				DataRow dr = dt.NewRow();
				// Entries with an empty name are skipped. The row from NewRow is then just
				// dropped, so the table holds only named lists.
				if (distribution[i].DistributionListName !="")
				{
					dr["DistributionList"] = distribution[i].DistributionListName;
					dt.Rows.Add(dr);
				}
			}
			return dt.DefaultView;
		}
	}
}
