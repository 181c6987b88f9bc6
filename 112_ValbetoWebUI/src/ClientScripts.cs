using System;
using System.Web.UI;
using System.IO;

namespace Valbeto.Web.UI
{
	/// <summary>
	/// Registers common client scripts.
	/// </summary>
	public class ClientScripts {
		internal static string scriptLocation = @"scripts";
		internal static string popupMenu = @"Valbeto.Popups";
		internal static string popupPanel = @"Valbeto.Panels";
		internal static string tabs = @"Valbeto.Tabs";
		internal static string tabbedPanes = @"Valbeto.TabbedPanes";
		internal static string inlineEditor = @"Valbeto.InlineEditors";
		internal static string modal = @"Valbeto.Modals";

		public ClientScripts(){}

		/// <summary>
		/// Register client scripts for context popups.
		/// </summary>
		/// <param name="page">The containing <see cref="Page"/>.</param>
		public static void RegisterScriptsForPopupMenu(Page page){
			RegisterScriptsForPopupPanel(page);
			RegisterClientScript(page, popupMenu);
		}

		/// <summary>
		/// Registers the client scripts for popup panel <see cref="Control"/>.
		/// </summary>
		/// <param name="page">The containing <see cref="Page"/>.</param>
		public static void RegisterScriptsForPopupPanel(Page page){
			RegisterClientScript(page, popupPanel);
		}

		/// <summary>
		/// Registers the client scripts for tab set <see cref="Control"/>.
		/// </summary>
		/// <param name="page">The containing <see cref="Page"/>.</param>
		public static void RegisterScriptsForTabSet(Page page){
			RegisterClientScript(page, tabs);
		}

		/// <summary>
		/// Registers the client scripts for tabbed panes <see cref="Control"/>.
		/// </summary>
		/// <param name="page">The containing <see cref="Page"/>.</param>
		public static void RegisterScriptsForTabbedPanes(Page page){
			RegisterScriptsForTabSet(page);
			RegisterClientScript(page, tabbedPanes);
		}

		/// <summary>
		/// Registers the client scripts for inline editor.
		/// </summary>
		/// <param name="page">The containing <see cref="Page"/>.</param>
		public static void RegisterScriptsForInlineEditor(Page page){
			RegisterScriptsForPopupPanel(page);
			RegisterClientScript(page, inlineEditor);
		}

		private static string modalRegistrationTemplate = "new Valbeto.Modal({{loadingUrl : '{0}', cssClasses : {1}, titleCssClasses : {2}, closeCssClasses : {3}, contentCssClasses : {4}, footerCssClasses : {5}, resizeCssClasses : {6}, maskCssClasses : {7}, zIndex : {8}}});";
		/// <summary>
		/// Registers the client scripts and initialization script for the modal.
		/// </summary>
		/// <param name="page">The containing <see cref="Page"/>.</param>
		/// <param name="modal">The modal to initialize.</param>
		public static void RegisterScriptsForModal(Page page, Modal modal){
			RegisterClientScript(
				page,
				ClientScripts.modal,
				string.Format(
					ClientScripts.modalRegistrationTemplate,
					new object[]{
						WebControlUtils.EncodeForJavaScript(page.Response.ApplyAppPathModifier(modal.LoadingUrl)),
						WebControlUtils.StringCollectionToJsArray(modal.CssClasses),
						WebControlUtils.StringCollectionToJsArray(modal.TitleCssClasses),
						WebControlUtils.StringCollectionToJsArray(modal.CloseCssClasses),
						WebControlUtils.StringCollectionToJsArray(modal.ContentCssClasses),
						WebControlUtils.StringCollectionToJsArray(modal.FooterCssClasses),
						WebControlUtils.StringCollectionToJsArray(modal.ResizeCssClasses),
						WebControlUtils.StringCollectionToJsArray(modal.MaskCssClasses),
						modal.ZIndex.ToString()
					}
				)
			);

		}

		internal static void RegisterClientScript(Page page, string pageKey){
			RegisterClientScript(page, pageKey, null);
		}
		internal static void RegisterClientScript(Page page, string pageKey, string scriptBlock){
			string scriptLocation = Path.Combine(Path.Combine(page.Response.ApplyAppPathModifier(ClientScripts.ScriptProcessorPath()), ClientScripts.scriptLocation), pageKey + ".js").Replace(@"\",@"/");

			if (! page.IsClientScriptBlockRegistered(pageKey)){
				if (scriptBlock != null && scriptBlock != string.Empty){
					page.RegisterClientScriptBlock(pageKey, "<script type=\"text/javascript\" language=\"JavaScript\" src=\"" + scriptLocation + "\"></script><script type=\"text/javascript\" language=\"JavaScript\">" + scriptBlock + "</script>");
				} else {
					page.RegisterClientScriptBlock(pageKey, "<script type=\"text/javascript\" language=\"JavaScript\" src=\"" + scriptLocation + "\"></script>");
				}
			}
		}

		internal static string ScriptProcessorPath(){
			string scriptUrl = System.Configuration.ConfigurationSettings.AppSettings["Valbeto.Evolution.Extensibility.ScriptProcessorPath"];
			
			if (scriptUrl == null || scriptUrl == string.Empty)
				throw new System.InvalidOperationException("The ResourceProcessorPathAppSetting could not be determined.  In order to use Valbeto.Web.UI.ClientScripts please set your web.config to include add a resource processor tag containing this information.  For more information about resource processor tags see the manual.");
			
			return scriptUrl;
		}
	}
}
