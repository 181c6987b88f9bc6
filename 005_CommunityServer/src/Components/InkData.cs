/*
 * Holds stored ink for a user and section as a base64 string, with helpers that test for
 * emptiness, decode it to bytes and build its full URL.
 */
using System;
using System.Xml.Serialization;
using System.Drawing.Imaging;


namespace CommunityServer.Components 
{
	public class InkData
	{
        const string undefined = "undefined";
		private int      _inkid;
        private int      _sectionid;
        private int      _userid;
		private string   _inkData;
		private DateTime _dateupdated;
		private ApplicationType _appType;

		public InkData() {	} 

        public int InkID 
		{ 
			get { return _inkid; }
			set { _inkid = value; }
		}

        public int SectionID
        {
            get { return _sectionid; }
            set { _sectionid = value; }
        }

        public int UserID 
		{ 
			get { return _userid; }
			set { _userid = value; }
		}

		public String InkString
		{ 
			get { return _inkData; }
			set { _inkData = value; }
		}

		public DateTime DateUpdated
		{ 
			get { return _dateupdated; }
			set { _dateupdated = value; }
		}

		public ApplicationType ApplicationType
		{
			get { return _appType; }
			set { _appType = value; }
		}

        /// <summary>
        /// Hack method to convert base64 string to bytes
        /// </summary>
        public byte[] GetBytes()
        {
            // Empty ink yields null rather than an empty array; any other string must be valid
            // base64 or FromBase64String throws a FormatException.
            if (this.IsEmpty)
                return null;

            byte[] buffer = System.Convert.FromBase64String(this.InkString);
            return buffer;
        }

		public bool IsEmpty
		{
			// The literal text "undefined" counts as empty, alongside null and empty strings.
			get { return (Globals.IsNullorEmpty(this.InkString) || this.InkString == undefined);}
		}


		public string Url
		{
			get {return Globals.FullPath(Globals.GetSiteUrls().Ink(this ));}
		}
	}
}
