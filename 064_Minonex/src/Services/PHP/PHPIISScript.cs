/*
 * Manages PHP script mappings in the IIS metabase for one site's ROOT. IISMapping holds one
 * extension-and-binary pair and writes or removes it in the site's ScriptMaps list.
 * PHPRemoteService keeps an array of these pairs, with slot 0 reserved for ".php" and the
 * remaining slots loaded from the registry. AddPHP and DeletePHP with a PhpType first rebuild slot
 * 0 from the installed PHP files, then apply every slot to the given site number. The service can
 * be called in-process or through remoting, because it derives from MarshalByRefObject.
 */
using System;
using System.DirectoryServices;
using Minonex.Remoting.PHP;

namespace Minonex.Services.PHP
{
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

		public IISMapping( string mapPath, string ext )
		{
			mPathToBinary = mapPath;
			mExtension = ext;
		}
		
		/// <summary>
		/// Uses a colon as the separator, whereas ToString uses a comma in the same position as
		/// ScriptMaps entries.
		/// </summary>
		public string GetMapping()
		{
			return mExtension + ":" + mPathToBinary;
		}

		/// <summary>
		/// The DirectoryEntry and property access run outside the try, so metabase lookup errors
		/// reach the caller as exceptions; only CommitChanges failures become a false return with
		/// the exception text in result.
		/// </summary>
		public bool Add( int id, out string result )
		{
			bool retValue;

			string WebServer = "IIS://localhost/w3svc/" + id.ToString() + "/ROOT";
			DirectoryEntry newDir = new DirectoryEntry(WebServer);

			PropertyValueCollection pvc = newDir.Properties["ScriptMaps"];
			bool Found = false;
			// Any existing entry for the extension is replaced whole, so its previous flags and
			// verb list are overwritten with 5 and the fixed verb list.
			string NewValue = mExtension + "," + mPathToBinary + ",5,OPTIONS,GET,HEAD,POST,PUT,DELETE,TRACE";
			for (int i=0; i<pvc.Count; i++)
			{	
				char[] sep = {','};
				// Splitting with a limit of 2 separates only the extension: for
				// ".php,C:\a.dll,5,GET", parts[0] is ".php" and the rest stays in parts[1].
				string[] parts = pvc[i].ToString().Split(sep,2);
				if (parts[0] == mExtension)
				{
					Found = true;
					pvc[i] = NewValue;
					break;
				}
			}

			if (!Found)
			{
				pvc.Add(NewValue);
			}

			try
			{
				newDir.CommitChanges();
				result = "Added " + mExtension;
				retValue = true;
			}
			catch (Exception Ex)
			{
				result = Ex.Message;
				retValue = false;
			}
			
			
			return retValue;
			
		}

		/// <summary>
		/// The match is by extension only, so the binary path held in this object does not affect
		/// which entry is removed. If no entry matches, nothing is committed and the method returns
		/// true with an empty result; only the first matching entry is removed.
		/// </summary>
		public bool Delete( int id, out string result )
		{
			bool retValue = true;

			result = "";
			
			// Remove the "VALUE" string from the ScriptMaps metabase for future use
			string WebServer = "IIS://localhost/w3svc/" + id.ToString() + "/ROOT";
			DirectoryEntry newDir = new DirectoryEntry(WebServer);

			PropertyValueCollection pvc = newDir.Properties["ScriptMaps"];
			int indexOfValue = -1;
			for (int i=0; i<pvc.Count; i++)
			{	
				char[] sep = {','};
				string[] parts = pvc[i].ToString().Split(sep,2);
				if (parts[0] == mExtension)
				{
					indexOfValue = i;
					break;
				}
			}

			if (indexOfValue >= 0)
			{
				try
				{
					pvc.RemoveAt(indexOfValue);
					newDir.CommitChanges();
					result = String.Format( _("MSGID_WVH_D8FF87"), mExtension );
					retValue = true;
				}
				catch (Exception Ex)
				{
					result = Ex.Message;
					retValue = false;
				}
			}

			return retValue;
			
		}

		/// <summary>
		/// Returns the message id unchanged, so the Format call above formats the id string itself.
		/// </summary>
		public static String _(System.String s)
		{
			return s;
		}

	}

	public class PHPRemoteService : System.MarshalByRefObject, PHPInterface
	{
		/// <summary>
		/// Slot 0 is the ".php" mapping; it stays null from construction until a PhpType overload
		/// of AddPHP or DeletePHP assigns it.
		/// </summary>
		IISMapping[] mPHP;

		/// <summary>
		/// Example: registry keys ".php", ".php3" and ".phtml" give a count of 2 and an array of
		/// length 3, with ".php3" and ".phtml" in slots 1 and 2 in Hashtable order. The registry's
		/// ".php" entry is skipped because slot 0 is built from PhpType.
		/// </summary>
		public PHPRemoteService()
		{
			mPHP = new IISMapping[0];
			System.Collections.Hashtable mSetting = MyRegistry.ReadMappings("php");

			if( mSetting == null || mSetting.Count < 1 )
			{
				mPHP = new IISMapping[1];
			}
			else
			{
				mPHP = new IISMapping[ GetRegistryMappingCount(mSetting) + 1 ];
				int i=1;
				foreach (string str in mSetting.Keys)
				{
					if( str != ".php" )
						mPHP[i++] = new IISMapping( mSetting[str].ToString(), str );
				}
			}
		}

		/// <summary>
		/// Must use the same ".php" filter as the constructor loop so that the array has exactly
		/// one free slot at index 0.
		/// </summary>
		private int GetRegistryMappingCount( System.Collections.Hashtable mHT)
		{
		  int cnt = 0;
		  foreach (string str in mHT.Keys)
		  {
		    if( str != ".php" )
		      cnt++;
		  }
		  return cnt;
		}
		
		/// <summary>
		/// PhpType 0 selects the CGI executable and any other value selects the ISAPI DLL. The PHP
		/// major version picks between php.exe/php4isapi.dll (version 4) and
		/// php-cgi.exe/php5isapi.dll (any other version).
		/// </summary>
		public PHPMapping AddPHP( int id, int PhpType )
		{
			if( PHPversion() == 4 )
			{
				if(PhpType == 0)
				{
					mPHP[0] = new IISMapping( System.Environment.GetEnvironmentVariable("SystemRoot") + "\\System32\\inetsrv\\php\\php.exe", ".php" );
				}
				else
				{
					mPHP[0] = new IISMapping( System.Environment.GetEnvironmentVariable("SystemRoot") + "\\System32\\inetsrv\\php\\sapi\\php4isapi.dll", ".php" );
				}
			}
			else
			{
				if(PhpType == 0)
				{
					mPHP[0] = new IISMapping( System.Environment.GetEnvironmentVariable("SystemRoot") + "\\System32\\inetsrv\\php\\php-cgi.exe", ".php" );
				}
				else
				{
					mPHP[0] = new IISMapping( System.Environment.GetEnvironmentVariable("SystemRoot") + "\\System32\\inetsrv\\php\\php5isapi.dll", ".php" );
				}
			}

			PHPMapping mPM = AddPHP(id);

			return mPM;
		}


		public int PHPversion()
		{
			// FileVersionInfo.GetVersionInfo throws FileNotFoundException when php.exe is not in
			// this folder, so AddPHP fails before any mapping is written.
			string mPHP_HOME = Environment.SystemDirectory + "\\inetsrv\\php";
			System.Diagnostics.FileVersionInfo objFV;
			objFV = System.Diagnostics.FileVersionInfo.GetVersionInfo(mPHP_HOME + "\\php.exe");
			return objFV.FileMajorPart;
		}

		/// <summary>
		/// Every slot is attempted even after a failure, and Message[i] records each slot's
		/// outcome. Number is 0 only when all Add calls return true; an exception thrown by Add
		/// ends the loop and propagates.
		/// </summary>
		public PHPMapping AddPHP( int id )
		{
			PHPMapping mPM = new PHPMapping();
			bool mRetVal = true;

			// check for null or empty. in case of no mapping return error.
			if( mPHP == null || mPHP.Length == 0 )
			{
				mPM.Number = -1;
				mPM.Message = new String[]{"Error: No mapping for PHP defined"};
				return mPM;
			}

			mPM.Message = new String[mPHP.Length];
			string msg;

			mRetVal = true;

			for( int i = 0; i < mPHP.Length; i++)
			{
				if (!mPHP[i].Add(id, out msg))
				{
					mRetVal = false;
				}
				mPM.Message[i] = msg;
			}

			if (mRetVal)
			{
				mPM.Number = 0;
			}
			else
			{
				mPM.Number = -1;
			}
			return mPM;
		}

		/// <summary>
		/// Unlike AddPHP, this overload does not read the PHP version: PhpType 0 gives php.exe and
		/// any other value gives php4isapi.dll. Because Delete matches on extension alone, either
		/// path removes the ".php" entry.
		/// </summary>
		public PHPMapping DeletePHP( int id, int PhpType )
		{
				if(PhpType == 0)
				{
					mPHP[0] = new IISMapping( System.Environment.GetEnvironmentVariable("SystemRoot") + "\\System32\\inetsrv\\php\\php.exe", ".php" );
				}
				else
				{
					mPHP[0] = new IISMapping( System.Environment.GetEnvironmentVariable("SystemRoot") + "\\System32\\inetsrv\\php\\sapi\\php4isapi.dll", ".php" );
				}

			PHPMapping mPM = DeletePHP(id);

			return mPM;
		}

		/// <summary>
		/// Mirrors AddPHP(int) slot by slot. A slot with no matching entry still counts as success.
		/// </summary>
		public PHPMapping DeletePHP( int id )
		{
			PHPMapping mPM = new PHPMapping();
			bool mRetVal = true;

			// check for null or empty. in case of no mapping return error.
			if( mPHP == null || mPHP.Length == 0 )
			{
				mPM.Number = -1;
				mPM.Message = new String[]{"Error: No mapping for PHP defined"};
				return mPM;
			}

			mPM.Message = new String[mPHP.Length];
			string msg;

			mRetVal = true;

			for( int i = 0; i < mPHP.Length; i++)
			{
				if (!mPHP[i].Delete(id, out msg))
				{
					mRetVal = false;
				}
				mPM.Message[i] = msg;
			}

			if (mRetVal)
			{
				mPM.Number = 0;
			}
			else
			{
				mPM.Number = -1;
			}
			return mPM;
		}

		/// <summary>
		/// The id argument is not used; the result is each slot's "extension,path" text as
		/// currently held in memory.
		/// </summary>
		public string[] GetPHPMapping( int id )
		{
			string[] retVal = new string[mPHP.Length];
			for( int i = 0; i < retVal.Length; i++)
			{
				retVal[i] = mPHP[i].ToString();
			}
			return retVal;
		}

	}

}
