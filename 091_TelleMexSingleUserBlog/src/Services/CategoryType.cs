/*
 * Defines category kinds stored as short values, with Unknown set to short.MaxValue.
 */
using System.Data.SqlClient;
using TelleMex.SingleUserBlog.Common;

namespace TelleMex.SingleUserBlog.Services
{
    public enum CategoryType : short
    {
        Folder = 1,
        Content = 2,
        Unknown = short.MaxValue
    }
}
