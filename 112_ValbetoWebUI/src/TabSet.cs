/*
 * Server controls for a tab strip whose behaviour runs in the browser through a WATabSet script
 * object. TabSet keeps its settings in ViewState and accepts only TabSetTab children. Render
 * writes placeholder markup and a hidden state field, then registers a startup script that
 * receives the tab data built by GetTabsScript. On postback, LoadPostData reads that hidden field
 * to restore SelectedTabID, which SelectedTab resolves lazily by matching each tab's ClientID. The
 * postback registration in OnLoad is what makes ASP.NET call LoadPostData.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web.UI;

namespace Valbeto.Web.UI {
	/// <summary>
	/// With ParseChildren(false), nested markup becomes child controls, and each one passes through
	/// AddParsedSubObject.
	/// </summary>
	[
	ParseChildren(false)
	]
	public class TabSet: Control, IPostBackDataHandler {

		public string CssClass {
			get { return WebControlUtils.GetStringFromViewState(ViewState, "CssClass", string.Empty); }
			set { ViewState["CssClass"] = value; }
		}
		
		/// <summary>
		/// Passed to the client through StringCollectionToJsArray, as are the selected and hover
		/// class lists.
		/// </summary>
		public string TabCssClasses {
			get { return WebControlUtils.GetStringFromViewState(ViewState, "TabCssClasses", string.Empty); }
			set { ViewState["TabCssClasses"] = value; }
		}
		
		public string TabSelectedCssClasses {
			get { return WebControlUtils.GetStringFromViewState(ViewState, "TabSelectedCssClasses", string.Empty); }
			set { ViewState["TabSelectedCssClasses"] = value; }
		}
		
		public string TabHoverCssClasses {
			get { return WebControlUtils.GetStringFromViewState(ViewState, "TabHoverCssClasses", string.Empty); }
			set { ViewState["TabHoverCssClasses"] = value; }
		}
		
		/// <summary>
		/// Emitted as a raw JavaScript expression rather than a quoted string; when empty, null is
		/// passed instead.
		/// </summary>
		public string OnResizeClientFunction {
			get { return WebControlUtils.GetStringFromViewState(ViewState, "OnResizeClientFunction", string.Empty); }
			set { ViewState["OnResizeClientFunction"] = value; }
		}
		
		public bool EnableResizing {
			get { return WebControlUtils.GetBoolFromViewState(ViewState, "EnableResizing", true); }
			set { ViewState["EnableResizing"] = value; }
		}

		/// <summary>
		/// Same collection as Controls, so Render and GetTabsScript skip any entry that is not a
		/// TabSetTab.
		/// </summary>
		public ControlCollection Tabs {
			get { return this.Controls; }
		}

		/// <summary>
		/// Holds the ClientID of the selected tab, as restored from the hidden field in
		/// LoadPostData.
		/// </summary>
		internal string SelectedTabID {
			get { return WebControlUtils.GetStringFromViewState(ViewState, "SelectedTabID", string.Empty); }
			set { ViewState["SelectedTabID"] = value; }
		}

		/// <summary>
		/// Per-request cache; the lookup below runs only while this is null and an ID is stored.
		/// </summary>
		TabSetTab _SelectedTab = null;
		public TabSetTab SelectedTab {
			get {
				if (_SelectedTab == null && SelectedTabID != String.Empty) {
					// Children must exist before they are scanned for a matching ClientID.
					EnsureChildControls();

					foreach(Control control in this.Controls) {
						TabSetTab tab = control as TabSetTab;
						if (tab != null && tab.ClientID == SelectedTabID) {
							_SelectedTab = tab;
							break;
						}
					}
				}
				return _SelectedTab;
			}
			set {
				_SelectedTab = value;

				// Only null clears the stored ID; a non-null tab is cached for this request
				// without being written to SelectedTabID.
				if (_SelectedTab == null)
					SelectedTabID = null;
			}
		}

		#region Events

		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);
			// Without this, LoadPostData would not be called and the selection would be lost on
			// postback.
			this.Page.RegisterRequiresPostBack(this);
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender (e);
			// Registers the shared client scripts ahead of the startup call that Render emits.
			Valbeto.Web.UI.ClientScripts.RegisterScriptsForTabSet(this.Page);
		}

		protected override void Render(HtmlTextWriter writer) {
			// For ClientID "ts1", the ids written are ts1-container, ts1-selection and ts1, and
			// the script arguments below refer to these.
			writer.Write("<ul class=\"tabs\" id=\"{0}-container\"><li style=\"visibility: hidden;\"><a href=\"#\">&nbsp;</a></li></ul><div id=\"{0}-selection\" style=\"display: none;\">&nbsp;</div><div class=\"{1}\" id=\"{0}\">", this.ClientID, this.CssClass);
			foreach (Control control in this.Tabs) {
				TabSetTab tab = control as TabSetTab;
				if (tab != null) {
					writer.Write("<div>");
					// Tabs that have a URL become links; otherwise Text is written as is, without
					// HTML encoding.
					if (tab.NavigateUrl != string.Empty)
						writer.Write("<a href=\"{0}\" tabId=\"{1}\">{1}</a>", tab.NavigateUrl, tab.Text);
					else
						writer.Write(tab.Text);
					writer.Write("</div>");
				}
			}
			writer.Write("</div>");
			// Named UniqueID so its posted value arrives under postDataKey; the "selectedTab:"
			// prefix matches the parser in LoadPostData.
			writer.Write("<input type=\"hidden\" name=\"{0}\" id=\"{1}\" value=\"{2}\" />", this.UniqueID, this.ClientID + "-state", this.SelectedTab == null ? "" : "selectedTab:" + this.SelectedTab.ClientID);
			// Keyed by ClientID, so each tab set registers its script only once per page.
			this.Page.RegisterStartupScript(this.ClientID, String.Format(@"
<script type=""text/javascript"">
//<![CDATA[
new WATabSet('{0}', '{1}-container', '{1}-selection', '{2}', '{3}', {4}, {5}, {6}, {7}, {8}, {9});
//]]>
</script>
",
	this.ClientID,
	this.ClientID,
	this.ClientID + "-state",
	WebControlUtils.EncodeForJavaScript(this.CssClass),
	WebControlUtils.StringCollectionToJsArray(this.TabCssClasses),
	WebControlUtils.StringCollectionToJsArray(this.TabSelectedCssClasses),
	WebControlUtils.StringCollectionToJsArray(this.TabHoverCssClasses),
	this.OnResizeClientFunction == string.Empty ? "null" : this.OnResizeClientFunction,
	this.EnableResizing.ToString().ToLower(),
	this.GetTabsScript(this.Tabs)));
		}

		/// <summary>
		/// Literal text between tags is silently dropped; any other child type throws.
		/// </summary>
		protected override void AddParsedSubObject(object obj) {
			if (obj is TabSetTab) {
				base.AddParsedSubObject (obj);
			} else if (!(obj is LiteralControl)) {
				throw new InvalidOperationException("TabSet cannot have child controls of type " + obj.GetType().FullName + " -- it can only have children of type TabSetTab");
			}
		}

		/// <summary>
		/// Builds a JavaScript array with one entry per visible tab, of the form [clientId,
		/// renderedHtml, url or null, handler or null], such as ['ts1_t1','Home',null,null].
		/// </summary>
		public string GetTabsScript(ControlCollection tabs) {
			StringBuilder script = new StringBuilder();
			
			script.Append("[");
			bool firstTab = true;
			foreach (Control c in tabs) {
				TabSetTab tab = c as TabSetTab;
				if (tab != null && tab.Visible) {
					// Writes a comma before every entry except the first.
					if (!firstTab)
						script.Append(',');
					else
						firstTab = false;
					script.Append("['");
					script.Append(tab.ClientID);
					script.Append("','");
					// Renders the tab into a string so its Text or child markup can travel inside
					// the script.
					System.IO.StringWriter sw = new System.IO.StringWriter();
					HtmlTextWriter hw = new HtmlTextWriter(sw, string.Empty);
					tab.RenderControl(hw);
					script.Append(WebControlUtils.EncodeForJavaScript(sw.ToString()));
					hw.Close();
					sw.Close();
					script.Append("',");
					if (tab.NavigateUrl == string.Empty)
						script.Append("null");
					else {
						script.Append('\'');
						// ApplyAppPathModifier adds the response's path changes, such as a
						// cookieless session ID.
						script.Append(WebControlUtils.EncodeForJavaScript(this.Page.Response.ApplyAppPathModifier(tab.NavigateUrl)));
						script.Append('\'');
					}
					script.Append(",");
					if (tab.OnClickClientFunction == string.Empty)
						script.Append("null");
					else
						script.Append(WebControlUtils.EncodeForJavaScript(tab.OnClickClientFunction));
					script.Append("]");
				}
			}
			script.Append("]");

			return script.ToString();
		}

		#endregion

		#region IPostBackDataHandler Members

		/// <summary>
		/// No server-side change event is raised.
		/// </summary>
		public void RaisePostDataChangedEvent() {
		}

		/// <summary>
		/// The posted value holds '?'-separated commands of the form "name:value", split only at
		/// the first colon. "selectedTab:ts1_t2" sets SelectedTabID to "ts1_t2"; unknown names are
		/// ignored. Returning false means RaisePostDataChangedEvent is never called.
		/// </summary>
		public bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			string data = postCollection[postDataKey];
			if (data != null) {
				foreach (string commandString in data.Split('?')) {
					string[] args = commandString.Split(new char[] {':'}, 2);
					if (args.Length == 2) {
						switch (args[0]) {
							case "selectedTab":
								this.SelectedTabID = args[1];
								break;
						}
					}
				}
			}
			return false;
		}

		#endregion
	}
	[
	ParseChildren(false)
	]
	public class TabSetTab: Control {

		public TabSetTab(string text, string navigateUrl, string onClickClientFunction) {
			Text = text;
			NavigateUrl = navigateUrl;
			OnClickClientFunction = onClickClientFunction;
		}

		public TabSetTab(string text) {
			this.Text = text;
		}

		public TabSetTab() { }

		/// <summary>
		/// Setting Text removes any child controls, so Render falls back to the text.
		/// </summary>
		public string Text {
			get { return WebControlUtils.GetStringFromViewState(ViewState, "Text", string.Empty); }
			set {
				if (this.HasControls())
					this.Controls.Clear();
				ViewState["Text"] = value;
			}
		}

		public string NavigateUrl {
			get { return WebControlUtils.GetStringFromViewState(ViewState, "NavigateUrl", string.Empty); }
			set { ViewState["NavigateUrl"] = value; }
		}

		public string OnClickClientFunction {
			get { return WebControlUtils.GetStringFromViewState(ViewState, "OnClickClientFunction", string.Empty); }
			set { ViewState["OnClickClientFunction"] = value; }
		}

		protected override void Render(HtmlTextWriter writer) {
			// A tab renders only inside a TabSet.
			if (!(this.Parent is TabSet))
				throw new InvalidOperationException("TabSetTab must be a child of a TabSetTab control.");

			if (this.HasControls())
				base.Render (writer);
			else
				writer.Write(this.Text);
		}

		/// <summary>
		/// The first literal becomes Text. When a non-literal child arrives, any existing Text
		/// moves into a leading LiteralControl so order is kept. For "Hi &lt;b runat=server/&gt;",
		/// Text "Hi " is cleared and becomes a child before the bold control.
		/// </summary>
		protected override void AddParsedSubObject(object obj) {
			if (this.HasControls())
				base.AddParsedSubObject(obj);
			else if (obj is LiteralControl)
				this.Text = ((LiteralControl)obj).Text;
			else {
				string text = this.Text;
				if (text.Length > 0) {
					this.Text = string.Empty;
					base.AddParsedSubObject(new LiteralControl(text));
				}
				base.AddParsedSubObject(obj);
			}
		}
	}
}
