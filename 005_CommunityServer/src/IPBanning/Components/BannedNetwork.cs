/*
 * Extends a banned address into a range from Address to EndAddress, identified by its BannedID
 * rather than by address.
 */
namespace CommunityServer.IPBanning.Components
{
    public class BannedNetwork : BannedAddress
    {
		int _bannedID;
		public int BannedID
		{
			get { return _bannedID; }
			set { _bannedID = value; }
		}

        string _endAddress;
        public string EndAddress
        {
            get { return _endAddress; }
            set { _endAddress = value; }
        }

        public override string Key
        {
            get { return BannedID.ToString(); }
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", base.ToString(), EndAddress);
        }
    }
}
