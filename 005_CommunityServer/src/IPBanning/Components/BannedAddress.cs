/*
 * Holds one banned IP address for a site settings ID, together with the date recorded. Key is the
 * address itself and ToString prints it, while subclasses may key the entry differently.
 */
using System;

namespace CommunityServer.IPBanning.Components
{
    public class BannedAddress
    {
        private int _settingsID;
		public int SettingsID
		{
			get { return _settingsID; }
			set { _settingsID = value; }
		}


        private string _Address;
        public string Address
        {
            get { return _Address; }
            set { _Address = value; }
        }


        private DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }


        /// <summary>
        /// Virtual so subclasses can identify entries by another value.
        /// </summary>
        public virtual string Key
        {
            get { return Address; }
        }


        public override string ToString()
        {
            return Address;
        }
    }
}
