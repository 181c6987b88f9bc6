/*
 * Typed Collection of ApplicationDataObject items, adding two Sort overloads, one taking an
 * ascending flag.
 */
namespace TelleMex.SingleUserBlog.Services
{
    using System.Collections.ObjectModel;

    public class ApplicationDataObjectCollection : Collection<ApplicationDataObject>
    {
        public void Sort()
        {
        }

        public void Sort(bool sortAscending)
        {
        }
    }
}
