using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// The plain text editor (a multi-line text box) used when no rich editor is configured or
	/// supported: works in every browser; its scripts read and write the text area directly.
	/// </summary>
	public class DefaultTextEditor : TextBox, ITextEditor
	{
		public DefaultTextEditor()
		{
			TextMode = TextBoxMode.MultiLine;
		}

		public bool EnableHtmlModeEditing
		{
			get { return (bool)(ViewState["EnableHtmlModeEditing"] ?? false); }
			set { ViewState["EnableHtmlModeEditing"] = value; }
		}

		public bool IsRichTextCapable
		{
			get { return false; }
		}

		public bool IsSupported(HttpBrowserCapabilities browser)
		{
			return true;
		}

		private string Element
		{
			get { return "document.getElementById('" + ClientID + "')"; }
		}

		public string GetContentScript()
		{
			return Element + ".value";
		}

		/// <summary>
		/// A text area keeps its selection itself: nothing to bookmark.
		/// </summary>
		public string GetBookmarkScript()
		{
			return string.Empty;
		}

		/// <summary>
		/// Inserts the content at the caret (or appends it).
		/// </summary>
		public string GetContentInsertScript(string contentVariableName)
		{
			return string.Format("(function(e,c){{if(typeof(e.selectionStart)=='number'){{var s=e.selectionStart;e.value=e.value.substring(0,s)+c+e.value.substring(e.selectionEnd);e.selectionStart=e.selectionEnd=s+c.length;}}else{{e.value+=c;}}}})({0},{1});", Element, contentVariableName);
		}

		public string GetContentUpdateScript(string contentVariableName)
		{
			return Element + ".value = " + contentVariableName + ";";
		}

		public string GetFocusScript()
		{
			return Element + ".focus();";
		}

		public string GetContainerDomNodeScript()
		{
			return Element;
		}

		public string GetResizeEditorScript(string widthVariableName, string heightVariableName)
		{
			return string.Format("{0}.style.width = {1} + 'px'; {0}.style.height = {2} + 'px';", Element, widthVariableName, heightVariableName);
		}

		/// <summary>
		/// Options of the editor configuration that apply to a text area: rows, columns, width,
		/// height, cssClass; others concern rich editors only.
		/// </summary>
		public void ApplyConfigurationOption(string name, string value)
		{
			if (string.IsNullOrEmpty(name) || value == null)
				return;

			switch (name.ToLowerInvariant())
			{
				case "rows":
					Rows = int.Parse(value);
					break;
				case "columns":
					Columns = int.Parse(value);
					break;
				case "width":
					Width = Unit.Parse(value);
					break;
				case "height":
					Height = Unit.Parse(value);
					break;
				case "cssclass":
					CssClass = value;
					break;
			}
		}
	}
}
