using System.DirectoryServices;

namespace Minonex.Lib.Backend
{
	/// <summary>IIS metabase objects (ADSI IIS:// paths) the back ends add and remove.</summary>
	public class MetabaseManager
	{
		/// <summary>Adds the virtual directory name of the key type below the metabase path, pointing at the physical path.</summary>
		public static void CreateVirtualDir(string metabasePath, string name, string keyType, string physicalPath)
		{
			using (DirectoryEntry parent = new DirectoryEntry(metabasePath))
			using (DirectoryEntry vdir = parent.Children.Add(name, keyType))
			{
				vdir.Properties["Path"].Value = physicalPath;
				vdir.CommitChanges();
			}
		}

		/// <summary>Removes the virtual directory name of the key type below the metabase path.</summary>
		public static void RemoveVirtualDir(string metabasePath, string name, string keyType)
		{
			using (DirectoryEntry parent = new DirectoryEntry(metabasePath))
			using (DirectoryEntry vdir = parent.Children.Find(name, keyType))
			{
				parent.Children.Remove(vdir);
				parent.CommitChanges();
			}
		}
	}
}
