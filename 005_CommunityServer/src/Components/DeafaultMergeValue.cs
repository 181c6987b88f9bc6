using System;
using System.Data;
using System.Configuration.Provider;

namespace CommunityServer.Components
{
    /// <summary>
    /// Class used for merging one object (i.e. weblog) with another object (i.e. weblog template) in CloneSettings method
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DeafaultMergeValue : System.Attribute
    {
        /// <summary>
        /// Holds the value a merge compares against or falls back to. The spelling of the type and
        /// field names is kept as it stands.
        /// </summary>
        public readonly object DeafaultValue;
        
         public DeafaultMergeValue(object defaultValue)
        {
            DeafaultValue = defaultValue;
        }
    }
}
