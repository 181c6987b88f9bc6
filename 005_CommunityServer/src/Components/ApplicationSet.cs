using System;
using System.Collections.Generic;
using System.Collections;
using CommunityServer.Configuration;
using System.Xml;

namespace CommunityServer.Components
{
    #region ApplicationSet
    /// <summary>
    /// ApplicationSet serves as a container for object of class CSApplicationData.
    /// </summary>
    public class ApplicationSet : IEnumerable
    {
        /// <summary>
        /// Built once at type initialization. A missing "CommunityServer/Applications" section
        /// makes node null, and the foreach then throws, leaving the type unusable. An unresolvable
        /// type name throws with that name as the message.
        /// </summary>
        static ApplicationSet()
        {
            appSet = new ApplicationSet();

            XmlNode node = CSConfiguration.GetConfig().GetConfigSection("CommunityServer/Applications");
            foreach (XmlNode innerNode in node.ChildNodes)
            {
                if (innerNode.NodeType == XmlNodeType.Comment)
                    continue;

                switch (innerNode.Name)
                {
                    case "add":
                        //creates a type object from the string provieded in the nodes attributes
                        string typeName = innerNode.Attributes["type"].Value;
                        Type type = Type.GetType(typeName);
                        //if a type object was not created, we throw an exception
                        if (type == null)
                            throw new Exception(typeName);
                        //create an instance of a CSApplicationData object
                        CSApplicationData appData = Activator.CreateInstance(type) as CSApplicationData;
                        //if the application data object was created we add it
                        //to the appSet (ApplicationSet)
                        if (appData != null)
                        {
                            // A later entry with the same ApplicationType replaces an earlier one.
                            // Types that are not CSApplicationData are skipped.
                            appSet[appData.ApplicationType] = appData;
                        }
                        break;
                }
            }
        }

        public static CSApplicationData Data(ApplicationType appType)
        {
            // Returns null for an unregistered type, because a Hashtable lookup of a missing key
            // gives null.
            return Applications[appType];
        }

        public static ApplicationSet Applications
        {
            get
            {
                return appSet;
            }
        }

        /// <summary>
        /// Index into the application set using an application type
        /// </summary>
        public CSApplicationData this[ApplicationType app]
        {
            get
            {
                //apps is a Hashtable initialized to new Hashtable()
                return apps[app] as CSApplicationData;
            }

            set
            {
                apps[app] = value;
            }
        }
        public static List<CSApplicationData> SortedApplications
        {
            get
            {
                // A new list is built on each call. Sort relies on CSApplicationData's default
                // comparison.
                List<CSApplicationData> list = new List<CSApplicationData>();
                foreach (CSApplicationData appData in appSet)
                {
                    list.Add(appData);
                }
                list.Sort();
                return list;
            }
        }

        //makes the apps accessible for enumeration
        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy of the values, so later sets do not disturb an enumeration in
            // progress.
            ArrayList arrayList = new ArrayList(apps.Values);
            return arrayList.GetEnumerator();
        }


        /// <summary>
        /// set of CommunityServer applications
        /// </summary>
        static readonly ApplicationSet appSet;

        Hashtable apps = new Hashtable();
    }
    #endregion
}
