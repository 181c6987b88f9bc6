/*
 * Carries a set of audit records alongside a total count that the caller sets separately.
 */
using System.Collections;

namespace CommunityServer.Components
{
    public class AuditSet
    {
        private ArrayList records = new ArrayList();
        private int totalRecords = 0;

        public int TotalRecords
        {
            get { return totalRecords; }
            set { totalRecords = value; }
        }


        public ArrayList Records
        {
            get { return records; }
        }

        public bool HasResults
        {
            get
            {
                // Checks the records held here, not TotalRecords, so it can be false while the
                // total is nonzero.
                if (records.Count > 0)
                    return true;

                return false;
            }
        }
    }
}
