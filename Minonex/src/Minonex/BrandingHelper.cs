using System;
using System.IO;
using System.Web;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH;

/// <summary>
/// Finds the branding files (style sheet, banner, logo) of the panel's levels. The engine keeps the
/// files each level uploaded (BrandingForm); a login's own are fetched once into the web application's
/// "brandingfiles" folder (session/&lt;session&gt;/&lt;login&gt;/) and dropped at logout. Without them the
/// files of that folder stand: the ISP's in isp/, a site's own ones in org/&lt;site&gt;/. A file type is
/// named after the level and kind ("OrganizationCss" is OrganizationCss.css).
/// </summary>
public class BrandingHelper
{
	/// <summary>Starts the uploaded name of a logo that stands at the right of the banner (BrandingForm.UploadLogoFile).</summary>
	public const string RightLogoMark = "RI0549";

	private static BrandingHelper instance = new BrandingHelper();

	public static BrandingHelper getInstance()
	{
		return instance;
	}

	/// <summary>The URL of the branding file of the given type for the current login (args: unused name parts of the caller).</summary>
	public string GetBrandingFile(string[] args, string fileType)
	{
		string file = fileType + (fileType.EndsWith("Css") ? ".css" : ".gif");
		string root = HttpRuntime.AppDomainAppVirtualPath;
		root = (root == null ? "" : root.TrimEnd('/')) + "/brandingfiles/";
		string folder = LoginFolder();
		if (folder != null)
		{
			string own = Path.Combine(Path.Combine(BrandingPath, folder.Replace('/', Path.DirectorySeparatorChar)), file);
			if (!File.Exists(own))
			{
				byte[] contents = null;
				try { contents = ConnectionManager.CurrentProvEngine().ReadBrandingBlob(fileType); }
				catch (Exception) {}
				if (contents != null && contents.Length > 0)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(own));
					File.WriteAllBytes(own, contents);
				}
			}
			if (File.Exists(own))
				return root + folder + "/" + file;
		}
		string site = fileType.StartsWith("Organization") ? Globals.WorkingDomain : null;
		if (site != null && site != "")
		{
			string own = "org/" + site + "/" + file;
			if (File.Exists(Path.Combine(BrandingPath, own.Replace('/', Path.DirectorySeparatorChar))))
				return root + own;
		}
		return root + "isp/" + file;
	}

	/// <summary>"right" when the login's logo of the type stands at the right of the banner, else "left".</summary>
	public string getLogoPosition(string fileType)
	{
		string name = (string)ConnectionManager.CurrentProvEngine().ReadBrandingConfig(fileType)["value"];
		return name != null && name.StartsWith(RightLogoMark) ? "right" : "left";
	}

	/// <summary>The name under which the level's own file of the type was uploaded.</summary>
	public string getuploadedFileName(string fileType)
	{
		string name = (string)ConnectionManager.CurrentProvEngine().DownloadBrandingConfig(fileType)["value"];
		return name != null && name.StartsWith(RightLogoMark) ? name.Substring(RightLogoMark.Length) : name;
	}

	/// <summary>Drops the copies of the current login's branding files (at logout).</summary>
	public void deleteUserBrandingFile()
	{
		string folder = LoginFolder();
		if (folder == null)
			return;
		string path = Path.Combine(BrandingPath, folder.Replace('/', Path.DirectorySeparatorChar));
		if (Directory.Exists(path))
			Directory.Delete(path, true);
	}

	/// <summary>The HTML the ISP put on the home page of a level ("siteadmin", "useradmin"): brandingfiles/isp/&lt;level&gt;.html; null when there is none.</summary>
	public static string GetISPCustomizedHtml(string level)
	{
		string file = Path.Combine(Path.Combine(BrandingPath, "isp"), level + ".html");
		return File.Exists(file) ? File.ReadAllText(file) : null;
	}

	private static string BrandingPath
	{
		get { return Path.Combine(Globals.ExactApplicationPath, "brandingfiles"); }
	}

	/// <summary>The folder (below brandingfiles) of the copies of the current login's files; null without a session or login.</summary>
	private static string LoginFolder()
	{
		HttpContext context = HttpContext.Current;
		if (context == null || context.Session == null || ConnectionManager.IsStackEmpty)
			return null;
		LoginInfo login = ConnectionManager.CurrentProvEngine().Login;
		if (login == null || login.user == null)
			return null;
		char[] name = login.user.ToCharArray();
		for (int i = 0; i < name.Length; i++)
			if (!Char.IsLetterOrDigit(name[i]))
				name[i] = '_';
		return "session/" + context.Session.SessionID + "/" + new string(name);
	}
}
