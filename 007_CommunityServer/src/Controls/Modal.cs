using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A button, link or image (ModalType) that opens Url in the site's modal window
	/// (client object Valbeto_Modal) of Width x Height; Callback is called when it closes.
	/// </summary>
	public class Modal : Control, IModalButton
	{
		public virtual ModalType ModalType
		{
			get { return (ModalType)(ViewState["ModalType"] ?? ModalType.Link); }
			set { ViewState["ModalType"] = value; }
		}

		public int Width
		{
			get { return (int)(ViewState["Width"] ?? 400); }
			set { ViewState["Width"] = value; }
		}

		public int Height
		{
			get { return (int)(ViewState["Height"] ?? 300); }
			set { ViewState["Height"] = value; }
		}

		public string Url
		{
			get { return ViewState["Url"] as string ?? string.Empty; }
			set { ViewState["Url"] = value; }
		}

		public string Text
		{
			get { return ViewState["Text"] as string ?? string.Empty; }
			set { ViewState["Text"] = value; }
		}

		public string ResourceFile
		{
			get { return ViewState["ResourceFile"] as string; }
			set { ViewState["ResourceFile"] = value; }
		}

		public string ResourceName
		{
			get { return ViewState["ResourceName"] as string; }
			set { ViewState["ResourceName"] = value; }
		}

		public string Image
		{
			get { return ViewState["Image"] as string ?? string.Empty; }
			set { ViewState["Image"] = value; }
		}

		/// <summary>
		/// Client function (what, self) called when the modal closes.
		/// </summary>
		public string Callback
		{
			get { return ViewState["Callback"] as string ?? string.Empty; }
			set { ViewState["Callback"] = value; }
		}

		public string CssClass
		{
			get { return ViewState["CssClass"] as string ?? string.Empty; }
			set { ViewState["CssClass"] = value; }
		}

		private string DisplayText
		{
			get
			{
				if (!string.IsNullOrEmpty(ResourceName))
					return ResourceManager.GetString(ResourceName, ResourceFile);
				return Text;
			}
		}

		/// <summary>
		/// A button, or a link holding the text or the image, whose click opens the modal window.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			if (!string.IsNullOrEmpty(CssClass))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
			writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ModalHelper.BuildHandler(Page, Url, Width, Height, string.IsNullOrEmpty(Callback) ? "null" : Callback, true));

			if (ModalType == ModalType.Button)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
				writer.AddAttribute(HtmlTextWriterAttribute.Value, DisplayText);
				writer.RenderBeginTag(HtmlTextWriterTag.Input);
				writer.RenderEndTag();
				return;
			}

			writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			if (ModalType == ModalType.Image && !string.IsNullOrEmpty(Image))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(Image));
				writer.AddAttribute(HtmlTextWriterAttribute.Alt, DisplayText);
				writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
				writer.RenderBeginTag(HtmlTextWriterTag.Img);
				writer.RenderEndTag();
			}
			else
				writer.Write(DisplayText);
			writer.RenderEndTag();
		}

		/// <summary>
		/// Closes the modal window the page is shown in.
		/// </summary>
		public static void ClosePage(Page page)
		{
			ClosePage(page, null);
		}

		/// <summary>
		/// Closes the modal window the page is shown in, handing returnValue (a script expression)
		/// to the opener's callback.
		/// </summary>
		public static void ClosePage(Page page, string returnValue)
		{
			page.ClientScript.RegisterStartupScript(typeof(Modal), "ClosePage",
				"if (window.parent && window.parent.Valbeto_Modal) { window.parent.Valbeto_Modal.Close(" + (returnValue ?? string.Empty) + "); }", true);
		}
	}

	/// <summary>
	/// Script helpers of the site's modal window (the client object Valbeto_Modal, which the
	/// modal window control of the theme's master page provides).
	/// </summary>
	public static class ModalHelper
	{
		/// <summary>
		/// The onclick script that opens url in the modal window; callback is a client function
		/// (or "null"); returnFalse ends the script with "return false;".
		/// </summary>
		public static string BuildHandler(Page page, string url, int width, int height, string callback)
		{
			return BuildHandler(page, url, width, height, callback, true);
		}

		public static string BuildHandler(Page page, string url, int width, int height, string callback, bool returnFalse)
		{
			if (page != null)
				url = page.ResolveUrl(url);
			string script = string.Format("Valbeto_Modal.Open('{0}', {1}, {2}, {3});", JavaScript.Encode(url), width, height, string.IsNullOrEmpty(callback) ? "null" : callback);
			return returnFalse ? script + " return false;" : script;
		}
	}
}
