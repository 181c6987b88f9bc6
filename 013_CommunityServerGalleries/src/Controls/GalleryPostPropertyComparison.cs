/*
 * Supplies gallery image posts as the data for the base property comparison control, using an
 * explicitly assigned post or else the nearest one found by GalleryControlUtility.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
	/// <summary>
	/// PostPropertyComparison Class  
	/// </summary>
	public class GalleryPostPropertyComparison : PropertyComparisonBase
	{
        #region Private Members

        /// <summary>
        /// Cache of the resolved post; null until set or first found.
        /// </summary>
        private CommunityServer.Galleries.Components.GalleryPost _galleryPost;

		#endregion	
		#region Public Properties

		public override object DataSource
		{	
			get
			{
                // A null lookup result is not cached, so each read searches again until a post is
                // found.
                if (_galleryPost == null)
                {
                    _galleryPost = GalleryControlUtility.Instance().GetCurrentGalleryPost(this);
                }
                return _galleryPost;
               
			}
			set 
			{
                // Only image posts are accepted; anything else, null included, throws
                // InvalidCastException.
                if (value is GalleryPost)
                {
                    GalleryPost galleryPost = value as GalleryPost;

                    if (galleryPost.GalleryPostType != GalleryPostType.Image)
                    {
                        throw new System.InvalidCastException("DataSource must be a valid GalleryPost of type Image");
                    }

                    _galleryPost = galleryPost;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid GalleryPost object");
                }
			}
		}

		#endregion		
	}
}
