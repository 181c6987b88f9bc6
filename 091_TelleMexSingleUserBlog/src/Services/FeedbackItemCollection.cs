namespace TelleMex.SingleUserBlog.Services
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// A collection of FeedbackItem objects.
    /// </summary>
    public class FeedbackItemCollection : Collection<FeedbackItem>
    {
        public void Sort()
        {
        }

        public void Sort( bool sortAscending )
        {
        }
    }
}
