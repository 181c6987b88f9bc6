using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.WVH.Skins
{
	/// <summary>
	/// The branding screen of the ISP's and a site's admin pages. For each level the page names
	/// (GetUserList: "Reseller", "Organization", "User") it offers a style sheet, a banner and a logo
	/// (rows "Level_Kind", the logo's side in "LevelLogoLocation") to upload, and per file a download and
	/// a "set default" command; the page's Action_Handler gets the commands and calls back here. The
	/// files go to the engine as branding type "LevelKind" (e.g. "UserCss"). The form is the request's own.
	/// </summary>
	public class BrandingForm
	{
		private static BrandingForm instance = new BrandingForm();
		private static readonly string[] Kinds = { "Css", "Banner", "Logo" };
		private const string FormKey = "Minonex.WVH.Skins.BrandingForm";

		public static BrandingForm GetInstance()
		{
			return instance;
		}

		/// <summary>Builds the page's branding form and its download / set default commands.</summary>
		public void RenderForm(NavBaseForm page)
		{
			page.IsMultipart = true;
			FormTable form = new FormTable();
			form.ID = "branding";
			form.Mode = Minonex.Lib.UI.FormTable.FormTableMode.Edit;
			form.Title = page._("Branding files");
			Table links = new Table();
			foreach (string level in page.GetUserList())
			{
				form.Rows.Add(new SubtitleRow(page._(level)));
				form.Rows.Add(new InputFileRow(level + "_Css", page._("Style sheet (.css)"), "", new string[] { ".css" }));
				form.Rows.Add(new InputFileRow(level + "_Banner", page._("Banner (.gif, .jpg)"), "", new string[] { ".gif", ".jpg" }));
				form.Rows.Add(new InputFileRow(level + "_Logo", page._("Logo (.gif, .jpg)"), "", new string[] { ".gif", ".jpg" }));
				DropDownListRow location = new DropDownListRow(level + "LogoLocation", page._("Logo position"));
				location.AddItem("left", page._("Left"));
				location.AddItem("right", page._("Right"));
				form.Rows.Add(location);
				foreach (string kind in Kinds)
				{
					TableRow row = new TableRow();
					TableCell cell = new TableCell();
					cell.Text = HtmlUtil.Encode(page._(level) + " " + page._(kind));
					row.Cells.Add(cell);
					row.Cells.Add(CommandCell(page, "download", page._("Download"), level + kind));
					row.Cells.Add(CommandCell(page, "setDefault", page._("Set default"), level + kind));
					links.Rows.Add(row);
				}
			}
			form.AddButton("add", page._("Upload"), true);
			form.AddButton("cancel", page._("Cancel"), false);
			form.Command += new CommandEventHandler(page.Action_Handler);
			HttpContext.Current.Items[FormKey] = form;
			Html html = new Html();
			html += form;
			html += HtmlUtil.Br();
			html += links;
			page.SetHtml(html);
		}

		private static TableCell CommandCell(NavBaseForm page, string command, string text, string type)
		{
			LinkButton link = new LinkButton();
			link.ID = command + type;
			link.Text = HtmlUtil.Encode(text);
			link.CommandName = command;
			link.CommandArgument = type;
			link.Command += new CommandEventHandler(page.Action_Handler);
			TableCell cell = new TableCell();
			cell.Controls.Add(link);
			return cell;
		}

		/// <summary>The form RenderForm built for this request.</summary>
		public FormTable GetForm()
		{
			return (FormTable)HttpContext.Current.Items[FormKey];
		}

		/// <summary>Drops the level's own file of the type, so the default stands again.</summary>
		public void HandleSetDefault(string type, NavBaseForm page, ArrayList results)
		{
			try
			{
				ConnectionManager.CurrentProvEngine().DeleteBrandingBlob(type);
				results.Add(type + ": " + page._("the default is in use again."));
			}
			catch (Exception e)
			{
				page.SetErrorMessage(e);
			}
		}

		/// <summary>Uploads a style sheet or banner as the type; extensions: the allowed ones, separated by ';'.</summary>
		public void UploadBrandingFile(HttpPostedFile file, string extensions, string type, ArrayList results)
		{
			Upload(file, extensions, type, results, "");
		}

		/// <summary>Uploads a logo; location "right" puts it at the right of the banner (BrandingHelper.getLogoPosition).</summary>
		public void UploadLogoFile(HttpPostedFile file, string extensions, string type, ArrayList results, string location)
		{
			Upload(file, extensions, type, results, location == "right" ? BrandingHelper.RightLogoMark : "");
		}

		private void Upload(HttpPostedFile file, string extensions, string type, ArrayList results, string mark)
		{
			string name = file.FileName.Substring(file.FileName.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			bool allowed = false;
			foreach (string extension in extensions.Split(';'))
				allowed |= name.ToLower().EndsWith(extension.Trim().ToLower());
			if (!allowed)
			{
				results.Add(name + ": only " + extensions + " files can be uploaded here.");
				return;
			}
			if (file.ContentLength == 0)
			{
				results.Add(name + ": the file is empty or does not exist.");
				return;
			}
			byte[] contents = new byte[file.ContentLength];
			int read = 0;
			while (read < contents.Length)
				read += file.InputStream.Read(contents, read, contents.Length - read);
			ConnectionManager.CurrentProvEngine().UploadBrandingBlob(mark + name, 1, type, contents);
			results.Add(name + ": uploaded.");
		}

		/// <summary>Shows what the upload or set default did on the page of this request.</summary>
		public void PrepPreRender(ArrayList results)
		{
			NavBaseForm page = HttpContext.Current.Handler as NavBaseForm;
			if (results == null || results.Count == 0 || page == null)
				return;
			string[] lines = new string[results.Count];
			for (int i = 0; i < lines.Length; i++)
				lines[i] = HtmlUtil.Encode((string)results[i]);
			page.SetErrorMessage(String.Join("<br>", lines));
		}
	}
}
