/*
 * Post is a moderated item that carries a free-text description and a count of comments.
 */
using System;
using System.Xml.Serialization;

using TelleMex.SingleUserBlog.Common;
using TelleMex.SingleUserBlog.UI.WebParts;

namespace TelleMex.SingleUserBlog.Services
{
    [Serializable]
	public class Post : ModeratedItem
    {
        #region Constructors
        public Post() : base() { }
        #endregion

        #region Public Properties
        /// <summary>
        /// The description defaults to an empty string and is stored as given, including null.
        /// </summary>
        public override string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        /// <summary>
        /// The count is stored as set and is not checked or derived from any comments here.
        /// </summary>
        public int CommentCount
        {
            get
            {
                return _commentCount;
            }
            set
            {
                _commentCount = value;
            }
        }
        #endregion

        #region Member Variables
        private string _description = String.Empty;
        private int _commentCount = 0;
        #endregion
    }
}
