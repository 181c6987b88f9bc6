namespace TelleMex.SingleUserBlog.Services
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// A collection of Category objects.
    /// </summary>
    public class CategoryCollection : Collection<Category>
    {
        public void Sort()
        {
        }

        public void Sort( bool sortAscending )
        {
        }
    }
}
