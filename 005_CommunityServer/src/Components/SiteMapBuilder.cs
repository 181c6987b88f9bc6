/*
 * Holds a typed base class for site map builders and a base class for copyable objects.
 * BaseSiteMapBuilder confirms that content is of type T before handing it to the subclass's item
 * builder. CSCopy creates new instances of the object's runtime type through a cached
 * parameterless constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace CommunityServer.Components
{
    public abstract class BaseSiteMapBuilder<T> : ISiteMapBuilder
                        where T : class, IViewableContent
    {
        public virtual bool Supports(IViewableContent content)
        {
            return content is T;
        }

        protected abstract IEnumerable<SiteMapItem> GetItemsForSiteMap(T content);

        public IEnumerable<SiteMapItem> BuildSiteMap(IViewableContent content)
        {
            // Null content also fails the type test and throws here, so callers can use Supports
            // first to avoid the exception.
            if (!(content is T)) throw new ArgumentException("Content provided for syndication was not found or is of the incorrect type.");
            return GetItemsForSiteMap(content as T);
        }
    }

   [Serializable]
   public abstract class CSCopy
   {
       private static readonly Hashtable objects = new Hashtable();

       protected object CreateNewInstance()
       {
           System.Reflection.ConstructorInfo constructor = objects[GetType()] as System.Reflection.ConstructorInfo;
           if (constructor == null)
           {
               // The derived type needs a public parameterless constructor. The constructor found
               // is stored per type in the static table, so reflection runs once per type.
               constructor = GetType().GetConstructor(new Type[0]);
               objects[GetType()] = constructor;
           }

           return constructor.Invoke(null);
       }

       public virtual object Copy()
       {
           return CreateNewInstance();
       }
   }
}
