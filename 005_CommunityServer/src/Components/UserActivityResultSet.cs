/*
 * Holds activity records in an ArrayList along with a total count that is set separately.
 * HasResults looks only at the records list, never at TotalRecords.
 */
using System.Collections;


namespace CommunityServer.Components
{
    public class UserActivityResultSet
    {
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
            get { return (this.records.Count > 0) ? true : false ; }
        }

        private ArrayList records = new ArrayList();
        private int totalRecords = 0;
    }
}
