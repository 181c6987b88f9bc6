using System;
using TelleMex.SingleUserBlog.Common;

namespace TelleMex.SingleUserBlog.Services
{
    /// <summary>
    /// Hands out the blog's data provider: the type named by BlogConfigurationSettings.DataAccessType
    /// (by default the file-system provider), made once and shared.
    /// </summary>
    public static class DataLayer
    {
        private static BlogDataProvider _instance;
        private static readonly object _lock = new object();

        public static BlogDataProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            Type providerType = Type.GetType(BlogConfigurationSettings.DataAccessType, true);
                            _instance = (BlogDataProvider)Activator.CreateInstance(providerType);
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
