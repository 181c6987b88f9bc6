/*
 * Loads the list providers named in the CommunityServer/BrowseableLists configuration section
 * once, in the static constructor, and exposes them as a shared list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
    public class BrowseableLists
    {
        private static List<IBrowseableList> _browseableLists;

        public static List<IBrowseableList> Lists
        {
            get { return _browseableLists; }
        }

        static BrowseableLists()
        {
            _browseableLists = new List<IBrowseableList>();
            XmlNode node = CSConfiguration.GetConfig().GetConfigSection("CommunityServer/BrowseableLists");

            if (node != null)
            {
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Only add elements count, and comments and other element names are skipped.
                    // Each add must carry a type attribute holding a loadable type name.
                    if (childNode.NodeType == XmlNodeType.Comment || childNode.Name != "add")
                        continue;

                    string type = childNode.Attributes["type"].Value;                    
                    Type t = Type.GetType(type);

                    if (t == null)
                    {
                        // An unloadable type name aborts the static constructor. The runtime then
                        // reports a TypeInitializationException on every later use of the class.
                        throw new Exception(type);
                    }

                    IBrowseableList list = Activator.CreateInstance(Type.GetType(type)) as IBrowseableList;

                    // A type that loads but does not implement IBrowseableList is dropped
                    // silently.
                    if (list != null)
                    {
                        _browseableLists.Add(list);
                    }
                }
            }
        }
    }
}
