/*
 * Finds every IContentFragment implementation and keeps name-sorted lists of them in CSCache. It
 * creates new fragments only for type names it has found, and turns fragment lists into an XML
 * string and back. The unfiltered list feeds both the per-application-type lists and the type-name
 * dictionary. All three caches are filled the same way: check the cache, lock on one shared
 * object, then check again. SerializeContentFragments writes the short type-name form, which the
 * type dictionary also holds, so DeserializeContentFragments can rebuild each fragment through
 * GetNewContentFragment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

namespace CommunityServer.Components
{
    public static class ContentFragments
    {
        /// <summary>
        /// Key for the full sorted list. Filtered lists use this key plus a dash and a type list,
        /// which ClearAvailableContentFragmentsCache matches by pattern.
        /// </summary>
        private static readonly string ContentFragmentsCacheKey = "ContentFragments";
        /// <summary>
        /// Key for the dictionary of accepted type names that IsSafeContentFragmentType reads.
        /// </summary>
        private static readonly string ContentFragmentTypesCacheKey = "ContentFragmentTypes";

        [Serializable]
        private class ContentFragmentLoader : Valbeto.Common.Components.TypeFinder
        {
            public List<IContentFragment> LoadContentFragments()
            {
                // Turns what FindType returns for the IContentFragment interface into a typed
                // array, so those items must be fragment instances. It is wrapped in a new List so
                // the caller can sort it.
                return new List<IContentFragment>((IContentFragment[])FindType(typeof(IContentFragment)).ToArray(typeof(IContentFragment)));
            }
        }

        public static List<IContentFragment> GetAvailableContentFragments()
        {
            // The first read takes no lock. Only on a miss is the lock taken and the cache read
            // again, so threads that waited on the lock reuse the list the first thread built.
            List<IContentFragment> availableFragments = CSCache.Get(ContentFragmentsCacheKey) as List<IContentFragment>;
            if (availableFragments == null)
            {
                // The lock is on the type object and is shared with the other two cache builders.
                // Monitor locks are re-entrant, so the filtered builder can call this method while
                // it already holds the lock.
                lock (typeof(ContentFragments))
                {
                    availableFragments = CSCache.Get(ContentFragmentsCacheKey) as List<IContentFragment>;
                    if (availableFragments == null)
                    {
                        ContentFragmentLoader loader = new ContentFragmentLoader();
                        availableFragments = loader.LoadContentFragments();

                        //sort content fragments by name
                        availableFragments.Sort(delegate(IContentFragment f1, IContentFragment f2)
                        {
                            // string.CompareTo uses the current culture, so the order follows that
                            // culture's rules.
                            return f1.FragmentName.CompareTo(f2.FragmentName);
                        });
                    }
                    CSCache.Max(ContentFragmentsCacheKey, availableFragments);
                }
            }
            return availableFragments;
        }

        /// <summary>
        /// Wraps the single type in an array so it goes through the same cache key and filtering as
        /// the array overload.
        /// </summary>
        public static List<IContentFragment> GetAvailableContentFragments(ApplicationType relatedApplicationType)
        {
            return GetAvailableContentFragments(new ApplicationType[] { relatedApplicationType });
        }

        public static List<IContentFragment> GetAvailableContentFragments(ApplicationType[] relatedApplicationTypes)
        {
            // Null or empty input means no filtering, and the full list is returned under its own
            // key.
            if (relatedApplicationTypes == null || relatedApplicationTypes.Length == 0)
            {
                return GetAvailableContentFragments();
            }

            // The key does not depend on the order of the array; see GetCacheKey.
            string relatedApplicationTypesKey = GetCacheKey(relatedApplicationTypes);

            List<IContentFragment> availableFragments = CSCache.Get(relatedApplicationTypesKey) as List<IContentFragment>;
            if (availableFragments == null)
            {
                lock (typeof(ContentFragments))
                {
                    availableFragments = CSCache.Get(relatedApplicationTypesKey) as List<IContentFragment>;
                    if (availableFragments == null)
                    {
                        availableFragments = new List<IContentFragment>();
                        // The dictionary serves as a set, so duplicate input types collapse into
                        // one entry.
                        Dictionary<ApplicationType, bool> applicationTypesDict = new Dictionary<ApplicationType, bool>();
                        foreach (ApplicationType applicationType in relatedApplicationTypes)
                        {
                            applicationTypesDict[applicationType] = true;
                        }

                        // Calling the unfiltered overload here re-enters the same monitor and may
                        // build the full list first.
                        foreach (IContentFragment fragment in GetAvailableContentFragments())
                        {
                            ApplicationType[] fragmentApplicationTypes = fragment.GetRelatedApplicationTypes();
                            // A fragment that reports null or no related application types is
                            // included for every request.
                            if (fragmentApplicationTypes != null && fragmentApplicationTypes.Length > 0)
                            {
                                foreach (ApplicationType applicationType in fragmentApplicationTypes)
                                {
                                    if (applicationTypesDict.ContainsKey(applicationType))
                                    {
                                        availableFragments.Add(fragment);
                                        // Stopping at the first match adds a fragment tied to
                                        // several requested types only once.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                availableFragments.Add(fragment);
                            }
                        }

                        //sort content fragments by name
                        availableFragments.Sort(delegate(IContentFragment f1, IContentFragment f2)
                        {
                            return f1.FragmentName.CompareTo(f2.FragmentName);
                        });

                        CSCache.Max(relatedApplicationTypesKey, availableFragments);
                    }
                }
            }
            return availableFragments;
        }

        /// <summary>
        /// Example: types A (value 1) and B (value 2) passed as {B, A} are sorted by numeric value
        /// to A, B, giving "ContentFragments-A,B". Passing {A, B} gives the same key. Duplicates
        /// are kept, so {A, A} gives a different key from {A}.
        /// </summary>
        private static string GetCacheKey(ApplicationType[] applicationTypes)
        {
            // Works on a copy, so sorting does not reorder the caller's array.
            List<ApplicationType> t = new List<ApplicationType>(applicationTypes);
            t.Sort(new Comparison<ApplicationType>(delegate(ApplicationType t1, ApplicationType t2) { return ((int)t1).CompareTo((int)t2); }));

            StringBuilder key = new StringBuilder();
            foreach (ApplicationType appType in t)
            {
                if (key.Length > 0)
                    key.Append(",");

                key.Append(appType.ToString());
            }

            return ContentFragmentsCacheKey + "-" + key.ToString();
        }

        /// <summary>
        /// Maps each accepted type name to true; the bool only marks that the name is in the set.
        /// </summary>
        private static Dictionary<string, bool> GetAvailableContentFragmentTypes()
        {
            Dictionary<string, bool> availableTypes = CSCache.Get(ContentFragmentTypesCacheKey) as Dictionary<string, bool>;
            if (availableTypes == null)
            {
                lock (typeof(ContentFragments))
                {
                    availableTypes = CSCache.Get(ContentFragmentTypesCacheKey) as Dictionary<string, bool>;
                    if (availableTypes == null)
                    {
                        availableTypes = new Dictionary<string, bool>();

                        foreach (IContentFragment fragment in GetAvailableContentFragments())
                        {
                            // Each type is stored twice: as its assembly-qualified name, and as
                            // FullName plus ", " plus the simple assembly name. The second is the
                            // form SerializeContentFragments writes, so names with and without
                            // version, culture and token both match.
                            availableTypes[fragment.GetType().AssemblyQualifiedName] = true;

                            //to support previous way content fragments were serialized (i.e. without version/culture/token)
                            availableTypes[fragment.GetType().FullName + ", " + fragment.GetType().Assembly.GetName().Name] = true;
                        }
                    }

                    CSCache.Max(ContentFragmentTypesCacheKey, availableTypes);
                }
            }

            return availableTypes;
        }

        /// <summary>
        /// AssemblyQualifiedName is the long form, which matches the first of the two stored keys.
        /// </summary>
        public static bool IsSafeContentFragmentType(Type type)
        {
            return IsSafeContentFragmentType(type.AssemblyQualifiedName);
        }

        /// <summary>
        /// Only exact string matches count. Reading the dictionary may first build and cache the
        /// full fragment list.
        /// </summary>
        public static bool IsSafeContentFragmentType(string assemblyQualifiedTypeName)
        {
            return GetAvailableContentFragmentTypes().ContainsKey(assemblyQualifiedTypeName);
        }

        public static IContentFragment GetNewContentFragment(Type type)
        {
            return GetNewContentFragment(type.AssemblyQualifiedName);
        }

        public static IContentFragment GetNewContentFragment(IContentFragment fragmentType)
        {
            return GetNewContentFragment(fragmentType.GetType().AssemblyQualifiedName);
        }

        public static IContentFragment GetNewContentFragment(string assemblyQualifiedTypeName)
        {

            // Names not in the set return null without being loaded. Names in the set are resolved
            // with Type.GetType and created through their parameterless constructor.
            if (IsSafeContentFragmentType(assemblyQualifiedTypeName))
            {
                return Activator.CreateInstance(Type.GetType(assemblyQualifiedTypeName)) as IContentFragment;
            }
             
            return null;
        }

        /// <summary>
        /// Removes the full list and every filtered list whose key starts with "ContentFragments-";
        /// the next read rebuilds them.
        /// </summary>
        public static void ClearAvailableContentFragmentsCache()
        {
            CSCache.Remove(ContentFragmentsCacheKey);
            CSCache.RemoveByPattern(ContentFragmentsCacheKey + "-.*");
        }

        public static string SerializeContentFragments(List<IContentFragment> contentFragments)
        {
            using (StringWriter sw = new StringWriter())
            {
                // Builds a contentFragments root with one contentFragment element per item,
                // carrying type and id. ConfigurableContentFragmentBase items also get a
                // configuration attribute.
                XmlTextWriter xtWrite = new XmlTextWriter(sw);
                xtWrite.Formatting = Formatting.Indented;

                xtWrite.WriteStartElement("contentFragments");

                foreach (IContentFragment fragment in contentFragments)
                {
                    xtWrite.WriteStartElement("contentFragment");
                    // This is the short type form without version, culture or token, which
                    // GetAvailableContentFragmentTypes also registers, so it is accepted when read
                    // back.
                    xtWrite.WriteAttributeString("type", fragment.GetType().FullName + ", " + fragment.GetType().Assembly.GetName().Name);
                    xtWrite.WriteAttributeString("id", fragment.FragmentID.ToString());

                    //serialize configuration properties if configuration is available
                    if (fragment is ConfigurableContentFragmentBase)
                    {
                        xtWrite.WriteAttributeString("configuration", ((ConfigurableContentFragmentBase)fragment).SerializePropertyData());
                    }

                    xtWrite.WriteEndElement();
                }
                // WriteFullEndElement writes a separate closing tag, so an empty list still gives
                // an opening and a closing contentFragments tag.
                xtWrite.WriteFullEndElement();
                // Pushes buffered output into the StringWriter before its text is read.
                xtWrite.Flush();

                return sw.ToString();
            }
        }

        /// <summary>
        /// Null or empty data returns an empty list. Fragments come back in document order, with
        /// OrderNumber set to 0, 1, 2 and so on over the kept ones; a skipped element uses no
        /// number.
        /// </summary>
        public static List<IContentFragment> DeserializeContentFragments(string data)
        {
            List<IContentFragment> contentFragments = new List<IContentFragment>();
            if (!string.IsNullOrEmpty(data))
            {
                using (StringReader sr = new StringReader(data))
                {
                    XmlTextReader reader = new XmlTextReader(sr);
                    // Makes the reader reject text that contains a DTD.
                    reader.ProhibitDtd = true;
                    reader.Read();
                    // ReadToFollowing finds the first contentFragment at any depth. Later ones are
                    // found with ReadToNextSibling, so only siblings of that first element are
                    // read.
                    bool readSuccess = reader.ReadToFollowing("contentFragment");
                    while (readSuccess)
                    {
                        string type = reader.GetAttribute("type");
                        string id = reader.GetAttribute("id");
                        string configData = reader.GetAttribute("configuration");
                        try
                        {
                            // Unknown type names give null and are skipped.
                            IContentFragment fragment = GetNewContentFragment(type);
                            if (fragment != null)
                            {
                                // new Guid throws on a missing or malformed id. The empty catch
                                // below then drops only this fragment, and reading goes on with
                                // the next sibling.
                                fragment.FragmentID = new Guid(id);
                                // Count is read before Add, so order numbers run from 0 with no
                                // gaps.
                                fragment.OrderNumber = contentFragments.Count;

                                //if configuration information is found, deserialize propertyData
                                if (fragment is ConfigurableContentFragmentBase && configData != null)
                                {
                                    ((ConfigurableContentFragmentBase)fragment).DeserializePropertyData(configData);
                                }

                                contentFragments.Add(fragment);
                            }
                        }
                        catch { }
                        readSuccess = reader.ReadToNextSibling("contentFragment");
                    }

                    reader.Close();
                }
            }
            return contentFragments;
        }

        /// <summary>
        /// Returns a copy sorted by OrderNumber, and totalCount is the count before paging.
        /// Example: 25 fragments, PageSize 10, PageIndex 2 give index 20, count cut from 10 to 5,
        /// and items 20 to 24. PageIndex 5 gives index 50, which is past the count, so it falls
        /// back to 0 and returns the first page.
        /// </summary>
        public static List<IContentFragment> Filter(List<IContentFragment> contentFragmentsToFilter, ContentFragmentQuery query, out int totalCount)
        {
            //confirm and initialize the content fragment list and total count
            totalCount = 0;
            // A null list gives an empty list with totalCount 0.
            if (contentFragmentsToFilter == null)
                return new List<IContentFragment>();

            // Copies the list so sorting does not reorder the caller's list.
            List<IContentFragment> lstContentFragments = new List<IContentFragment>(contentFragmentsToFilter);

            //sort the list by order number
            lstContentFragments.Sort(delegate(IContentFragment f1, IContentFragment f2)
            {
                return f1.OrderNumber.CompareTo(f2.OrderNumber);
            });

            totalCount = lstContentFragments.Count;

            //filter list by page size
            if (query.PageSize > 0 && lstContentFragments.Count > query.PageSize)
            {
                int index = (query.PageSize * (query.PageIndex));
                if (index > lstContentFragments.Count)
                    index = 0;

                int count = query.PageSize;
                if (index + count > lstContentFragments.Count)
                    count = lstContentFragments.Count - index;

                lstContentFragments = lstContentFragments.GetRange(index, count);
            }

            return lstContentFragments;
        }
    }
}
