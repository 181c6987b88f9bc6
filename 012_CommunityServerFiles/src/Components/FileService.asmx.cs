/*
 * Exposes a SOAP web service for one file gallery. It can create, update and delete entries, list
 * folders (categories) flat or as a tree, and return files together with their attachment bytes.
 * Each method authenticates from the Credentials SOAP header. The methods that work inside a
 * gallery call LoginSetSection before reading currentFolder, which the AllocateSection override
 * sets by matching the header's section name against gallery application keys. Folders calls only
 * Login and lists the galleries that pass the access filter. Results are converted to the
 * CurrentFolder and FileGalleryPost structs for transport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Security;
using System.Data;

using CommunityServer.Components;
using CommunityServer.Files.Components;
using Valbeto.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// File Service
	/// </summary>
	[WebService	(	Name="FileGalleryService",
					Description="Community Server :: File Gallery Posting Web Service",
					Namespace="http://gallery.example/filegallery/services/posts/"
				)
	]
	public class FileGalleryService : CSWebServiceBase
	{
		#region Public Static Methods & Properties

		/// <summary>
		/// Tree node. ID and Name come from a category, EntryCount from its thread total, and
		/// CurrentFolders holds the child nodes.
		/// </summary>
		public struct CurrentFolder
		{
			//Root Folder
			public int ID;
			public string Name;
			public int EntryCount;
			public FileGalleryService.CurrentFolder[] CurrentFolders ;
		}

		/// <summary>
		/// Transport form of a file entry. FileData carries the whole attachment content.
		/// </summary>
		public struct FileGalleryPost
		{
			public int PostID;
			public string Subject;
			public string Description;
			public string Filename;
			public string ContentType;
			public long FileSize;
			public byte[] FileData;
			public string[] Categories;
		}
		#endregion

		#region Private Fields

		/// <summary>
		/// The gallery chosen by AllocateSection from Credentials.SectionName. It stays null until
		/// that runs.
		/// </summary>
		protected Folder currentFolder;

		#endregion
	
		#region Constructors

		public FileGalleryService()
		{

		}

		#endregion
	
		#region Folder Creation Methods
		[WebMethod	(
						MessageName="Create",
						Description="Creates a new file gallery post",
						EnableSession=false
					)
		]
		[SoapHeader	(
						"Credentials"
					)
		]
		public bool Create(FileGalleryPost post)
		{
			// Must run first, because the entry below takes its section from currentFolder.
			base.LoginSetSection();

			Entry entry = new Entry();

			entry.Username = CurrentUser.Username;
			entry.SectionID = currentFolder.SectionID;
			entry.ParentID = 0;
			entry.PostID = -1;
			entry.Subject = post.Subject;
			entry.Body = post.Description;
			entry.Excerpt = "";
			entry.PostType = PostContentType.FileUpload;
			entry.FormattedBody = null;
			entry.PostDate = DateTime.Now;
			entry.UserTime = UserTime.ConvertToUserTime(entry.PostDate);
			entry.Name="";
			
			string FileName = post.Filename;
			string attachFile = string.Empty;

            // Keeps only the text after the last backslash, so "C:\docs\a.zip" becomes "a.zip". A
            // name with no backslash, or with one only at index 0, is kept whole.
            if (FileName.LastIndexOf("\\") > 0)
			{
				attachFile = FileName.Substring(FileName.LastIndexOf("\\")+1);
			}
			else
			{
				attachFile = FileName;
			}

			// When no ContentType is supplied, the value is built from the extension: "a.zip"
			// gives "image/.zip", and a name without a dot after index 0 gives "image/x".
			string contentType = "image/";
			
			//Needs to be filled in based on the file name
			if (post.ContentType == null || post.ContentType.Length == 0)
			{
				if (attachFile.LastIndexOf(".")>0) {
					contentType +=  attachFile.Substring(attachFile.LastIndexOf("."));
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

			Entries.Create(currentFolder.SectionID, entry, Guid.Empty);

			// True is returned whenever Entries.Create completes.
			return true;
		}
		#endregion

		[WebMethod(
			MessageName="Update",
			Description="Update an existing post",
			EnableSession=false
			)
		]
		[SoapHeader	(
			"Credentials"
			)
		]
		public void Update(FileGalleryPost post)
		{
			base.LoginSetSection();

			// The entry is filled the same way as in Create, from the subject and description.
			Entry entry = new Entry();

			entry.Username = CurrentUser.Username;
			entry.SectionID = currentFolder.SectionID;
			entry.ParentID = 0;
			entry.PostID = -1;
			entry.Subject = post.Subject;
			entry.Body = post.Description;
			entry.Excerpt = "";
			entry.PostType = PostContentType.FileUpload;
			entry.FormattedBody = null;
			entry.PostDate = DateTime.Now;
			entry.UserTime = UserTime.ConvertToUserTime(entry.PostDate);
			entry.Name="";

			Entries.Update(entry, Guid.Empty);
		}

		[WebMethod(
			MessageName="Delete",
			Description="Deletes a post by the PostID",
			EnableSession=false
			)
		]
		[SoapHeader	(
						"Credentials"
					)
		]
		public void Delete( int postID )
		{
			base.LoginSetSection();
			
			// A missing post raises ArgumentOutOfRangeException, and a post from another gallery
			// raises SecurityException. A caller can therefore delete only entries of the gallery
			// named in its credentials.
			Entry post = Entries.GetEntry( postID, false );

			if (post == null) {
				throw new System.ArgumentOutOfRangeException("Post does not exist");
			} 
			else if (post.SectionID == currentFolder.SectionID )
			{
				Entries.Delete( post );
			}
			else 
			{
				throw new System.Security.SecurityException("PostID does not match current file gallery");
			}
		}

		[WebMethod(
			MessageName="GetFolders",
			Description="Returns a list of folder names for the current file gallery",
			EnableSession=false
			)
		]
		[SoapHeader	(
			"Credentials"
			)
		]
		public string[] GetFolders()
		{
			base.LoginSetSection();

			// Looks up the entry whose ID equals the gallery's section ID and returns that entry's
			// category names in the order they come back.
			Entry post = Entries.GetEntry(currentFolder.SectionID, false);

			List<PostCategory> categories = Entries.GetEntryCategories(post);

			string[] folders = new string[categories.Count];

			for(int i=0;i < categories.Count;i++)
			{
				folders[i] = categories[i].Name;
			}

			return folders;
		}

		private FileGalleryService.CurrentFolder CreateFolderFromPostCategory(PostCategory category)
		{
			// Copies the ID, name and thread total. CurrentFolders is left null.
			FileGalleryService.CurrentFolder fgFolder = new FileGalleryService.CurrentFolder();
			fgFolder.ID = category.CategoryID;
			fgFolder.Name = category.Name;
			fgFolder.EntryCount = category.TotalThreads;
			return fgFolder;
		}

		[WebMethod(MessageName		="GetFolderHeirarchy",
			Description		="Returns a heirarchical list of Folders in the current file gallery",
			EnableSession	=false
			)
		]
		[SoapHeader	(
			"Credentials"
			)
		]
		public CurrentFolder[] GetFolderHeirarchy()
		{
			base.LoginSetSection();

			List<PostCategory> categories = Entries.GetEntryCategories( Entries.GetEntry(currentFolder.SectionID), false ) ;

			
			// PostCategory.SortBy is set through the type, so it must be assigned before Sort to
			// order the list by the gallery's category sort setting.
			PostCategory.SortBy = currentFolder.CategorySortBy;
			categories.Sort();

			ArrayList list = new ArrayList();

			ArrayList parentids = new ArrayList();

			// Parent 0 stands for the gallery root. Any category whose parent is neither 0 nor
			// another listed category is reattached to the root, so the relation built below finds
			// a parent for every row.
			parentids.Add(0);

			foreach (PostCategory c in categories) 
				parentids.Add(c.CategoryID);

			foreach (PostCategory c in categories) 
			{
				if (!parentids.Contains(c.ParentID))
				{
					c.ParentID = 0;				
				}

				list.Add(c);
			}

			// The gallery itself is added as an extra category row carrying its name and thread
			// total.
			PostCategory item = new PostCategory();
			item.Name = currentFolder.Name;
			item.TotalThreads = currentFolder.TotalThreads;
			item.IsEnabled = true;

			list.Add(item);

			DataTable table = CADataConverter.ToDataTable(list, typeof(PostCategory));

			foreach (DataRow row in table.Rows)
			{
				// Rows with CategoryID 0 get a null ParentID, which gives them no parent in the
				// relation and makes them roots.
				if ( row["CategoryID"].ToString() == "0")
				{
					row["ParentID"] = DBNull.Value;
				}
			}

			DataSet ds = new DataSet();
			ds.Tables.Add(table);

			// The relation links CategoryID to ParentID so GetChildRows can walk from a row to its
			// subcategories. Adding it requires every non-null ParentID to exist as a CategoryID,
			// which the reparenting above provides.
			ds.Relations.Add("NodeRelation", ds.Tables[0].Columns["CategoryID"], ds.Tables[0].Columns["ParentID"]);

			FileGalleryService.CurrentFolder rootFolder = new FileGalleryService.CurrentFolder();
			// Starts as an empty array, so the method returns an empty array rather than null when
			// no root row exists.
			rootFolder.CurrentFolders = new FileGalleryService.CurrentFolder[0];

			// Each row with a null ParentID fills rootFolder. If several exist, the last one
			// overwrites the earlier ones.
			foreach(DataRow dbRow in ds.Tables[0].Rows)
			{
				if(dbRow.IsNull("ParentID"))
				{
					rootFolder.ID = int.Parse(dbRow["CategoryID"].ToString());
					rootFolder.Name = dbRow["Name"].ToString();
					rootFolder.EntryCount = int.Parse(dbRow["TotalThreads"].ToString());

					PopulateFolder(dbRow, ref rootFolder);
				}
			}

			// Only the root's children are returned, not the root node itself.
			return rootFolder.CurrentFolders;
		}

		// Recursively fills in children of folder.			
		private void PopulateFolder(DataRow dbRow, ref FileGalleryService.CurrentFolder folder)
		{
			// Builds children depth-first and finally replaces folder.CurrentFolders with them.
			// The parameter is passed by ref because CurrentFolder is a struct, so assigning to a
			// copy would be lost.
			ArrayList list = new ArrayList();
			
			foreach(DataRow row in dbRow.GetChildRows("NodeRelation"))
			{
				FileGalleryService.CurrentFolder child = new FileGalleryService.CurrentFolder();
				child.ID = int.Parse(row["CategoryID"].ToString());
				child.Name = row["Name"].ToString();
				child.EntryCount = int.Parse(row["TotalThreads"].ToString());

				// child is a struct, so its subtree must be filled through ref before the copy is
				// added to list.
				PopulateFolder(row, ref child);
				
				list.Add(child);
			}

			folder.CurrentFolders = (FileGalleryService.CurrentFolder[])list.ToArray(typeof(FileGalleryService.CurrentFolder));
		}

		[WebMethod	(
						MessageName="Folders",
						Description="Returns a list of file galleries the current user has post access to",
						EnableSession=false
					)
		]
		[SoapHeader	(
						"Credentials"
					)
		]
		public string[] Folders()
		{
			// Uses Login only, not LoginSetSection, because this lists all galleries rather than
			// working inside currentFolder.
			base.Login();

			List<Section> sections = CommunityServer.Files.Components.Folders.GetFolders();
			// Keeps only sections where the user has Entry_DownloadFile. Each is returned by its
			// application key, the value AllocateSection later compares with
			// Credentials.SectionName.
			sections = Sections.FilterByAccessControl(sections, Permission.Entry_DownloadFile, CurrentUser);

			string[] names = new string[sections.Count];
			for(int i = 0;i < sections.Count;i++)
			{
				names[i] = ((Folder)sections[i]).ApplicationKey;				
			}

			return names;
			
		}
		#region GetFiles
		[WebMethod]
		[SoapHeader	(
						"Credentials"
					)
		]
		public FileGalleryPost[] GetFiles()
		{
			base.LoginSetSection();

			FileGalleryThreadQuery query = new FileGalleryThreadQuery();
			query.SectionID = currentFolder.SectionID;
			query.ApplicationPostType = FileGalleryPostType.File;
			// A page size of 100 caps the number of entries one call returns.
			query.PageSize = 100;

			List<Post> list = Entries.GetEntries(query).Threads;

			FileGalleryPost[] folderPostList = new FileGalleryPost[list.Count];

			for(int i = 0;i < list.Count;i++)
			{
				folderPostList[i] = EntryToFolderPost((Entry)list[i]);
			}

			return folderPostList;
		}

		[WebMethod]
		[SoapHeader	(
						"Credentials"
					)
		]
		public FileGalleryPost GetEntry(int entryID)
		{
			base.LoginSetSection();

			Entry entry = Entries.GetEntry(entryID);

			if (entry != null && entry.SectionID != currentFolder.SectionID)
			{
				// An entry belonging to another gallery is refused before its data is read.
				throw new System.Security.SecurityException("PostID does not match current file gallery");
			}

			return EntryToFolderPost(entry);
		}
		
		[WebMethod	(
						MessageName="GetFolderEntries",
						Description="Returns a list of files in the specified folder in the current folder group",
						EnableSession=false
					)
		]
		[SoapHeader	(
						"Credentials"
					)
		]
		public FileGalleryPost[] GetFolderEntries(int folderID)
		{
			base.LoginSetSection();

			FileGalleryThreadQuery query = new FileGalleryThreadQuery();
			query.SectionID = currentFolder.SectionID;
			query.CategoryID = folderID;
			query.ApplicationPostType = FileGalleryPostType.File;
			query.IncludeCategories = true;
			query.PageSize = 100;

			List<Post> list = Entries.GetEntries(query).Threads;

			FileGalleryPost[] folderPostList = new FileGalleryPost[list.Count];

			for(int i = 0;i < list.Count;i++)
			{
				folderPostList[i] = EntryToFolderPost((Entry)list[i]);
			}

			return folderPostList;
		}

		#endregion

		private FileGalleryService.FileGalleryPost EntryToFolderPost(Entry entry)
		{
			// Loads the attachment. FileData is sized to the stream's Length and filled by a
			// single Read call, and FileSize repeats that length.
			PostAttachment attachment = Entries.GetEntryData(entry.PostID);

			FileGalleryPost post = new FileGalleryPost();
			post.PostID = entry.PostID;
			post.Subject = entry.Subject;
			post.Description = entry.FormattedBody;
			post.Filename = attachment.FileName;
			post.FileData = new byte[attachment.Content.Length];
			attachment.Content.Read(post.FileData, 0, (int)attachment.Content.Length);
			post.FileSize = attachment.Content.Length;
			
			// Categories stays null when the entry has none.
			if(entry.Categories != null && entry.Categories.Length > 0)
			{
				post.Categories = entry.Categories;
			}
			return post;
		}

		protected override void AllocateSection()
		{
			if(Globals.IsNullorEmpty(Credentials.SectionName))
			{
				// A missing section name is refused before any gallery lookup.
				throw new SecurityException("Invalid (or unsupplied) Blogname");
			}

			List<Section> sections = CommunityServer.Files.Components.Folders.GetFolders();
						
			foreach(Folder folder in sections)
			{
				// The comparison uses the lowercased header name, so "MyFiles" matches the key
				// "myfiles". The loop does not stop at a match, so the last matching gallery wins.
				if(folder.ApplicationKey == Credentials.SectionName.ToLower())
				{
					currentFolder = folder;
				}
			}

			if(currentFolder == null)
			{
				throw new Exception("The requested file gallery does not exist");
			}

			// Every method that sets a section gets this Entry_DownloadFile check on the chosen
			// gallery.
			Permissions.AccessCheck(currentFolder, Permission.Entry_DownloadFile, CurrentUser);
		}
	}
}
