/*
 * Holds posts in a list and sorts them by DateCreated, newest first by default, through a comparer
 * that swaps its arguments to reverse the order.
 */
using System;
using System.Collections.Generic;

namespace TelleMex.SingleUserBlog.Services
{
    public class PostCollection : List<Post>
    {
        public void Sort()
        {
            base.Sort(PostAddedDateComparer.DefaultComparer);
        }

        public void Sort(bool ascending)
        {
            base.Sort(new PostAddedDateComparer(ascending));
        }
    }

    public class PostAddedDateComparer : IComparer<Post>
    {
     
        public PostAddedDateComparer()
            : this(false)
        {

        }
        private bool _ascending = false;
        public PostAddedDateComparer(bool ascending)
        {
            _ascending = ascending;
        }
        public int Compare(Post x, Post y)
        {
            // Swapping the arguments reverses the order: with ascending false, Compare(older,
            // newer) returns a positive value, so newer posts come first.
            Post first = _ascending ? x : y;
            Post second = _ascending ? y : x;
            return first.DateCreated.CompareTo(second.DateCreated);
        }

        public static PostAddedDateComparer DefaultComparer = new PostAddedDateComparer(false);
    }
}
