using System;
using System.IO;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Caching;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	[WebService( Name="GalleryService", Description="Community Server :: Photo Posting Web Service", Namespace="http://gallery-service.example/gallery/services/posts/" )]
	public class GalleryService : CSWebServiceBase
	{
		protected Gallery currentGallery = null;

		/// <summary>
		/// Returns a list of galleries the current user has post access to
		/// </summary>
		/// <returns>An array of the application keys of the galleries</returns>
		[WebMethod( MessageName = "Galleries", Description = "Returns a list of galleries the current user has post access to", EnableSession = false ), SoapHeader( "Credentials" )]
		public System.String[] Galleries()
		{
			Login();

			// All galleries are loaded and then narrowed to those the login has post access to;
			// only their application keys are returned.
			List<Section> galleries = CommunityServer.Galleries.Galleries.GetGalleries( true, false );
			galleries = Sections.FilterByAccessControl( galleries, Permission.PostAccess, CurrentUser );

			string[] galleryList = new string[galleries.Count];
			for( int i = 0; i < galleries.Count; i++ )
			{
				galleryList[i] = galleries[i].ApplicationKey;
			}
			return galleryList;
		}

		public enum CategorizationType
		{
			Tag,
			Album
		}

		public struct GalleryPost
		{
			public int PostID;
			public string Subject;
			public string Description;
			public string Filename;
			public string ContentType;
			public long FileSize;
			public byte[] PictureData;
			public string[] Categories;
		}

		/// <summary>
		/// Create a new post with the given information
		/// </summary>
		/// <param name="post">A filled in struct to be submitted to the server</param>
		/// <returns>If the creation was successful or not.</returns>
		[WebMethod( MessageName = "Create", Description = "Creates a new gallery post", EnableSession = false ), SoapHeader( "Credentials" )]
		public bool Create( GalleryPost post )
		{
			// Login and gallery lookup run first, so currentGallery is set and post access has
			// been checked before any field below is read.
			LoginSetSection();

			CommunityServer.Galleries.Components.GalleryPost galleryPost = new CommunityServer.Galleries.Components.GalleryPost();
			galleryPost.Username = CurrentUser.Username;
			galleryPost.SectionID = currentGallery.SectionID;
			galleryPost.ParentID = 0;
			galleryPost.GalleryPostType = GalleryPostType.Image;
			// This only changes the caller's copy of the struct; the new post's ID is never
			// returned, and the method always returns true.
			post.PostID = -1;
			galleryPost.Subject = post.Subject;
			galleryPost.Body = post.Description;
			galleryPost.Excerpt = "";
			galleryPost.PostType = PostContentType.HTML;
			galleryPost.FormattedBody = null;
			galleryPost.PostDate = DateTime.Now;
			galleryPost.UserTime = UserTime.ConvertToUserTime( galleryPost.PostDate );
			galleryPost.Name = "";
			galleryPost.Categories = post.Categories;
			string fname = post.Filename;
			string filename = string.Empty;
			// Only the part after the last backslash is kept. A backslash at index 0 leaves the
			// name as it is, for example "\a.jpg".
			if( fname.LastIndexOf( "\\" ) > 0 )
			{
				filename = fname.Substring( fname.LastIndexOf( "\\" ) + 1 );
			}
			else
			{
				filename = fname;
			}
			string contentType = "image/";
			// With no content type given, one is derived from the file extension, for example
			// "cat.png" gives "image/png" and "cat" gives "image/x".
			if( post.ContentType == null || post.ContentType.Length == 0 )
			{
				if( filename.LastIndexOf( "." ) > 0 )
				{
					contentType += filename.Substring( filename.LastIndexOf( "." ) + 1 );
				}
				else
				{
					contentType += "x";
				}
			}
			else
			{
				contentType = post.ContentType;
			}


			GalleryPosts.CreatePicture( currentGallery.SectionID,
									 galleryPost,
										new PostAttachment( filename, contentType, new MemoryStream( post.PictureData ) ) );

			return true;
		}

		[WebMethod( MessageName = "Update", Description = "Update an existing post", EnableSession = false ), SoapHeader( "Credentials" )]
		public void Update( GalleryPost post )
		{
			LoginSetSection();

			// The post must exist and belong to the gallery named in the credentials; otherwise
			// the update is refused.
			CommunityServer.Galleries.Components.GalleryPost existing = GalleryPosts.GetPicture( post.PostID, false );
			if( existing == null )
			{
				throw new ArgumentOutOfRangeException( "Post does not exist" );
			}
			else if( existing.SectionID != currentGallery.SectionID )
			{
				throw new System.Security.SecurityException( "PostID does not match current Gallery" );
			}

			CommunityServer.Galleries.Components.GalleryPost galleryPost = new CommunityServer.Galleries.Components.GalleryPost();
			galleryPost.Username = CurrentUser.Username;
			galleryPost.SectionID = currentGallery.SectionID;
			galleryPost.ParentID = 0;
			galleryPost.GalleryPostType = GalleryPostType.Image;
			galleryPost.PostID = post.PostID;
			galleryPost.Subject = post.Subject;
			galleryPost.Body = post.Description;
			galleryPost.Excerpt = "";
			galleryPost.PostType = PostContentType.HTML;
			galleryPost.FormattedBody = null;
			galleryPost.PostDate = DateTime.Now;
			galleryPost.UserTime = UserTime.ConvertToUserTime( galleryPost.PostDate );
			galleryPost.Name = "";

			// Categories and file data in the request are not copied, and PostDate is reset to the
			// current time on every update.
			GalleryPosts.UpdatePicture( galleryPost );
		}

		/// <summary>
		/// Deletes post with the corresponding PostID
		/// </summary>
		/// <param name="postID">PostID of the post to be deleted</param>
		[WebMethod( MessageName = "Delete", Description = "Deletes a post by the PostID", EnableSession = false ), SoapHeader( "Credentials" )]
		public void Delete( int postID )
		{
			LoginSetSection();

			CommunityServer.Galleries.Components.GalleryPost p = GalleryPosts.GetPicture( postID, false );
			if( p == null )
			{
				throw new ArgumentOutOfRangeException( "Post does not exist" );
			}
			else if( p.SectionID == currentGallery.SectionID )
			{
				GalleryPosts.DeletePicture( p );
			}
			else
			{
				throw new System.Security.SecurityException( "PostID does not match current Gallery" );
			}
		}

		/// <summary>
		/// Returns an array of Category names associated with the current gallery
		/// </summary>
		[WebMethod( MessageName = "GetCategories", Description = "Returns a list of category names for the current Gallery", EnableSession = false ), SoapHeader( "Credentials" )]
		public System.String[] GetCategories()
		{
			LoginSetSection();

			// Category names come from the current gallery only.
			ArrayList categories = new ArrayList( PostCategories.GetCategories( currentGallery.SectionID, true, true, -1, false ) );
			string[] categoryNames = new string[categories.Count];
			for( int n = 0; n < categories.Count; n++ )
			{
				categoryNames[n] = ( ( PostCategory )categories[n] ).Name;
			}

			return categoryNames;
		}

		public struct Album
		{
			public int ID;
			public string Name;
			public int PhotoCount;
			public Album[] Albums;
		}

		/// <summary>
		/// GetAlbumHeirarchy (no cache yet)
		/// </summary>
		/// <remarks>
		/// CategoryID = 0 is assumed to be the root category in the database
		/// </remarks>
		/// <returns>The Album tree, which is recursively calling itself</returns>
		[WebMethod( MessageName = "GetAlbumHeirarchy", Description = "Returns a heirarchical list of Albums in the current gallery", EnableSession = false ), SoapHeader( "Credentials" )]
		public Album[] GetAlbumHeirarchy()
		{
			LoginSetSection();

			List<PostCategory> postCategories = PostCategories.GetCategories( currentGallery.SectionID, false, false, -1 );
			PostCategory.SortBy = currentGallery.CategorySortBy;
			postCategories.Sort();

			ArrayList postHeirarchy = new ArrayList();

			ArrayList parentIDs = new ArrayList();
			// 0 counts as a valid parent so top-level albums stay under the root.
			parentIDs.Add( 0 );
			foreach( PostCategory p in postCategories )
			{
				parentIDs.Add( p.CategoryID );
			}

			foreach( PostCategory p in postCategories )
			{
				// An album whose parent is not in this gallery is moved to the root, so the tree
				// has no orphans.
				if( !parentIDs.Contains( p.ParentID ) )
				{
					p.ParentID = 0;
				}
				postHeirarchy.Add( p );
			}

			// This extra category stands for the gallery itself; its CategoryID stays at the
			// default, which the loop below expects to be 0 for the root.
			PostCategory photoCategory = new PostCategory();
			photoCategory.Name = currentGallery.Name;
			photoCategory.TotalThreads = currentGallery.PostCount;
			photoCategory.IsEnabled = true;
			postHeirarchy.Add( photoCategory );

			// Copy the list of categories into a DataTable.
			DataTable categoryTable = CADataConverter.ToDataTable( postHeirarchy, typeof( CommunityServer.Components.PostCategory ) );
			foreach( DataRow category in categoryTable.Rows )
			{
				// The root gets a null ParentID, so it is the only row without a parent, and the
				// self-referencing relation below accepts every other row.
				if( category["CategoryID"].ToString() == "0" ) category["ParentID"] = System.DBNull.Value;
			}

			// Create the data set and the relation.
			DataSet ds = new DataSet();
			ds.Tables.Add( categoryTable );
			ds.Relations.Add( "NodeRelation",
								ds.Tables[0].Columns["CategoryID"],
								ds.Tables[0].Columns["ParentID"] );

			Album album = new Album();
			album.Albums = new Album[0];
			// Only the root row is expanded; its own name and count are filled in, but only its
			// child albums are returned.
			foreach( DataRow category in categoryTable.Rows )
			{
				if( category.IsNull( "ParentID" ) )
				{
					album.ID = int.Parse( category["CategoryID"].ToString() );
					album.Name = category["Name"].ToString();
					album.PhotoCount = int.Parse( category["TotalThreads"].ToString() );
					PopulateAlbum( category, ref album );
				}
			}
			return album.Albums;
		}


		protected void PopulateAlbum( DataRow dbRow, ref Album album )
		{
			ArrayList albums = new ArrayList();
			// Recursion follows the relation, so the depth equals the album depth; the orphan fix
			// above keeps each album reachable from the root.
			foreach( DataRow category in dbRow.GetChildRows( "NodeRelation" ) )
			{
				Album a = new Album();
				a.ID = int.Parse( category["CategoryID"].ToString() );
				a.Name = category["Name"].ToString();
				a.PhotoCount = int.Parse( category["TotalThreads"].ToString() );
				PopulateAlbum( category, ref a );
				albums.Add( a );
			}
			album.Albums = ( Album[] )albums.ToArray( typeof( Album ) );
		}

		protected Album CreateAlbumFromPostCategory( PostCategory category )
		{
			Album album = new Album();
			album.ID = category.CategoryID;
			album.Name = category.Name;
			album.PhotoCount = category.TotalThreads;
			return album;
		}


		protected override void AllocateSection()
		{
			// A gallery name is required, because every section-bound method works on the gallery
			// it selects.
			if( Globals.IsNullorEmpty( Credentials.SectionName ) )
			{
				throw new System.Security.SecurityException( "Invalid (or unsupplied) Gallery Name" );
			}

			List<Section> galleries = CommunityServer.Galleries.Galleries.GetGalleries();

			foreach( Gallery ga in galleries )
			{
				// The supplied name is lowercased before an exact match, so the stored keys are
				// assumed to be lowercase.
				if( ga.ApplicationKey == Credentials.SectionName.ToLower() )
				{
					currentGallery = ga;
					break;
				}
			}

			if( currentGallery == null )
			{
				throw new Exception( "The requested gallery does not exist" );
			}

			// Post access is checked even for read-only calls, so users who can only view the
			// gallery are refused.
			Permissions.AccessCheck( currentGallery, Permission.PostAccess, CurrentUser );
		}

		/// <summary>
		/// Get ALL of the photos in the current gallery
		/// </summary>
		/// <returns>Array of photos</returns>
		[WebMethod( MessageName = "GetPictures", Description = "Returns a list of all photos in the gallery", EnableSession = false ), SoapHeader( "Credentials" )]
		public GalleryPost[] GetPictures()
		{
			LoginSetSection();
			return GetPosts( true, null );
		}

		/// <summary>
		/// Gets a list of pictures that contain PostCategories which match the categories provided
		/// </summary>
		/// <param name="categories">A list of categories to query based upon</param>
		/// <param name="includeFileContent">If set to false, reduced network overhead is incurred.</param>
		/// <remarks>Only one call is made to the database to retrieve all posts containing the given categories</remarks>
		/// <returns>A list of pictures which match the given criteria</returns>
		[WebMethod( MessageName = "GetPicturesByTag", Description = "Returns a list of all photos for the specified tags/albums. If requested can return a light-weight list with no binary file data.", EnableSession = false ), SoapHeader( "Credentials" )]
		public GalleryPost[] GetPicturesByTag( string[] categories, bool includeFileContent )
		{
			LoginSetSection();
			return GetPosts( includeFileContent, categories );
		}

		/// <summary>
		/// Returns an individual picture and its data
		/// </summary>
		/// <param name="pictureID">The ID of the picture to retrieve</param>
		/// <returns>The information about the desired picture, and the binary data</returns>
		[WebMethod( MessageName = "GetPicture", Description = "Returns an individual photo given the Post ID", EnableSession = false ), SoapHeader( "Credentials" )]
		public GalleryPost GetPicture( int pictureID )
		{
			LoginSetSection();
			// The gallery of the post is compared with the current one before any data is
			// returned.
			CommunityServer.Galleries.Components.GalleryPost galleryPost = GalleryPosts.GetPicture( pictureID );
			if( galleryPost == null )
			{
				throw new ArgumentOutOfRangeException( "Post does not exist" );
			}
			else if( galleryPost.SectionID != currentGallery.SectionID )
			{
				throw new System.Security.SecurityException( "PostID does not match current Gallery" );
			}
			return PictureToGalleryPost( galleryPost, true );
		}


		/// <summary>
		/// Returns the pictures of the current gallery, limited to the given tags when any are supplied
		/// </summary>
		/// <param name="populateFileData">If set to true, the binary file data is included.</param>
		/// <param name="categories">The tags to query based upon, or null for all pictures</param>
		protected GalleryPost[] GetPosts( bool populateFileData, string[] categories )
		{
			GalleryThreadQuery query = new GalleryThreadQuery();
			query.SectionID = currentGallery.SectionID;
			query.ApplicationPostType = GalleryPostType.Image;
			// 99999 acts as a single page, so at most 99999 pictures come back in one call.
			query.PageSize = 99999;
			query.IncludeCategories = true;
			// An empty tag array is treated as null, so all pictures are returned.
			if( categories != null && categories.Length > 0 )
			{
				query.Tags = categories;
			}

			List<Post> posts = GalleryPosts.GetPictures( query ).Threads;

			GalleryPost[] result = new GalleryPost[posts.Count];
			for( int i = 0; i < posts.Count; i++ )
			{
				result[i] = PictureToGalleryPost( ( CommunityServer.Galleries.Components.GalleryPost )posts[i], populateFileData );
			}

			return result;
		}


		protected GalleryPost PictureToGalleryPost( CommunityServer.Galleries.Components.GalleryPost galleryPost, bool populateFileData )
		{
			// The attachment is loaded even when file data is not wanted, because the filename
			// comes from it.
			PostAttachment postData = GalleryPosts.GetPictureData( galleryPost );

			GalleryPost p = new GalleryPost();
			p.PostID = galleryPost.PostID;
			p.Subject = galleryPost.Subject;
			p.Description = galleryPost.FormattedBody;
			p.Filename = postData.FileName;
			if( galleryPost.Categories != null && galleryPost.Categories.Length > 0 )
			{
				p.Categories = galleryPost.Categories;
			}
			if( populateFileData )
			{
				p.PictureData = new byte[postData.Content.Length];
				// The stream is read in one call, cast to int; this assumes the whole file arrives
				// at once and is under 2 GB.
				postData.Content.Read( p.PictureData, 0, ( int )postData.Content.Length );
				p.FileSize = postData.Content.Length;
			}
			return p;
		}


		[WebMethod( MessageName = "GetAlbumPictures", Description = "Returns a list of Photos in the specified album in the current gallery", EnableSession = false ), SoapHeader( "Credentials" )]
		public GalleryPost[] GetAlbumPictures( int albumID )
		{
			LoginSetSection();

			GalleryThreadQuery query = new GalleryThreadQuery();
			query.SectionID = currentGallery.SectionID;
			// Only pictures in that album of the current gallery are returned, always with their
			// file data.
			query.CategoryID = albumID;
			query.ApplicationPostType = GalleryPostType.Image;
			query.IncludeCategories = true;
			query.PageSize = 99999;

			List<Post> galleryPosts = GalleryPosts.GetPictures( query ).Threads;

			GalleryPost[] pList = new GalleryPost[galleryPosts.Count];
			for( int i = 0; i < galleryPosts.Count; i++ )
			{
				pList[i] = PictureToGalleryPost( ( CommunityServer.Galleries.Components.GalleryPost )galleryPosts[i], true );
			}

			return pList;
		}

		/// <summary>
		/// Returns an array of strings which represent the currently support file extensions for uploads
		/// </summary>
		/// <remarks>
		/// Clients are encouraged to call this before each upload so that they are able to determine which files are allowed
		/// to be submitted.
		/// </remarks>
		/// <returns>An array of the supported file extensions</returns>
		[WebMethod( MessageName = "GetSupportedExtensions", Description = "Returns a list of file extensions that are allowed to be uploaded", EnableSession = false ), SoapHeader( "Credentials" )]
		public string[] GetSupportedFileExtensions()
		{
			Login();

			GalleryAttachmentSettings settings = GalleryConfiguration.Instance().AttachmentSettings;
			// The setting is split on commas only, so spaces around entries stay in the returned
			// strings.
			return settings.Extensions.Split( new char[]{','} );
		}

		/// <summary>
		/// Determines if the current gallery is using tags (or categories) for classification
		/// </summary>
		[WebMethod( MessageName = "IsGalleryUsingTags", Description = "Determines if the gallery categorization type", EnableSession = false ), SoapHeader( "Credentials" )]
		public GalleryService.CategorizationType GetGalleryCategorizationType()
		{
			LoginSetSection();

			// The gallery is loaded again by its ID, and anything other than Album is reported as
			// Tag.
			Gallery gallery = CommunityServer.Galleries.Galleries.GetGallery( currentGallery.SectionID );
			if( gallery.CategorizationType == CommunityServer.Galleries.Components.CategorizationType.Album )
			{
				return CategorizationType.Album;
			}
			return CategorizationType.Tag;
		}
	}
}
