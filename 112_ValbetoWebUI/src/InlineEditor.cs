/*
 * Abstract base for client-side editors. Subclasses supply the names of JavaScript functions and a
 * minimum size. Pre-render turns these into a startup script that attaches a
 * Valbeto.InlineEditors.Editor to the element whose id is this control's ClientID, and panels
 * point their client panel at that same element.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Valbeto.Web.UI
{
	public abstract class InlineEditor : Control {

		protected abstract string SetInlineEditorPanelAndParameterFunction { get; }
		protected abstract string GetContentClientFunction { get; }
		protected abstract string SetContentClientFunction { get; }
		protected abstract string GetStyledContextElementClientFunction { get; }
		protected abstract string SetFocusClientFunction { get; }
		protected abstract string ResizeClientFunction { get; }
		protected abstract int MinimumWidth { get; }
		protected abstract int MinimumHeight { get; }

		protected string ContainerID { get { return this.ClientID + @"_Container"; } }

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			ClientScripts.RegisterScriptsForInlineEditor(this.Page);
			// Registered at most once per ClientID. Argument {8} is the element id, and {0} to {7}
			// fill the options object: each empty function name is sent as null, and the minimum
			// sizes are sent as integers.
			if (! this.Page.IsStartupScriptRegistered(this.ClientID)){
				this.Page.RegisterStartupScript(this.ClientID, string.Format("document.getElementById('{8}').editor = new Valbeto.InlineEditors.Editor(document.getElementById('{8}'), {{setInlineEditorPanelAndParameterFunction : {0}, getContent : {1}, setContent : {2}, getStyledContextElement : {3}, setFocus : {4}, resize : {5}, minimumWidth:{6}, minimumHeight:{7}}});", new object[]{this.SetInlineEditorPanelAndParameterFunction == string.Empty ? "null" : this.SetInlineEditorPanelAndParameterFunction, this.GetContentClientFunction == string.Empty ? "null" : this.GetContentClientFunction, this.SetContentClientFunction == string.Empty ? "null" : this.SetContentClientFunction, this.GetStyledContextElementClientFunction == string.Empty ? "null" : this.GetStyledContextElementClientFunction, this.SetFocusClientFunction == string.Empty ? "null" : this.SetFocusClientFunction, this.ResizeClientFunction == string.Empty ? "null" : this.ResizeClientFunction, this.MinimumWidth.ToString(), this.MinimumHeight.ToString(), ClientID}));
			}
		}

		protected override void Render(HtmlTextWriter writer){

			// Children are wrapped in a div whose id is ClientID plus "_Container".
			writer.Write(@"<div id=""{0}"" class=""mfe"">", this.ContainerID);
			this.RenderChildren(writer);
			writer.Write(@"</div>");
		}
	}
}
