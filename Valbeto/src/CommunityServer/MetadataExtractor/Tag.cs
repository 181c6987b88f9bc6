/*
 * A Tag keeps only its tag number and its Directory; the name, description and directory name are
 * asked of that directory on each call, so they reflect what the directory holds at that moment.
 */
using System;

namespace Valbeto.CommunityServer.MetadataExtractor
{
    /// <summary>One value of a directory: its number, name and readable description.</summary>
    [Serializable]
    public class Tag : IComparable
    {
        private readonly int tagType;
        private readonly Directory directory;

        public Tag(int tagType, Directory directory)
        {
            this.tagType = tagType;
            this.directory = directory;
        }

        public int GetTagType() { return tagType; }
        public string GetTagName() { return directory.GetTagName(tagType); }
        public string GetDescription() { return directory.GetDescription(tagType); }
        public string GetDirectoryName() { return directory.GetName(); }

        /// <summary>Tags sort by name.</summary>
        public int CompareTo(object obj)
        {
            Tag other = obj as Tag;
            // Names compare ordinally, so "Make" sorts before "model" because uppercase letters
            // come first; a null or non-Tag argument makes this tag sort after it.
            return other == null ? 1 : string.Compare(GetTagName(), other.GetTagName(), StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return "[" + GetDirectoryName() + "] " + GetTagName() + " - " + GetDescription();
        }
    }
}
