namespace CommunityServer.Components
{
	#region Class Visitor
	/// <summary>
	/// This class handle a Visitor
	/// </summary>
	public class Visitor
	{

		/// <summary>
		/// Starts at zero; AddCount raises it by one per counted request, so an address hit three
		/// times reads 3.
		/// </summary>
		private int _pageHitCount;
		private string _IP;
		
		/// <summary>Default constructor.</summary> 
		public Visitor()
		{
		}
		
		/// <summary>Constructor that takes parameters</summary>
		public Visitor(string IP)
		{
			// The address string is also the key this visitor is stored under.
			IPAddy = IP;
		}
		

		#region Public Properties

		public int PageHitCount
		{
			get{return _pageHitCount;}
			set{ _pageHitCount = value;}
		}

		public string IPAddy		 
		{
			get{return _IP;}
			set{ _IP = value;}
		}


		#endregion //Public Properties
	}
	#endregion // Class Visitor
}
