using System;
using System.Collections;
using System.Collections.Generic;

namespace Valbeto.CommunityServer.MetadataExtractor
{
    /// <summary>The metadata read from one image: one directory per kind of metadata found.</summary>
    [Serializable]
    public class Metadata
    {
        private readonly List<Directory> directories = new List<Directory>();

        public IList DirectoryList { get { return directories; } }

        public int GetDirectoryCount() { return directories.Count; }

        public bool ContainsDirectory(Type type)
        {
            return directories.Exists(delegate(Directory d) { return d.GetType() == type; });
        }

        /// <summary>The directory of that type, added (empty) if there is none yet.</summary>
        public Directory GetDirectory(Type type)
        {
            if (type == null || !typeof(Directory).IsAssignableFrom(type))
                throw new ArgumentException("The type of a metadata directory has to derive from Directory.", "type");
            Directory directory = directories.Find(delegate(Directory d) { return d.GetType() == type; });
            if (directory == null)
            {
                directory = (Directory)Activator.CreateInstance(type);
                directories.Add(directory);
            }
            return directory;
        }
    }
}
