/*
 * Adds double-click styling to the inline editor panel. Four style strings live in view state, and
 * pre-render emits a startup script that builds the client panel with those class names and the
 * tooltip. Rendering writes a div around the content, plus the hidden field that the base class
 * reads back on postback.
 */
using System;
using System.Web.UI;
using System.Security.Permissions;
using System.Web;

namespace Valbeto.Web.UI
{
	public class DblClickInlineEditorPanel :InlineEditorPanel{

		public string CssClass {
			get { return WebControlUtils.GetStringFromViewState(this.ViewState, @"cssClass", string.Empty); }
			set { this.ViewState["cssClass"] = value; }
		}

		public string HoverCssClass {
			get { return WebControlUtils.GetStringFromViewState(this.ViewState, @"hoverCssClass", string.Empty); }
			set { this.ViewState["hoverCssClass"] = value; }
		}

		public string EditingCssClass {
			get { return WebControlUtils.GetStringFromViewState(this.ViewState, @"editingCssClass", string.Empty); }
			set { this.ViewState["editingCssClass"] = value; }
		}

		/// <summary>
		/// Unlike the other style properties, this one falls back to a fixed prompt when nothing
		/// has been set.
		/// </summary>
		public string ToolTip {
			get { return WebControlUtils.GetStringFromViewState(this.ViewState, @"toolTip", @"Double click to edit"); }
			set { this.ViewState["toolTip"] = value; }
		}

		/// <summary>
		/// Does not call base.OnPreRender, so this script replaces the base panel's registration
		/// under the same ClientID key. Style strings and the editor id are escaped for
		/// single-quoted JavaScript. The three client function settings go in unquoted, and an
		/// empty one becomes the literal null.
		/// </summary>
		protected override void OnPreRender(EventArgs e) {
			ClientScripts.RegisterScriptsForInlineEditor(this.Page);
			this.Page.RegisterStartupScript(this.ClientID, string.Format("document.getElementById('{0}').panel = new Valbeto.Panels.InlineEditorPanel('{0}', {{x : -1, y : -1, dblclickClassName:'{1}', hoverClassName : '{2}', editingClassName : '{3}', toolTip:'{4}', inlineEditor : new Valbeto.InlineEditors.Editor(document.getElementById('{5}')), fitEditorToClientWindow : {6}, screen:new Valbeto.Panels.Screen(document.getElementById('screen_' + mfmm_instanceNumber.toString()))}}).setOnEditFunction({7}).setOnSaveFunction({8}).setOnCloseFunction({9}).panel.setup(); Valbeto.Panels.register(document.getElementById('{0}').panel); if(window.onresize) {{ ait.addOnResizeFunction(function() {{window.setTimeout('if (document.getElementById(\'{0}\') && document.getElementById(\'{0}\').panel) document.getElementById(\'{0}\').panel.resize();',250)}})}} else {{window.onresize = function (){{window.setTimeout('if (document.getElementById(\'{0}\') && document.getElementById(\'{0}\').panel) document.getElementById(\'{0}\').panel.resize();',250)}}}}", new object[]{this.ClientID, WebControlUtils.EncodeForJavaScript(this.CssClass), WebControlUtils.EncodeForJavaScript(this.HoverCssClass), WebControlUtils.EncodeForJavaScript(this.EditingCssClass), WebControlUtils.EncodeForJavaScript(this.ToolTip), WebControlUtils.EncodeForJavaScript(this.InlineEditor.ClientID), this.FitEditorToWindow.ToString().ToLower(), (this.OnEditClientFunction == string.Empty ? "null" : this.OnEditClientFunction ), (this.OnSaveClientFunction == string.Empty ? "null" : this.OnSaveClientFunction ), (this.OnCloseClientFunction == string.Empty ? "null" : this.OnCloseClientFunction )}));
		}

		protected override void Render(HtmlTextWriter writer){
			
			if (this.InlineEditor == null) throw new InvalidOperationException(@"Could not find an inline editor");

			// Always a div here, whatever ContainerTagName returns.
			writer.Write(@"<div id=""{0}"">", this.ClientID);

			// Child controls take precedence; Text is written as is only when there are none.
			if (this.HasControls()){
				base.Render (writer);
			} else {
				writer.Write(this.Text);
			}
			writer.Write("</div>");
			// Named with UniqueID so that the posted value reaches LoadPostData in the base class.
			writer.Write(@"<input type=""hidden"" name=""{0}"" id=""{1}"" value=""""/>", this.UniqueID, this.ClientID);
		}
	}
}
