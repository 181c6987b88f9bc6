/*
 * Stores objects on disk with BinaryFormatter and reads them back. A name that does not start with
 * a slash or backslash is placed under LocalPath. InsertIntoHashtable and RetrieveFromHashtable
 * build a keyed store on these two calls: each insert reads the whole Hashtable from the file,
 * changes one entry and writes the whole table back.
 */
using System;
using System.IO;
using System.Web;
using System.Runtime.Serialization.Formatters;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;

namespace Minonex.CP
{
	public class FileHandler
	{
        /// <summary>
        /// Built from the SystemDrive environment variable, so on a drive "C:" this is
        /// "C:/temp/dummybackend/useradmin". If the variable is unset, the null concatenates as
        /// empty and the path starts at "/temp".
        /// </summary>
        public static string LocalPath = Environment.GetEnvironmentVariable("SystemDrive") + "/temp/dummybackend/useradmin";

		public static void SerializeToFile( string filename , object obj )
		{
			// A relative name such as "users.dat" becomes LocalPath + "/users.dat", which also
			// gives the directory step below a forward slash to split on.
			if( !filename.StartsWith("/") && !filename.StartsWith("\\") )
				filename = LocalPath + "/" + filename;


			// Create directory
			String directory;
			if (filename.IndexOf("/") != -1)
				directory = filename.Substring(0, filename.LastIndexOf("/"));
			else if (filename.IndexOf("\\") != -1)
				directory = filename.Substring(0, filename.LastIndexOf("\\"));
			else
				directory = LocalPath;

			// CreateDirectory does nothing when the folder already exists, so repeated saves into
			// the same folder are fine.
			Directory.CreateDirectory(directory);
			
			// FileMode.Create truncates an existing file, so each call replaces the file's whole
			// contents.
			Stream fstream = File.Open( filename , FileMode.Create );
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize( fstream , obj );
			fstream.Close();
		}

		public static object DeserializeFromFile( string filename )
		{
			if( !filename.StartsWith("/") && !filename.StartsWith("\\") )
				filename = LocalPath + "/" + filename;

			// FileMode.Open throws when the file does not exist, and InsertIntoHashtable depends
			// on that exception.
			Stream fstream = File.Open( filename , FileMode.Open );
			BinaryFormatter bf = new BinaryFormatter();
			object obj = bf.Deserialize( fstream );
			fstream.Close();
			return obj;
		}
		
		/// <summary>
		/// Inserts a value into a hashtable and serializes the hashtable
		/// If the file exists the serialized hashtable in it is used 
		/// else a new hashtable is created.
		/// </summary>
		public static void InsertIntoHashtable( string filename , object val , object key )
		{
			Hashtable t;
			try
			{
				t = (Hashtable)DeserializeFromFile( filename );
			}
			catch( Exception )
			{
				t = new Hashtable();
			}
			// The indexer replaces the value of an existing key, where Add would throw on a
			// duplicate.
			t[ key ] = val;
			SerializeToFile( filename , t );
		}

		public static object RetrieveFromHashtable( string filename , object key )
		{
			// Throws if the file is missing. A key that is not in the table gives null, because
			// the Hashtable indexer returns null for absent keys.
			Hashtable t = (Hashtable)DeserializeFromFile( filename );
			object o = t[ key ];
			return o;
		}
	}
}
