using System;
using System.Collections;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using Valbeto.Glow;
using ICallbackEventHandler = System.Web.UI.ICallbackEventHandler;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Renders a read-only list of tags on an ITaggableContent object.  If the user can modify the object, there's an option to edit the tags
	/// through an inline editing control.  Use inline template content to configure the content's markup.
	/// </summary>
	public class TaggableContentTagEditableList : WrappedContentBase, ICallbackEventHandler
	{
        /// <summary>
        /// Created once in CreateDefaultContentControls and re-added on later calls, so the same
        /// instances survive rebuilds of the child controls.
        /// </summary>
        private InlineEditorPanel _inlineEditorPanel;
		private InlineTagsContainerTagEditor _inlineEditor;
        private ITaggableContent _taggableContent;

		/// <summary>
		/// Gets the inline editor panel -- if there's custom templated content for inline editing add it to the controls collection of this control.
		/// </summary>
		protected InlineEditorPanel InternalInlineEditorPanel
		{
			get
			{
				// Ensures the editor exists before the panel is touched, since properties such as
				// FitEditorToWindow can be set before the child controls have been created.
				EnsureChildControls();
				return _inlineEditorPanel;
			}
		}

		/// <summary>
		/// Gets the inline tag editor.
		/// </summary>
		protected InlineTagsContainerTagEditor InternalInlineEditor
		{
			get
			{
				EnsureChildControls();
				return _inlineEditor;
			}
		}

		/// <summary>
		/// Gets or sets the data source object that supports the server control.
		/// </summary>
		public override object DataSource 
		{
            get 
            {
                if (_taggableContent == null)
                    _taggableContent = CSControlUtility.Instance().GetCurrentTaggableContent(this);

                return _taggableContent;
            }
            set 
            {
                if (value is ITaggableContent)
                    _taggableContent = value as ITaggableContent;
                else
                    throw new InvalidCastException("DataSource must be a valid ITaggableContent object");
            }
		}

		/// <summary>
		/// CSSClass to apply to links if no content control specified
		/// </summary>
		public string LinkCssClass
		{
			get { return (string)ViewState["LinkCssClass"] ?? string.Empty; }
			set { ViewState["LinkCssClass"] = value; }
		}

		/// <summary>
		/// CSSClass to apply to editor links
		/// </summary>
		public string EditorLinkCssClass
		{
			get { return (string)ViewState["EditorLinkCssClass"] ?? string.Empty; }
			set { ViewState["EditorLinkCssClass"] = value; }
		}

		/// <summary>
		/// CSSClass to apply to editor
		/// </summary>
		public string EditorCssClass
		{
			get { return (string)ViewState["EditorCssClass"] ?? string.Empty; }
			set { ViewState["EditorCssClass"] = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether we should console expanding to the portal width when initializing the editor.
		/// </summary>
		public bool FitEditorToWindow
		{
			get { return InternalInlineEditorPanel.FitEditorToWindow; }
			set { InternalInlineEditorPanel.FitEditorToWindow = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user may edit the object.
		/// </summary>
		public virtual bool ReadOnly
		{
			get { object o = ViewState["ReadOnly"]; return (o != null && (bool)o); }
			set { ViewState["ReadOnly"] = value; }
		}

		/// <summary>
		/// Gets or sets a string specifying the name of a client-side function to run when the user closes the editor.
		/// </summary>
		/// <remarks>
		/// The client-side script method is invoked when the user closes the panel and editor display.
		/// </remarks>
		public string OnCloseClientFunction
		{
			get
			{
				return InternalInlineEditorPanel.OnCloseClientFunction;
			}
			set
			{
				InternalInlineEditorPanel.OnCloseClientFunction = value;
			}
		}

		/// <summary>
		/// Gets or sets a string specifying the name of a client-side function to run when the user first opens the editor.
		/// </summary>
		/// <remarks>
		/// The client-side script method is invoked when the user first opens the editor. The editor display will only initialize
		/// once, even if it is closed and then opened again.
		/// </remarks>
		public string OnEditClientFunction
		{
			get
			{
				return InternalInlineEditorPanel.OnEditClientFunction;
			}
			set
			{
				InternalInlineEditorPanel.OnEditClientFunction = value;
			}
		}

		/// <summary>
		/// Gets or sets a client-side function that will be called after we've successfully saved the content item.
		/// </summary>
		/// <remarks>
		/// The client-side script method is invoked after we've successfully saved the content item.
		/// </remarks>
		public string OnSaveClientFunction
		{
			get
			{
				return InternalInlineEditorPanel.OnSaveClientFunction;
			}
			set
			{
				InternalInlineEditorPanel.OnSaveClientFunction = value;
			}
		}

		#region Methods
		/// <summary>
		/// Override (and do not call base) to provide a new instance of an inline tag editor.
		/// </summary>
		/// <param name="container"></param>
		/// <returns></returns>
		protected virtual InlineTagsContainerTagEditor GetInlineTagEditor(ITagsContainer container)
		{
			return new InlineTagsContainerTagEditor(container);
		}

		/// <summary>
		/// Override to perform additional configuration to the inline tag editor after it was assigned.
		/// </summary>
		/// <param name="inlineTagEditor"></param>
		/// <param name="container"></param>
		protected virtual void ConfigureInlineTagEditor(InlineTagsContainerTagEditor inlineTagEditor, ITagsContainer container)
		{
		}

		/// <summary>
		/// Creates the default content by providing default controls
		/// </summary>
		/// <param name="control"></param>
		protected override void CreateDefaultContentControls(Control control)
		{
			base.CreateDefaultContentControls(control);

			// Get default inline tag editor
			if (_inlineEditor == null)
			{
				// Prefers the bound content's own tag container and falls back to the request's
				// current container.
				ITaggableContent listContent = DataSource as ITaggableContent;

				ITagsContainer container = null;
				if (listContent != null)
					container = listContent.TagsContainer;
				else
					container = CSControlUtility.Instance().GetCurrentTagsContainer(this);

				_inlineEditor = GetInlineTagEditor(container);
				Controls.Add(_inlineEditor);
			}
            else
                Controls.Add(_inlineEditor);

            // Get Glow inline editor panel
            if (_inlineEditorPanel == null)
            {
                _inlineEditorPanel = new InlineEditorPanel("span");
                Controls.Add(_inlineEditorPanel);
            }
            else
                Controls.Add(_inlineEditorPanel);
		}

		/// <summary>
		/// Binds the default content by providing a datasource
		/// </summary>
		/// <param name="control"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			ITaggableContent listContent = DataSource as ITaggableContent;

			ITagsContainer container = null;
			if (listContent != null)
				container = listContent.TagsContainer;
			else
				container = CSControlUtility.Instance().GetCurrentTagsContainer(this);

			// Hides the control when there is no taggable content, even if a fallback container
			// exists, because tags are read from the content itself.
			if (listContent == null || container == null)
			{
				AutomatedVisible = false;
				return;
			}

			InlineTagsContainerTagEditor tagEditor = DetermineCurrentTagEditor(container);
			InternalInlineEditorPanel.InlineEditor = tagEditor;

			// Cleared on each bind so that repeated binding does not accumulate duplicate lead-in
			// literals.
			InternalInlineEditorPanel.Controls.Clear();

			string leadIn = tagEditor.FormatTags(listContent.Tags);

			// An empty tag list is still shown when the user may add tags, so the edit link
			// remains reachable. Otherwise there is nothing to display.
			if (string.IsNullOrEmpty(leadIn))
			{
				if (ReadOnly || !listContent.CanSetTags(CSControlUtility.Instance().GetCurrentCSContext(Page).User))
				{
					AutomatedVisible = false;
					return;
				}
			}

			InternalInlineEditorPanel.Controls.Add(new LiteralControl(leadIn));

			if (!ReadOnly && listContent.CanSetTags(CSControlUtility.Instance().GetCurrentCSContext(Page).User))
			{
				control.Controls.Add(new LiteralControl(" "));

				HyperLink editTagsLink = new HyperLink();
				editTagsLink.NavigateUrl = "#";
				// The client Edit call receives a function that sends "saveAndFormat:<tags>"
				// through the page callback. GetCallbackResult splits on this prefix.
				editTagsLink.Attributes["onclick"] = string.Format("{0}.Edit(new Function('tags','successFunction','failureFunction','{1}'));return false;", InternalInlineEditorPanel.ClientID, CommunityServer.Components.JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "'saveAndFormat:' + tags", "successFunction", "tags", "failureFunction", false)));
				editTagsLink.CssClass = LinkCssClass;
				editTagsLink.Text = ResourceManager.GetString("TagEditor_EditTags");
				control.Controls.Add(editTagsLink);
			}
		}

		/// <summary>
		/// Determines the current tag editor before rendering.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			// Runs again before render so that editor sharing reflects the visibility state of the
			// other lists on the page.
			ITaggableContent listContent = DataSource as ITaggableContent;
			if (listContent != null)
			{
				ITagsContainer container = null;
				if (listContent != null)
					container = listContent.TagsContainer;
				else
					container = CSControlUtility.Instance().GetCurrentTagsContainer(this);

				DetermineCurrentTagEditor(container);
			}

			base.OnPreRender(e);
		}

		private InlineTagsContainerTagEditor DetermineCurrentTagEditor(ITagsContainer container)
		{
			// Lists on the same page with the same control type, container and CSS classes share
			// one editor through Context.Items. Only one instance is rendered, which avoids
			// duplicate client ids.
			string key = string.Format("InlineTagEditor-{0}-{1}-{2}-{3}", GetType().FullName, container.GetHashCode(), EditorLinkCssClass, EditorCssClass);

			// If there's no instance or the instance isn't visible or won't render, create a new one so that duplicate ids are avoided
			InlineTagsContainerTagEditor tagEditor = Context.Items[key] as InlineTagsContainerTagEditor;
			if (tagEditor == null || !tagEditor.Visible || !CSControlUtility.Instance().WillBeRendered(tagEditor))
			{
				tagEditor = InternalInlineEditor;
				ConfigureInlineTagEditor(tagEditor, container);
				tagEditor.LinkCssClass = EditorLinkCssClass;
				tagEditor.CssClass = EditorCssClass;
				tagEditor.Visible = true;

				Context.Items[key] = tagEditor;
			}
			else if (InternalInlineEditor != tagEditor)
				InternalInlineEditor.Visible = false;

			InternalInlineEditorPanel.InlineEditor = tagEditor;

			return tagEditor;
		}
		#endregion

		#region ICallbackEventHandler Members
        private string _callbackArgument;

        string ICallbackEventHandler.GetCallbackResult()
        {
            if (_callbackArgument != null)
            {
                // Splits only on the first colon, so colons inside the tag text stay in the
                // payload.
                string[] arguments = _callbackArgument.Split(new char[] { ':' }, 2);
                if (arguments.Length > 0)
                {
                    switch (arguments[0])
                    {
                        case "saveAndFormat":
                            if (arguments.Length == 2)
                                return SaveAndFormat(arguments[1]);
                            break;
                    }
                }
            }

            // Unknown commands, or a command without a payload, return an empty string to the
            // client.
            return string.Empty;
        }

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            _callbackArgument = eventArgument;
        }

        /// <summary>
        /// Parses the serialized tags, formats them, sets them on the content, and returns the formatted string version.  Used by the behind the scenes callback behavior.
        /// </summary>
        /// <param name="serializedTags"></param>
        /// <returns></returns>
		public string SaveAndFormat(string serializedTags)
		{
			ITaggableContent taggableContent = DataSource as ITaggableContent;
			// Permission is checked again on the server. An empty result means nothing was saved.
			if (taggableContent == null || !taggableContent.CanSetTags(CSControlUtility.Instance().GetCurrentCSContext(Page).User))
				return "";

			ITagsContainer container = null;
			if (taggableContent != null)
				container = taggableContent.TagsContainer;
			else
				container = CSControlUtility.Instance().GetCurrentTagsContainer(this);

			InlineTagsContainerTagEditor tagEditor = DetermineCurrentTagEditor(container);

			if (tagEditor == null)
				return "";

			// Both ';' and ',' separate tags. After trimming and formatting, blanks and duplicates
			// are dropped. For example, "a; b,a," yields [a, b].
			string[] tags = serializedTags.Split(';', ',');
			ArrayList formattedTags = new ArrayList();
			for (int i = 0; i < tags.Length; i++)
			{
				tags[i] = PostCategories.FormatName(tags[i].Trim());
				if (!Globals.IsNullorEmpty(tags[i]) && !formattedTags.Contains(tags[i]))
					formattedTags.Add(tags[i]);
			}

			string[] formattedTagsArray = (string[])formattedTags.ToArray(typeof(string));
			// The cleaned list is written to the content, and its formatted HTML plus the
			// refreshed set of available tags are returned as a JavaScript object literal.
			taggableContent.SetTags(formattedTagsArray, true);

			return string.Format("{{'tags':'{0}','availableTags':'{1}'}}", JavaScript.Encode(tagEditor.FormatTags(formattedTagsArray)), JavaScript.Encode(tagEditor.FormatAvailableTags()));
		}
		#endregion
	}
}
