/*
 * Carries the tracking record for one imported feed item: the ID of the local post created for it,
 * the item's link, comments address, comment count and guid, plus the section and feed URL IDs it
 * belongs to, each a plain field behind a get/set property with no validation.
 */
namespace CommunityServer.Blogs.Components {
    
    
    public class RollerBlogPost {
        
        int sectionId;
        
        int urlId;
        
        int postID;
        
        /// <summary>
        /// Serves as the match key when a feed is read again: stored records are indexed by this
        /// value, and items whose link is already present only get their comment count refreshed.
        /// </summary>
        string permaLink;
        
        string commentsUrl;
        
        int commentCount;
        
        string guidName;
        
        /// <summary>
        /// Stays false when the item had no guid or when its permalink flag reads as null or false.
        /// </summary>
        bool guidIsPermaLink;
        
        public RollerBlogPost() {
        }
        public int SectionId {
            get 
            {
                return this.sectionId;
            }
            set 
            {
                this.sectionId = value;
            }
        }
        
        public int UrlId {
            get 
            {
                return this.urlId;
            }
            set 
            {
                this.urlId = value;
            }
        }
        
        public int PostID {
            get 
            {
                return this.postID;
            }
            set 
            {
                this.postID = value;
            }
        }
        
        public string PermaLink {
            get 
            {
                return this.permaLink;
            }
            set 
            {
                this.permaLink = value;
            }
        }
        
        public string CommentsUrl {
            get 
            {
                return this.commentsUrl;
            }
            set 
            {
                this.commentsUrl = value;
            }
        }
        
        public int CommentCount {
            get 
            {
                return this.commentCount;
            }
            set 
            {
                this.commentCount = value;
            }
        }
        
        public string GuidName {
            get 
            {
                return this.guidName;
            }
            set 
            {
                this.guidName = value;
            }
        }
        
        public bool GuidIsPermaLink {
            get 
            {
                return this.guidIsPermaLink;
            }
            set 
            {
                this.guidIsPermaLink = value;
            }
        }
    }
}
