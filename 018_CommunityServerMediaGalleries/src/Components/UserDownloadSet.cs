/*
 * Holds one result page of UserDownload entries: a list that is created empty and never replaced,
 * plus TotalRecords. TotalRecords is set separately by the caller and is not tied to the list's
 * size. HasResults checks only the list.
 */
using System.Collections;  

namespace CommunityServer.MediaGalleries.Components
{
    public class UserDownloadSet
    {
        private int totalRecords;
        private ArrayList userDownloads = new ArrayList(); 

        public int TotalRecords
        {
            get { return totalRecords; }
            set { totalRecords = value; }
        }

        public ArrayList UserDownloads
        {
            get { return userDownloads; }
        }

        public bool HasResults
        {
            get 
            {
                if(userDownloads.Count > 0)
                    return true;

                return false;
            }
        }
    }
}
