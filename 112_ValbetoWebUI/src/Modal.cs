/*
 * Provides a control that writes no HTML of its own. It keeps the modal's style classes, loading
 * URL and z-index in ViewState, and during PreRender it passes itself and the page to
 * ClientScripts.RegisterScriptsForModal. The static helpers return JavaScript statement strings
 * for client event handlers. Each one wraps a call on the object returned by TCom_GetModal() in
 * eval. The open helpers pass the URL through ApplyAppPathModifier and then encode it, because it
 * ends up inside a single-quoted JavaScript string.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Valbeto.Web.UI
{
	/// <summary>
	/// With ParseChildren(false), nested markup elements are parsed as child controls instead of as
	/// property settings.
	/// </summary>
	[ParseChildren(false)]
	public class Modal : Control
	{
		/// <summary>
		/// Returns an empty string until it is set.
		/// </summary>
		public string LoadingUrl
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "LoadingUrl", string.Empty);
			}
			set
			{
				ViewState["LoadingUrl"] = value;
			}
		}
		
		/// <summary>
		/// The ViewState key is "CssClass", not the property name, so any code that reads the key
		/// directly must use "CssClass".
		/// </summary>
		public string CssClasses
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "CssClass", string.Empty);
			}
			set
			{
				ViewState["CssClass"] = value;
			}
		}

		public string TitleCssClasses
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "TitleCssClass", string.Empty);
			}
			set
			{
				ViewState["TitleCssClass"] = value;
			}
		}

		public string CloseCssClasses
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "CloseCssClass", string.Empty);
			}
			set
			{
				ViewState["CloseCssClass"] = value;
			}
		}

		public string ContentCssClasses
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "ContentCssClass", string.Empty);
			}
			set
			{
				ViewState["ContentCssClass"] = value;
			}
		}

		public string FooterCssClasses
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "FooterCssClass", string.Empty);
			}
			set
			{
				ViewState["FooterCssClass"] = value;
			}
		}

		public string ResizeCssClasses
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "ResizeCssClass", string.Empty);
			}
			set
			{
				ViewState["ResizeCssClass"] = value;
			}
		}

		public string MaskCssClasses
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "MaskCssClass", string.Empty);
			}
			set
			{
				ViewState["MaskCssClass"] = value;
			}
		}
		
		/// <summary>
		/// Defaults to 100 when no value is stored.
		/// </summary>
		public int ZIndex
		{
			get
			{
				return WebControlUtils.GetIntFromViewState(ViewState, "ZIndex", 100);
			}
			set
			{
				ViewState["ZIndex"] = value;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Registration happens before Render, so the scripts are registered even though Render
			// writes nothing.
			ClientScripts.RegisterScriptsForModal(Page, this);
		}

		/// <summary>
		/// Deliberately writes no markup; the control's effect comes only from the scripts
		/// registered in OnPreRender.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
		}

		/// <summary>
		/// The existence check means no call is made when the page has no modal object.
		/// </summary>
		public static string GetCloseScript(Page page)
		{
			return "eval(\"if (TCom_GetModal()) {TCom_GetModal().HideAndReturn();}\");";
		}
		
		/// <summary>
		/// returnValue is inserted as a raw JavaScript expression. For example, "true" produces
		/// HideAndReturn(true), and passing a string requires the caller to include the quotes, as
		/// in "'ok'".
		/// </summary>
		public static string GetCloseScript(Page page, string returnValue)
		{
			return "eval(\"if (TCom_GetModal()) {TCom_GetModal().HideAndReturn(" + returnValue + ");}\");";
		}
		
		public static string GetOpenScript(Page page, string url, int width, int height)
		{
			// With width 400 and height 300 this produces eval("TCom_GetModal().Show('<url>', 400,
			// 300);").
			return string.Format("eval(\"TCom_GetModal().Show('{0}', {1}, {2});\");",
				WebControlUtils.EncodeForJavaScript(page.Response.ApplyAppPathModifier(url)),
				width.ToString(),
				height.ToString()
				);
		}
		
		public static string GetOpenScript(Page page, string url, int width, int height, string onCloseClientFunction)
		{
			// The close handler is attached before Show, so it is in place when the modal closes.
			// onCloseClientFunction is inserted unquoted, as a function reference or expression.
			return string.Format("eval(\"TCom_GetModal().AddEventHandler('onafterclose', {3}); TCom_GetModal().Show('{0}', {1}, {2});\");",
				WebControlUtils.EncodeForJavaScript(page.Response.ApplyAppPathModifier(url)),
				width.ToString(),
				height.ToString(),
				onCloseClientFunction
				);
		}
		
		public static string GetOpenScript(Page page, string url, int width, int height, string onCloseClientFunction, int x, int y)
		{
			// The two undefined arguments fill the positions between height and the location, so x
			// and y arrive as the sixth and seventh arguments of ShowWithLocation.
			return string.Format("eval(\"TCom_GetModal().AddEventHandler('onafterclose', {3}); TCom_GetModal().ShowWithLocation('{0}', {1}, {2}, undefined, undefined, {4}, {5});\");",
				WebControlUtils.EncodeForJavaScript(page.Response.ApplyAppPathModifier(url)),
				width.ToString(),
				height.ToString(),
				onCloseClientFunction,
				x.ToString(),
				y.ToString()
				);
		}
	}
}
