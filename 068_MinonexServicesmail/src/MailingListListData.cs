/*
 * Turns the backend's mailing lists into a one-column DataView whose "MailingList" column is the
 * field the list control binds to and keys its actions on.
 */
using Minonex.Lib;
using System.Data;

namespace Minonex.Services.mail
{
    public class MailingListListData : DataSource
    {
		mailVSCBackend _backend;

		public MailingListListData( mailVSCBackend backend )
		{
			_backend = backend;
		}

        protected override DataView GetData()
		{
			MailingList[] mailingLists = _backend.GetMailingListList();
			DataTable table = new DataTable("Fliplist Data Table");
			table.Columns.Add(new DataColumn("MailingList", typeof( string )));

			// One row per list in backend order; an empty array yields an empty view.
			for( int i=0; i<mailingLists.Length; i++ )
			{
				DataRow newrow = table.NewRow();
				newrow["MailingList"] = mailingLists[i].MailingListName;

				table.Rows.Add(newrow);
			}
			return table.DefaultView;
		}

    }
}
