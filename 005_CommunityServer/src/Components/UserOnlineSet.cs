/*
 * Pairs a list of online users with a total record count supplied separately from that list.
 */
using System.Collections.Generic;

namespace CommunityServer.Components
{
  public class UserOnlineSet
  {
		private int totalRecords;
    private List<UserOnline> users = new List<UserOnline>();

    public UserOnlineSet(List<UserOnline> usersOnline, int totalRecords)
    {
			users = usersOnline;
	    this.totalRecords = totalRecords;
    }

		public int TotalRecords
		{
			get { return totalRecords; }
			set { totalRecords = value; }
		}

		public List<UserOnline> UsersOnline
    {
      get { return users; }
    }

    public bool HasResults
    {
      get
      {
        // HasResults looks only at the list, not at TotalRecords, so a zero total with users still
        // gives true.
        if(users.Count > 0)
          return true;
        else
          return false;
      }
    }

  }
}
