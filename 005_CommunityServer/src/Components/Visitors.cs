/*
 * Counts page hits per client address in one static table. AddCount creates a Visitor on an
 * address's first hit and increments it after that. SaveQueue takes the table's contents and sends
 * them to the data provider, so each save covers only hits since the previous one.
 */
namespace CommunityServer.Components
{
	using System.Web;
	using System.Collections;

	/// <summary>
	/// Singleton that handles Visitor counter.
	/// </summary>
	public sealed class Visitors
	{
		static readonly Visitors instance;
		static Hashtable visitorList;
		
		static Visitors()
		{
			instance = new Visitors();
			visitorList = new Hashtable();
		}

		Visitors()
		{
		}

		public static Visitors Instance
		{
			get
			{
				return instance;
			}
		}
		
		
		/// <summary>
		/// Add Visitor counter
		/// </summary>
		public void AddCount(string IP)
		{
			
			Visitor v = (Visitor) visitorList[IP];
			
			if(v == null)
			{
				v = new Visitor(IP);
				visitorList.Add(IP, v);
			}

			v.PageHitCount +=1;
						
		}
		
		
		private Hashtable ReQueue()
		{
			Hashtable ht = null;

			// The copy is taken before Clear, so the provider gets a snapshot while new hits start
			// an empty table.
			ht =new Hashtable(visitorList);
			visitorList.Clear();
			return ht;
		}

		
		public void SaveQueue()
		{
			Hashtable vts = ReQueue();
			CommonDataProvider rdp = CommonDataProvider.Instance();
			rdp.SaveVisitorsList(vts);
		}

	}
}
