using System;
using System.DirectoryServices;
// using Minonex.Backend; (nothing of it is used here)
// using Minonex.EventLog; (nothing of it is used here)

namespace Minonex.Services.Perl
{
	/// <summary>
	/// Summary description for IISMapping.
	/// </summary>
	public class IISMapping
	{
		private string mPathToBinary;
		private string mExtension;

		public override string ToString()
		{
			return mExtension + "," + mPathToBinary;
		}

		public IISMapping()
		{
			mPathToBinary = "";
			mExtension = "";
		}

		public IISMapping(string mapPath, string ext)
		{
			mPathToBinary = mapPath;
			mExtension = ext;
		}

		public string GetMapping()
		{
			return mExtension + ":" + mPathToBinary;
		}

		public bool Add(int id, out string result)
		{
			bool ret;

			string IISpath = "IIS://localhost/w3svc/" + id.ToString() + "/ROOT";
			DirectoryEntry root = new DirectoryEntry(IISpath);

			bool found = false;
			PropertyValueCollection pvc = root.Properties["ScriptMaps"];
			// For extension ".pl" and path P, the entry is
			// ".pl,P,5,OPTIONS,GET,HEAD,POST,PUT,DELETE,TRACE".
			string map = mExtension + ","
				+ mPathToBinary + ",5,OPTIONS,GET,HEAD,POST,PUT,DELETE,TRACE";

			for(int i = 0; i < pvc.Count; i++)
			{
				// The split count of 2 keeps only the extension and the rest, so commas inside the
				// path don't matter; the match is an exact, case-sensitive string comparison.
				String[] val = pvc[i].ToString().Split(new char[] {','}, 2);		
				if(val[0] == mExtension)
				{
					found = true;
					// Replacing the first match in place means repeated Add calls update that
					// entry rather than appending duplicates.
					pvc[i] = map;
					break;
				}
			}
			if(!found)
			{
				pvc.Add(map);
			}

			try
			{
				root.CommitChanges();
				result = "Added " + mExtension;
				ret = true;
			}
			catch(Exception e)
			{
				result = e.Message;
				ret = false;
			}

			return ret;
		}

		public bool Delete(int id, out string result)
		{
			bool ret = true;
			// An extension that isn't present leaves ret true with a "not found" message, so
			// deleting something absent counts as success.
			result = mExtension + " not found";
			string IISpath = "IIS://localhost/w3svc/" + id.ToString() + "/ROOT";
			DirectoryEntry root = new DirectoryEntry(IISpath);
			PropertyValueCollection pvc = root.Properties["ScriptMaps"];
			int ind = -1;

			for(int i = 0; i < pvc.Count; i++)
			{
				String[] val = pvc[i].ToString().Split(new char[] {','}, 2);		
				if(val[0] == mExtension)
				{
					ind = i;
					break;
				}
			}

			if(ind >= 0)
			{
				try
				{
					pvc.RemoveAt(ind);
					root.CommitChanges();
					result = "Removed " + mExtension;
					ret = true;
				}
				catch(Exception e)
				{
					result = e.Message;
					ret = false;
				}
			}
			return ret;
		}

	}

}
