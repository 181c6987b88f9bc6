using System;
using System.Web;
using System.Web.UI;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using System.Web.UI.WebControls;
using Valbeto.Glow;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Bases class for editable lists of tags related to posts.
	/// </summary>
	public abstract class PostTagEditableListBase : WrappedContentBase
	{
		private InlineEditorPanel _inlineEditorPanel;
		private InlineTagEditorBase _inlineEditor;
		private Post _post;

		/// <summary>
		/// Gets the 'inline' tag editor.
		/// </summary>
		/// <returns></returns>
		protected abstract InlineTagEditorBase GetInlineTagEditor();

		/// <summary>
		/// Configures the inline editor.
		/// </summary>
		/// <param name="inlineTagEditor">The inline tag editor.</param>
		/// <param name="sectionID">The section id you're configuring the editor for.</param>
		protected abstract void ConfigureInlineTagEditor(InlineTagEditorBase inlineTagEditor, int sectionID);

		/// <summary>
		/// Gets the internal inline editor panel.
		/// </summary>
		/// <value>The internal inline editor panel.</value>
		protected InlineEditorPanel InternalInlineEditorPanel
		{
			get
			{
				EnsureChildControls();
				return (_inlineEditorPanel);
			}
		}

		/// <summary>
		/// Gets the internal inline editor.
		/// </summary>
		/// <value>The internal inline editor.</value>
		protected InlineTagEditorBase InternalInlineEditor
		{
			get
			{
				EnsureChildControls();
				return (_inlineEditor);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="CommunityServer.Components.Post"/> object.
		/// </summary>
		/// <value>The post.</value>
		public override object DataSource
		{
			get
			{
				if (_post == null)
				{
					_post = CSControlUtility.Instance().GetCurrentPost(this);
				}
				return (_post);
			}
			set
			{
				if (value is Post)
				{
					_post = value as Post;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Post object");
				}
			}
		}

		/// <summary>
		/// Gets or sets the link CSS class.
		/// </summary>
		/// <value>The link CSS class.</value>
		public string LinkCssClass
		{
			get { return(ViewState["LinkCssClass"] as string ?? string.Empty); }
			set { ViewState["LinkCssClass"] = value; }
		}

		/// <summary>
		/// Gets or sets the editor link CSS class.
		/// </summary>
		/// <value>The editor link CSS class.</value>
		public string EditorLinkCssClass
		{
			get { return(ViewState["EditorLinkCssClass"] as string ?? string.Empty); }
			set { ViewState["EditorLinkCssClass"] = value; }
		}

		/// <summary>
		/// Gets or sets the editor CSS class.
		/// </summary>
		/// <value>The editor CSS class.</value>
		public string EditorCssClass
		{
			get { return(ViewState["EditorCssClass"] as string ?? string.Empty); }
			set { ViewState["EditorCssClass"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to fit the editor to window.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if editor will be fit to window; otherwise, <c>false</c>.
		/// </value>
		public bool FitEditorToWindow
		{
			get { return(InternalInlineEditorPanel.FitEditorToWindow); }
			set { InternalInlineEditorPanel.FitEditorToWindow = value; }
		}

		/// <summary>
		/// Gets or sets whether the control will be read only.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if the control is read only; otherwise, <c>false</c>.
		/// </value>
		public bool ReadOnly
		{
			get
			{
				object b = ViewState["ReadOnly"];
				return ((b != null) && (bool)b);
			}
			set { ViewState["ReadOnly"] = value; }
		}

		/// <summary>
		/// Gets or sets the on close client function.
		/// </summary>
		/// <value>The on close client function.</value>
		public string OnCloseClientFunction
		{
			get { return(InternalInlineEditorPanel.OnCloseClientFunction); }
			set { InternalInlineEditorPanel.OnCloseClientFunction = value; }
		}

		/// <summary>
		/// Gets or sets the on edit client function.
		/// </summary>
		/// <value>The on edit client function.</value>
		public string OnEditClientFunction
		{
			get { return(InternalInlineEditorPanel.OnEditClientFunction); }
			set { InternalInlineEditorPanel.OnEditClientFunction = value; }
		}

		/// <summary>
		/// Gets or sets the on save client function.
		/// </summary>
		/// <value>The on save client function.</value>
		public string OnSaveClientFunction
		{
			get { return(InternalInlineEditorPanel.OnSaveClientFunction); }
			set { InternalInlineEditorPanel.OnSaveClientFunction = value; }
		}

		/// <summary>
		/// Creates the default content controls.
		/// </summary>
		/// <param name="control">The control.</param>
		protected override void CreateDefaultContentControls(Control control)
		{
			base.CreateDefaultContentControls(control);

			if (_inlineEditor == null)
			{
				_inlineEditor = GetInlineTagEditor();

				Controls.Add(_inlineEditor);
			}
			else
			{
				Controls.Add(_inlineEditor);
			}

			if (_inlineEditorPanel == null)
			{
				_inlineEditorPanel = new InlineEditorPanel("span");

				Controls.Add(_inlineEditorPanel);
			}
			else
			{
				Controls.Add(_inlineEditorPanel);
			}
		}

		/// <summary>
		/// Binds the default content.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="dataItemContainer">The data item container.</param>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			Post post = DataSource as Post;

			if (post == null)
			{
				AutomatedVisible = false;
				return;
			}

			string key = string.Format(@"InlineTagEditor-{0}-{1}-{2}-{3}", GetType().FullName, post.SectionID, EditorLinkCssClass, EditorCssClass);

			InlineTagEditorBase oEditor = Context.Items[key] as InlineTagEditorBase;

			if (oEditor == null || !oEditor.Visible || !CSControlUtility.Instance().WillBeRendered(oEditor))
			{
				oEditor = InternalInlineEditor;

				ConfigureInlineTagEditor(oEditor, post.SectionID);
				oEditor.LinkCssClass = EditorLinkCssClass;
				oEditor.CssClass = EditorCssClass;

				Context.Items[key] = oEditor;
			}
			else if (InternalInlineEditor != oEditor)
				InternalInlineEditor.Visible = false;

			// Set the inline editor so it can do its magic
			InternalInlineEditorPanel.InlineEditor = oEditor;
			InternalInlineEditorPanel.Controls.Clear();

			string renderedPostTags = oEditor.FormatTags(post);

			if (string.IsNullOrEmpty(renderedPostTags) && (ReadOnly || !oEditor.IsEditable(post)))
			{
				AutomatedVisible = false;
				return;
			}

			// insert the post tags
			InternalInlineEditorPanel.Controls.Add(new LiteralControl(renderedPostTags));

			if (!ReadOnly && oEditor.IsEditable(post))
			{
				control.Controls.Add(new LiteralControl(" "));

				HyperLink editLink = new HyperLink();

				// start editing
				editLink.NavigateUrl = "#";
				editLink.Attributes["onclick"] = string.Format("{0}.Edit({1});return false;", InternalInlineEditorPanel.ClientID, post.PostID);

				editLink.CssClass = LinkCssClass;
				editLink.Text = ResourceManager.GetString("TagEditor_EditTags");
				control.Controls.Add(editLink);
			}
		}
	}
}
