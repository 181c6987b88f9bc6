/*
 * Holds activity figures for one section: its id, application key and name, with thread, reply and
 * user counts. The fields have no initializers, so unset counts read 0 and unset strings read
 * null.
 */
namespace CommunityServer.Reporting
{
	public class SectionActivityResult
	{
		#region Constructors
		public SectionActivityResult()
		{
		}
		#endregion
		
		#region private variables
		private int sectionID;
		private string applicationKey;
		private string name;
		private int threads;
		private int replies;
		private int users;
		#endregion
		
		#region Public Properties
		public int SectionID
		{
			get{return sectionID;}
			set{sectionID=value;}
		}
		
		public string ApplicationKey
		{
			get{return applicationKey;}
			set{applicationKey=value;}
		}
		
		public string Name
		{
			get{return name;}
			set{name=value;}
		}
		
		public int Threads
		{
			get{return threads;}
			set{threads=value;}
		}
		
		public int Replies
		{
			get{return replies;}
			set{replies=value;}
		}
		
		public int Users
		{
			get{return users;}
			set{users=value;}
		}
		#endregion
	}
}
