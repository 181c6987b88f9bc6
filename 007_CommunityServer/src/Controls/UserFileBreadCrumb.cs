using System;
using System.IO;
using System.Collections.Generic;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a breadcrumb for the user file gallery.
	/// </summary>
	public class UserFileBreadCrumb : PreTemplatedBreadCrumb
	{
		/// <summary>
		/// Gets or sets the datasource for the control to be set by framework or set manually in code.
		/// </summary>
		/// <value>Datasource for the control in the form of a list of <see cref="CSLink" /></value>
		public override object DataSource
		{
			get
			{
				// The list is built once and cached in base.DataSource, so later reads return the
				// same trail; a value set explicitly is never rebuilt.
				if(base.DataSource == null)
				{
					List<CSLink> links = new List<CSLink>();
					
					UserFile userFile = CSControlUtility.Instance().GetCurrentUserFile( this );
					UserFolder userFolder;

					// A current file takes precedence: its folder is looked up from the file's own
					// path rather than from the page's folder context.
					if ( userFile != null )
						userFolder = UserFiles.GetUserFolder( userFile.UserID, userFile.Path );
					else
				    	userFolder = CSControlUtility.Instance().GetCurrentUserFolder( this );

					if ( userFolder != null )
					{
						SiteUrls urls = SiteUrls.Instance();

						string path = string.Empty;

						links.Add( new CSLink( String.Format( CommunityServer.Components.ResourceManager.GetString( "UserFilesBrowseableList_Name" ), Users.GetUser(userFolder.UserID, false).DisplayName ), urls.ViewUserFolder(userFolder.UserID, "") ) );

						// Empty parts from leading, trailing or doubled separators are skipped, so
						// a root folder yields only the owner link. Example: "a\b" gives links for
						// "a" then "a\b".
						foreach ( string pathPart in userFolder.Path.Split( Path.DirectorySeparatorChar ) )
						{
							if ( !String.IsNullOrEmpty( pathPart ) )
							{
								path = Path.Combine( path, pathPart );

								links.Add( new CSLink( pathPart, urls.ViewUserFolder( userFolder.UserID, path ) ) );
							}
						}

						if ( userFile != null )
							links.Add( new CSLink( userFile.Name, urls.ViewUserFile( userFile.UserID, userFile.Path, userFile.Name ) ) );
					}

					// Stored even when empty, so an unresolved folder yields an empty trail rather
					// than a second lookup.
					base.DataSource = links;
				}

				return base.DataSource;
			}
			set{ base.DataSource = value; }
		}
	}
}
