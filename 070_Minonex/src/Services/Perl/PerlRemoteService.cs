/*
 * Applies the configured Perl extensions to IIS sites, chosen by numeric site id. The constructor
 * builds the IISMapping list once: registry mappings for "perl" if there are any, otherwise two
 * defaults derived from the Perl BinDir. AddPerl and DeletePerl run every mapping against one site
 * and collect one message per mapping in list order. Number is 0 only when every mapping succeeded
 * and -1 otherwise. Deriving from MarshalByRefObject lets callers use the object through remoting
 * by reference as well as in-process.
 */
using System;
using System.Collections;

// using Minonex.Backend; (nothing of it is used here)
// using Minonex.EventLog; (nothing of it is used here)
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Remoting.Perl;

namespace Minonex.Services.Perl
{
	/// <summary>
	/// Remote service to map perl extensions
	/// </summary>
    public class PerlRemoteService : MarshalByRefObject, PerlInterface
    {
        IISMapping[] mPerl;

        public PerlRemoteService()
        {
            Hashtable perlHash = MyRegistry.ReadMappings("perl");
            // Falls back to the defaults when the registry yields null or no entries.
            if (perlHash == null || perlHash.Count < 1)
            {
                mPerl = new IISMapping[2];
                // The ".pl" handler is the BinDir value followed by a quoted %s and a second %s.
                mPerl[0] = new IISMapping(GetPerlPath() + " \"%s\" %s", ".pl");
                // The ".plx" handler drops the last eight characters of the BinDir value and
                // appends perlis.dll.
                mPerl[1] = new IISMapping(GetPerlPath().Substring(0, GetPerlPath().Length - 8) + "perlis.dll", ".plx");
            }
            else
            {
                mPerl = new IISMapping[perlHash.Count];
                int i = 0;
                foreach (string ext in perlHash.Keys)
                {
                    // Hashtable key order is unspecified, so the order of mPerl and of the
                    // returned messages follows it.
                    mPerl[i++] = new IISMapping(perlHash[ext].ToString(), ext);
                }
            }
        }

		private static string GetPerlPath()
		{
			// A missing SOFTWARE\Perl key or BinDir value throws here, and the exception leaves
			// the constructor.
			Microsoft.Win32.RegistryKey PerlInfo = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Perl");
			string perlBinLocation = PerlInfo.GetValue("BinDir").ToString();

			perlBinLocation = perlBinLocation.PadLeft(1);
			PerlInfo.Close();
			return perlBinLocation;
		}

        /// <summary>
        /// Identity wrapper that marks user-facing strings; the text passes through unchanged.
        /// </summary>
        static public string _(string str) { return str; }

		#region PERL
		public PerlMapping AddPerl(int id)
		{
			PerlMapping ret = new PerlMapping();

			bool wasEverSuccessful = true;

			if(mPerl == null || mPerl.Length == 0)
			{
				ret.Number = -1;
				ret.Message = new string[]{_("No extensions specified for Perl")};
				return ret;
			}

			string outMsg;
			ret.Message = new string[mPerl.Length];

            wasEverSuccessful = true;
            // The loop doesn't stop at a failure, so every mapping is tried and its message is
            // recorded at the same index.
            for (int i = 0; i < mPerl.Length; i++)
            {
                if (!mPerl[i].Add(id, out outMsg))
                    wasEverSuccessful = false;

                ret.Message[i] = outMsg;
            }
            if (wasEverSuccessful)
				ret.Number = 0;
			else
				ret.Number = -1;
			return ret;
		}
	
		public PerlMapping DeletePerl(int id)
		{
			PerlMapping ret = new PerlMapping();

			bool wasEverSuccessful = true;

			if(mPerl == null || mPerl.Length == 0)
			{
				ret.Number = -1;
				ret.Message = new string[]{_("No extensions specified for Perl")};
				return ret;
			}

			string outMsg;
			ret.Message = new string[mPerl.Length];

            wasEverSuccessful = true;
            for (int i = 0; i < mPerl.Length; i++)
            {
                if (!mPerl[i].Delete(id, out outMsg))
                    wasEverSuccessful = false;

                ret.Message[i] = outMsg;
            }
            if (wasEverSuccessful)
					ret.Number = 0;
			else
				ret.Number = -1;
			return ret;
		}

		public string[] GetPerlMapping(int id)
		{
			string[] ret = new string[mPerl.Length];
			for(int i = 0; i < ret.Length; i++)
				ret[i] = mPerl[i].ToString();
			return ret;
		}
		#endregion //PERL
	}
}
