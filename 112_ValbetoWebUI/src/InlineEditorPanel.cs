/*
 * Shows text or child controls inside a container and pairs them with an inline editor found by
 * id. Pre-render registers a startup script that attaches a client panel to the container.
 * Rendering emits the container and a hidden field named with UniqueID, which comes back on
 * postback through LoadPostData.
 */
using System;
using System.Web.UI;
using System.Collections.Specialized;
using System.Security.Permissions;
using System.Web;

namespace Valbeto.Web.UI
{
	public class InlineEditorPanel : Control, IPostBackDataHandler {

		public void RaisePostDataChangedEvent(){
		}

		/// <summary>
		/// Only a value starting with "wrote:" changes Text: the six prefix characters are dropped
		/// and the rest is URL-decoded, so "wrote:a%20b" becomes "a b". Returning false means
		/// RaisePostDataChangedEvent is never requested.
		/// </summary>
		public bool LoadPostData(string postDataKey, NameValueCollection postCollection){
			string val = postCollection[postDataKey];
			
			if (val != null){
				if (val.StartsWith("wrote:", StringComparison.Ordinal))
					Text = HttpUtility.UrlDecode(val.Substring(6));
			}
			return false;
		}

		protected virtual string ContainerTagName { get { return @"span"; } }
		
		public string Text {
			get { return WebControlUtils.GetStringFromViewState(this.ViewState,@"text",string.Empty); }
			// Setting Text drops all child controls, so Render falls back to writing the text.
			set {
				if (this.HasControls())
					this.Controls.Clear();
				this.ViewState[@"text"] = value;
			}
		}

		public string OnEditClientFunction {
			get { return WebControlUtils.GetStringFromViewState(this.ViewState, @"onEditClientFunction", string.Empty); }
			set { this.ViewState[@"onEditClientFunction"] = value; }
		}

		public string OnSaveClientFunction {
			get { return WebControlUtils.GetStringFromViewState(this.ViewState, @"onSaveClientFunction", string.Empty); }
			set { this.ViewState[@"onSaveClientFunction"] = value; }
		}

		public string OnCloseClientFunction {
			get { return WebControlUtils.GetStringFromViewState(this.ViewState, @"onCloseClientFunction", string.Empty); }
			set { this.ViewState[@"onCloseClientFunction"] = value; }
		}
		
		public bool FitEditorToWindow {
			get { return WebControlUtils.GetBoolFromViewState(this.ViewState, @"fitEditorToWindow", false); }
			set { this.ViewState[@"fitEditorToWindow"] = value; }
		}

		public string InlineEditorId {
			get { return WebControlUtils.GetStringFromViewState(this.ViewState, @"inlineEditorId", string.Empty); }
			// Only a real change clears the cached editor, so the next read of InlineEditor
			// searches again.
			set {
				if (this.InlineEditorId != value){
					this.ViewState[@"inlineEditorId"] = value;
					this.inlineEditor = null;
				}
			}
		}

		/// <summary>
		/// Not kept in view state, so after a postback it is rebuilt from InlineEditorId.
		/// </summary>
		internal InlineEditor inlineEditor = null;
		public InlineEditor InlineEditor {
			get {
				// Searches the naming container and its descendants first, then the direct
				// children of each enclosing naming container. A match that is not an InlineEditor
				// yields null.
				if (this.inlineEditor == null && this.InlineEditorId != string.Empty)
					this.inlineEditor = WebControlUtils.FindControl(this.NamingContainer, this.InlineEditorId) as InlineEditor;

				return this.inlineEditor;
			}
			set { 
				if (value == null) throw new ArgumentNullException(@"Cannot set an InlineEditor to null");

				this.inlineEditor = value;
				// Stores the editor's ID, not its ClientID, because lookups compare against ID.
				this.ViewState["inlineEditorId"] = value.ID;
			}
		}

		protected override void OnPreRender(EventArgs e){
			base.OnPreRender (e);
			ClientScripts.RegisterScriptsForInlineEditor(this.Page);
			// InlineEditor must already resolve here, because its ClientID is read before the
			// check in Render. The resize hook waits 250 ms and checks that the element and its
			// panel still exist. It uses ait.addOnResizeFunction if window.onresize is already
			// set, and otherwise takes window.onresize.
			this.Page.RegisterStartupScript(this.ClientID, string.Format(@"document.getElementById('{0}').panel = new Valbeto.Panels.InlineEditorPanel('{0}', {{x : -1, y : -1, inlineEditor: new Valbeto.InlineEditors.Editor(document.getElementById('{1}')), fitEditorToClientWindow : {2}, screen:new Valbeto.Panels.Screen(document.getElementById('screen_' + mfmm_instanceNumber.toString()))}}).setOnEditFunction({3}).setOnSaveFunction({4}).setOnCloseFunction({5}).panel.setup(); Valbeto.Panels.register(document.getElementById('{0}').panel); if(window.onresize) {{ ait.addOnResizeFunction(function() {{window.setTimeout('if (document.getElementById(\'{0}\') && document.getElementById(\'{0}\').panel) document.getElementById(\'{0}\').panel.resize();',250)}})}} else {{window.onresize = function (){{window.setTimeout('if (document.getElementById(\'{0}\') && document.getElementById(\'{0}\').panel) document.getElementById(\'{0}\').panel.resize();',250)}}}}", new object[]{this.ClientID, WebControlUtils.EncodeForJavaScript(this.InlineEditor.ClientID), this.FitEditorToWindow.ToString().ToLower(), (this.OnEditClientFunction == string.Empty ? "null" : this.OnEditClientFunction ), (this.OnSaveClientFunction == string.Empty ? "null" : this.OnSaveClientFunction ), (this.OnCloseClientFunction == string.Empty ? "null" : this.OnCloseClientFunction )}));
		}

		protected override void Render(HtmlTextWriter writer){
			
			if (this.InlineEditor == null) throw new InvalidOperationException(@"Could not find an inline editor");

			writer.Write(@"<{0} id=""{1}"">", this.ContainerTagName, this.ClientID);

			if (this.HasControls()){
				base.Render (writer);
			} else {
				writer.Write(this.Text);
			}
			writer.Write(@"</{0}>", this.ContainerTagName);
			writer.Write(@"<input type=""hidden"" name=""{0}"" id=""{1}"" value=""""/>", this.UniqueID, this.ClientID);
		}

		protected override void AddParsedSubObject(object obj){
			if (this.HasControls()){
				base.AddParsedSubObject (obj);
				return;
			}

			// While there are no child controls, literal markup is kept as Text; a later literal
			// replaces it.
			if (obj is LiteralControl){
				this.Text = ((LiteralControl)obj).Text;
				return;
			}
			
			// When a real control arrives, pending text first becomes a LiteralControl to keep
			// document order. For example, "Hi " followed by a server control yields a literal "Hi
			// " and then that control.
			string text = this.Text;
			if (text.Length > 0){
				this.Text = string.Empty;
				base.AddParsedSubObject(new LiteralControl(text));
			}
			base.AddParsedSubObject(obj);
		}
	}
}
