/*
 * A data control for a single user file, which takes the file from DataSource or, when none is
 * set, from the current context. GetHyperLink builds a link according to LinkTo: the file's view
 * page, its download URL, or the view page of the next or previous file in the same folder.
 * Neighbouring files are found by sorting by name in ascending order, and the link wraps around at
 * either end. With no file, or a LinkTo value that has no case, it returns null.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using SortOrder = CommunityServer.Components.SortOrder;

namespace CommunityServer.Controls
{
	public class UserFileData : ObjectDataBase
	{
		private UserFile _userFile;

		protected override System.Web.UI.WebControls.HyperLink GetHyperLink()
		{
			UserFile file = DataSource as UserFile;

			if (file == null)
			{
				return null;
			}

			CSControlUtility.Instance().GetCurrentCSContext(Page);

			HyperLink link = null;

			switch (LinkTo)
			{
				case UserFileLinkTo.View:
					link = new HyperLink();
					link.NavigateUrl = SiteUrls.Instance().ViewUserFile(file.UserID, file.Path, file.Name);
					break;
				case UserFileLinkTo.Download:
					link = new HyperLink();
					link.NavigateUrl = file.Url;
					break;
				case UserFileLinkTo.ViewNextFile:
					// Files without a path are listed from the user's root; all others are listed
					// from the folder at that path.
					System.Collections.Generic.List<UserFile> nextFiles = string.IsNullOrEmpty(file.Path)
						? UserFiles.GetUserFiles(file.UserID)
						: UserFiles.GetUserFiles(UserFiles.GetUserFolder(file.UserID, file.Path));

					nextFiles.Sort(new UserFileSorter(UserFileSortBy.Name, SortOrder.Ascending));

					int nextFileIndex = -1;

					for (int i = 0; i < nextFiles.Count; i++)
					{
						// Files are matched by name alone within the listed folder.
						if (nextFiles[i].Name == file.Name)
						{
							nextFileIndex = i;
							break;
						}
					}

					// Example: for names a, b and c, the link from b goes to c, and from c it
					// wraps round to a; a file that is not found in the list also links to the
					// first file.
					if (nextFileIndex >= 0 && nextFileIndex < nextFiles.Count - 1)
					{
						link = new HyperLink();
						link.NavigateUrl = SiteUrls.Instance().ViewUserFile(file.UserID, file.Path, nextFiles[nextFileIndex + 1].Name);
					}
					else if (nextFiles.Count > 0)
					{
						link = new HyperLink();
						link.NavigateUrl = SiteUrls.Instance().ViewUserFile(file.UserID, file.Path, nextFiles[0].Name);
					}
					else
					{
						// An empty folder hides the control and leaves the link null.
						AutomatedVisible = false;
					}
					break;

				case UserFileLinkTo.ViewPreviousFile:
					System.Collections.Generic.List<UserFile> prevFiles = string.IsNullOrEmpty(file.Path)
						? UserFiles.GetUserFiles(file.UserID)
						: UserFiles.GetUserFiles(UserFiles.GetUserFolder(file.UserID, file.Path));

					prevFiles.Sort(new UserFileSorter(UserFileSortBy.Name, SortOrder.Ascending));

					int prevFileIndex = -1;

					for (int i = 0; i < prevFiles.Count; i++)
					{
						if (prevFiles[i].Name == file.Name)
						{
							prevFileIndex = i;
							break;
						}
					}

					// Example: for names a, b and c, the link from b goes to a, and from a it
					// wraps round to c, as it also does when the file is not found.
					if (prevFileIndex >= 1)
					{
						link = new HyperLink();
						link.NavigateUrl = SiteUrls.Instance().ViewUserFile(file.UserID, file.Path, prevFiles[prevFileIndex - 1].Name);
					}
					else if (prevFiles.Count > 0)
					{
						link = new HyperLink();
						link.NavigateUrl = SiteUrls.Instance().ViewUserFile(file.UserID, file.Path, prevFiles[prevFiles.Count - 1].Name);
					}
					else
					{
						AutomatedVisible = false;
					}
					break;
			}

			return link;
		}

		public override object DataSource
		{
			get
			{
				if (_userFile == null)
				{
					_userFile = CSControlUtility.Instance().GetCurrentUserFile(this);
				}

				return _userFile;
			}
			set
			{
				// Null and every other type throw, so the lazy lookup in the getter applies only
				// while nothing has been assigned.
				if(value is UserFile)
				{
					_userFile = (UserFile)value as UserFile;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid UserFile object");
				}
			}
		}

		public UserFileLinkTo LinkTo
		{
			// Defaults to Nothing, which matches no case in GetHyperLink and so produces no link.
			get { return (UserFileLinkTo) (ViewState["LinkTo"] ?? UserFileLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
