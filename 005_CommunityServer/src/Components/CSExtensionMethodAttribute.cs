using System;

namespace CommunityServer.Components
{
    /// <summary>
    /// Marks a public static method as callable under the given dotted name
    /// (e.g. "Discussions.ModeratePermissions.CanEditPost").
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class CSExtensionMethodAttribute : Attribute
    {
        private readonly string name;

        public CSExtensionMethodAttribute(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
