namespace CommunityServer.Reporting
{
	/// <summary>
	/// One visiting IP address with its visit count, for the user activity report
	/// (ReportingSqlDataProvider.GetUserActivityResults).
	/// </summary>
	public class UserActivityResult
	{
		private string ip;
		public string IP
		{
			get{return ip;}
			set{ip=value;}
		}

		private int dayVisits = 0;
		public int DayVisits
		{
			get{return dayVisits;}
			set{dayVisits=value;}
		}
	}
}
