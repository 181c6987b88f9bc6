/*
 * Wraps a text editor chosen per user and per browser, and exposes its properties and script
 * helpers through ITextEditor and ITextControl. The editor is created when default content
 * controls are built. It is added to the tree with ID "Editor" together with a KeepAlive control.
 * Every member forwards to it through InternalEditor, which first ensures child controls exist.
 * Inline EditorOptions are held as a child control and applied to the editor when default content
 * is bound.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	[ValidationProperty("Text")]
	public class Editor : WrappedContentBase, ITextEditor, ITextControl
	{
		private EditorOptions _editorOptions;
		private ITextEditor _editor;

		[DefaultValue(null)]
		[Browsable(false)]
		[Description("Overrides from the default editor options")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual EditorOptions EditorOptions
		{
			get { return this._editorOptions; }
			set
			{
				if (this._editorOptions != null)
				{
					this.Controls.Remove(this._editorOptions);
				}

				this._editorOptions = value;
				if (this._editorOptions != null)
				{
					this.Controls.Add(this._editorOptions);
				}
			}
		}

		/// <summary>
		/// Returns Never and ignores assignments, so data binding does not rebuild the child
		/// controls that hold the editor.
		/// </summary>
		protected override ConfigurationTriState RecreateChildControlsOnDataBind
		{
			get { return ConfigurationTriState.Never; }
			set { }
		}

		protected override void AddPropertyControls()
		{
			if (this.EditorOptions != null)
			{
				this.Controls.Add(this.EditorOptions);
			}

			base.AddPropertyControls();
		}

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			if (this.EditorOptions != null)
			{
				// Runs after LoadEditor has applied the user's options, so an inline option with
				// the same name is applied last.
				this.EditorOptions.ApplyEditorOptions(this.InternalEditor);
			}
		}

		/// <summary>
		/// Creates the editor from the type name of the user's selected editor. If the browser
		/// isn't supported, a non-default selection falls back to the site's default editor, then
		/// to DefaultTextEditor. A default selection goes straight to DefaultTextEditor. The user's
		/// editor options are applied to whichever editor results, including a fallback.
		/// </summary>
		protected virtual ITextEditor LoadEditor()
		{
			CSContext cs = CSContext.Current;

			SelectableEditor userEditor = cs.User.Editor;
			ITextEditor editor = Activator.CreateInstance(Type.GetType(userEditor.Type)) as ITextEditor;

			//If this editor is not support, try to load the site editor, if not that than use the DefaultTextEditor
			if (!editor.IsSupported(cs.Context.Request.Browser))
			{
				if (!userEditor.IsDefault)
				{
					editor = Activator.CreateInstance(Type.GetType(cs.Config.DefaultEditor.Type)) as ITextEditor;
					if (!editor.IsSupported(cs.Context.Request.Browser))
					{
						editor = new DefaultTextEditor();
					}
				}
				else
				{
					editor = new DefaultTextEditor();
				}
			}

			foreach (string item in userEditor.Options.Keys)
			{
				editor.ApplyConfigurationOption(item, userEditor.Options[item]);
			}

			return editor;
		}

		protected override void CreateDefaultContentControls(Control control)
		{
			this._editor = this.LoadEditor();
			// An editor that isn't a Control is still used by every forwarding member but is not
			// added to the page.
			Control editorControl = this._editor as Control;
			if (editorControl != null)
			{
				editorControl.ID = "Editor";
				control.Controls.Add(editorControl);
				control.Controls.Add(new KeepAlive());
			}
			base.CreateDefaultContentControls(control);
		}

		protected ITextEditor InternalEditor
		{
			get
			{
				// Ensures CreateDefaultContentControls has run, so _editor is set before any
				// forwarding member uses it.
				this.EnsureChildControls();
				return this._editor;
			}
		}

		public Unit Height
		{
			get { return this.InternalEditor.Height; }
			set { this.InternalEditor.Height = value; }
		}

		public Unit Width
		{
			get { return this.InternalEditor.Width; }
			set { this.InternalEditor.Width = value; }
		}

		public int Rows
		{
			get { return this.InternalEditor.Rows; }
			set { this.InternalEditor.Rows = value; }
		}

		public int Columns
		{
			get { return this.InternalEditor.Columns; }
			set { this.InternalEditor.Columns = value; }
		}

		public bool EnableHtmlModeEditing
		{
			get { return this.InternalEditor.EnableHtmlModeEditing; }
			set { this.InternalEditor.EnableHtmlModeEditing = value; }
		}

		public bool IsRichTextCapable
		{
			get { return this.InternalEditor.IsRichTextCapable; }
		}

		public string GetContentScript()
		{
			return this.InternalEditor.GetContentScript();
		}

		public string GetBookmarkScript()
		{
			return this.InternalEditor.GetBookmarkScript();
		}

		public string GetContentInsertScript(string contentVariableName)
		{
			return this.InternalEditor.GetContentInsertScript(contentVariableName);
		}

		public string GetContentUpdateScript(string contentVariableName)
		{
			return this.InternalEditor.GetContentUpdateScript(contentVariableName);
		}

		public string GetFocusScript()
		{
			return this.InternalEditor.GetFocusScript();
		}

		public void ApplyConfigurationOption(string name, string value)
		{
			this.InternalEditor.ApplyConfigurationOption(name, value);
		}

		public bool IsSupported(System.Web.HttpBrowserCapabilities browser)
		{
			return this.InternalEditor.IsSupported(browser);
		}

		public string Text
		{
			get { return this.InternalEditor.Text; }
			set { this.InternalEditor.Text = value; }
		}
	}
}
