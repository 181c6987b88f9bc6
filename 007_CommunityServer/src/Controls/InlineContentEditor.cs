/*
 * Inline editor that hosts a text editor filling its cell and renders it with Save and Cancel
 * buttons. It also writes a script that creates a client-side InlineContentEditor object in a
 * variable named {ClientID}_ContentEditor. CreateChildControls creates the editor. RenderChildren
 * writes the markup around the editor and passes the editor's own scripts into that object's
 * constructor: get content, set content, container node, focus and resize, each
 * JavaScript-encoded. The overridden client-function properties return Function bodies that call
 * that variable, so they only work once the rendered script block has run. OnPreRender registers
 * an embedded script resource.
 */
using System;
using System.Web.UI;
using Valbeto.Glow;

namespace CommunityServer.Controls
{
	public class InlineContentEditor : InlineEditor
	{
		private DefaultTextEditor _editor;

		protected override void CreateChildControls()
		{
			_editor = new DefaultTextEditor();
			_editor.Width = System.Web.UI.WebControls.Unit.Percentage(100);
			_editor.Height = System.Web.UI.WebControls.Unit.Percentage(100);
			_editor.ID = "Editor";

			Controls.Add(_editor);

			base.CreateChildControls();
		}

		/// <summary>
		/// Example: with ClientID "x" this yields new
		/// Function('id','p','x_ContentEditor.SetInlineEditorPanelAndParameter(id,p);'), a script
		/// string evaluated on the client. The properties below follow the same pattern.
		/// </summary>
		protected override string SetInlineEditorPanelAndParameterFunction => string.Format("new Function('id','p','{0}_ContentEditor.SetInlineEditorPanelAndParameter(id,p);')", this.ClientID);

		protected override string GetContentClientFunction => string.Format("new Function('return {0}_ContentEditor.GetContent();')", this.ClientID);

		protected override string SetContentClientFunction => string.Format("new Function('c','{0}_ContentEditor.SetContent(c);')", this.ClientID);

		protected override string GetStyledContextElementClientFunction => string.Format("new Function('return {0}_ContentEditor.GetStyleContextElement();')", this.ClientID);

		protected override string SetFocusClientFunction => string.Format("new Function('{0}_ContentEditor.Focus();')", this.ClientID);

		protected override string ResizeClientFunction => string.Format("new Function('w','h','{0}_ContentEditor.Resize(w,h);')", this.ClientID);

		protected override int MinimumWidth => 200;

		protected override int MinimumHeight => 50;

		public string CssClass
		{
			// Returns an empty string when unset; RenderChildren then leaves out the class
			// attribute.
			get => WebControlUtils.GetStringFromViewState(ViewState, "CssClass", string.Empty);
			set => ViewState["CssClass"] = value;
		}

		public string LinkCssClass
		{
			get => WebControlUtils.GetStringFromViewState(ViewState, "LinkCssClass", string.Empty);
			set => ViewState["LinkCssClass"] = value;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(InlineEditableContentBase), "CommunityServer.Controls.Base.InlineEditableContentBase.js");
		}

		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// Makes sure _editor exists before it is rendered and used to build the script below.
			EnsureChildControls();

			writer.Write("<div");

			if (!string.IsNullOrEmpty(CssClass))
				writer.Write(" class=\"{0}\"", CssClass);

			// The cell id {ClientID}_editor_container is the same id passed as the third
			// constructor argument in the script below.
			writer.Write("><table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td id=\"{0}_editor_container\">", this.ClientID);

			_editor.RenderControl(writer);

			writer.Write("</td></tr></table><div style=\"white-space: nowrap; padding-top: 4px;\">");

			// save / cancel buttons

			writer.Write("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\" width=\"100%\"><tr><td align=\"right\">");
			// The buttons call Save or Close on the client object named by ClientID, then return
			// false.
			writer.Write("<input type=\"button\" onclick=\"{0}.Save(); return false;\"", this.ClientID);

			if (!string.IsNullOrEmpty(this.LinkCssClass))
				writer.Write(" class=\"{0}\"", this.LinkCssClass);

			// Button captions come from the resource strings "Save" and "Cancel".
			writer.Write(" value=\"{0}\" />", CommunityServer.Components.ResourceManager.GetString("Save"));

			writer.Write("<input type=\"button\" onclick=\"{0}.Close(); return false;\"", this.ClientID);

			if (!string.IsNullOrEmpty(this.LinkCssClass))
				writer.Write(" class=\"{0}\"", this.LinkCssClass);

			writer.Write(" value=\"{0}\" />", CommunityServer.Components.ResourceManager.GetString("Cancel"));
			writer.Write("</td></tr></table></div></div>");

			// {0} is ClientID and {1} is ContainerID. {2} through {6} are editor scripts wrapped
			// as Function bodies. Each is encoded so it can sit inside a single-quoted JavaScript
			// string. The parameter names c, w and h match the names passed when the editor
			// scripts were generated.
			writer.Write(@"<script type=""text/javascript"">
// <![CDATA[
var {0}_ContentEditor = new InlineContentEditor('{0}_ContentEditor','{1}','{0}_editor_container',new Function('return {2}'),new Function('c','{3}'),new Function('return {4}'),new Function('{5}'),new Function('w','h','{6}'));
// ]]>
</script>"
				, this.ClientID
				, ContainerID
				, CommunityServer.Components.JavaScript.Encode(_editor.GetContentScript())
				, CommunityServer.Components.JavaScript.Encode(_editor.GetContentUpdateScript("c"))
				, CommunityServer.Components.JavaScript.Encode(_editor.GetContainerDomNodeScript())
				, CommunityServer.Components.JavaScript.Encode(_editor.GetFocusScript())
				, CommunityServer.Components.JavaScript.Encode(_editor.GetResizeEditorScript("w", "h")));
		}
	}
}
