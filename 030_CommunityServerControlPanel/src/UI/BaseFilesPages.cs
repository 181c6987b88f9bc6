using System;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Files.Components;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>
	/// Base of a folder's pages in the file gallery: the folder comes from the SectionID query value,
	/// else from the user's folder cookie, else the user picks one on switch.aspx; the user needs the
	/// right to post in it.
	/// </summary>
	public class BaseFilesPage : PanelPage
	{
		private Folder _folder;

		public Folder CurrentFolder
		{
			get { return _folder; }
		}

		protected override void OnInit(EventArgs e)
		{
			CSContext context = CSContext.Current;
			context.ApplicationType = ApplicationType.FileGallery;
			string cookieName = CreateApplicationCookieName(context, "files");
			int sectionID = context.GetIntFromQueryString("SectionID", -1);
			HttpCookie ck = Request.Cookies[cookieName];
			if (sectionID < 1 && ck != null)
				sectionID = Globals.SafeInt(ck.Values["FolderID"], -1);
			if (sectionID > 0)
				_folder = Folders.GetFolder(sectionID);
			if (_folder != null)
			{
				ck = new HttpCookie(cookieName);
				ck.Values["FolderID"] = _folder.SectionID.ToString();
				ck.Expires = DateTime.Now.AddDays(30);
				Response.Cookies.Add(ck);
				context.QueryString["SectionID"] = _folder.SectionID.ToString();
			}
			else if (!Request.RawUrl.ToLower().Contains("switch.aspx"))
				Response.Redirect("switch.aspx");
			base.OnInit(e);
		}

		protected override void Authorize()
		{
			base.Authorize();
			if (_folder != null)
				Permissions.AccessCheck(_folder, Permission.Post, CSContext.Current.User);
			SetLocation();
		}
	}

	/// <summary>Base of the file gallery's admin pages: file administrators only.</summary>
	public class BaseFilesAdminPage : PanelPage
	{
		protected override void Authorize()
		{
			base.Authorize();
			if (!CSContext.Current.User.IsFileAdministrator)
				throw new CSException(CSExceptionType.AccessDenied);
			SetLocation();
		}
	}

	public class BaseFilesAdminControl : BaseControl
	{
		protected BaseFilesAdminPage FilesAdminPage
		{
			get { return PanelPage as BaseFilesAdminPage; }
		}
	}

	public class BaseFilesAdminGridControl : BaseGridControl
	{
		protected BaseFilesAdminPage FilesAdminPage
		{
			get { return PanelPage as BaseFilesAdminPage; }
		}
	}

	public class BaseFilesPermissionsGridControl : BasePermissionsGridControl
	{
		protected override ApplicationType ApplicationType { get { return ApplicationType.FileGallery; } }
		protected override Type PermissionType { get { return typeof(FileGalleryPermission); } }

		protected override PermissionBase GetPermission(int sectionID, Guid roleID)
		{
			return FileGalleryPermissions.GetFolderPermission(sectionID, roleID);
		}
	}
}
