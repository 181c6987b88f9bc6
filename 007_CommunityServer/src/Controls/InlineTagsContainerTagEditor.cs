using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.Glow;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Glow inline editor for tags. It renders a textarea with select, save and cancel buttons, and
	/// only renders when the user may set tags on the container.
	/// </summary>
	public class InlineTagsContainerTagEditor : InlineEditor
	{
        private ITagsContainer _container;

        /// <summary>
        /// Initializes a new instance of the <see cref="InlineTagsContainerTagEditor"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
		public InlineTagsContainerTagEditor(ITagsContainer container)
		{
			_container = container;
		}

        /// <summary>
        /// Gets the URL.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns></returns>
		protected virtual string GetUrl(string tag)
		{
			// Uses the owning application's tag browser when it offers one, otherwise the
			// site-wide tags browser.
			CSApplicationData appData = ApplicationSet.Applications[_container.ApplicationType];
			if (appData != null)
			{
				Uri uri = appData.GetTagBrowserUri(new string[] { tag }, true);
				if (uri != null)
					return uri.ToString();
			}

			return SiteUrls.Instance().TagsBrowser(new string[] { tag });
		}

        /// <summary>
        /// Determines whether [is editable].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is editable]; otherwise, <c>false</c>.
        /// </returns>
		public virtual bool IsEditable()
		{
			ISecuredContentContainer securedContainer = _container as ISecuredContentContainer;
			// Containers without security are always editable. Secured ones require the tag-set
			// permission for the current user.
			return  securedContainer == null || securedContainer.ValidatePermission(Permission.Content_Tags_Set, CSControlUtility.Instance().GetCurrentCSContext(Page).User);
		}

        #region InlineEditor Members

        /// <summary>
        /// Gets the set inline editor panel and parameter function.
        /// </summary>
        /// <value>
        /// The set inline editor panel and parameter function.
        /// </value>
		protected override string SetInlineEditorPanelAndParameterFunction
		{
            // Each client function delegates to the per-control "<ClientID>_InlineTagEditor"
            // object that is registered in OnPreRender. That name must stay in sync with the
            // startup script.
            get { return string.Format("new Function('id', 'p', '{0}_InlineTagEditor.SetInlineEditorPanelAndParameter(id,p);')", ClientID); }
		}

        /// <summary>
        /// Gets the get content client function.
        /// </summary>
        /// <value>
        /// The get content client function.
        /// </value>
        protected override string GetContentClientFunction
		{
            get { return string.Format("new Function('return {0}_InlineTagEditor.GetContent();')", ClientID); }
		}

        /// <summary>
        /// Gets the set content client function.
        /// </summary>
        /// <value>
        /// The set content client function.
        /// </value>
        protected override string SetContentClientFunction
		{
            get { return string.Format("new Function('c', '{0}_InlineTagEditor.SetContent(c);')", ClientID); }
		}

        /// <summary>
        /// Gets the get styled context element client function.
        /// </summary>
        /// <value>
        /// The get styled context element client function.
        /// </value>
        protected override string GetStyledContextElementClientFunction
		{
			get { return "null"; }
		}

        /// <summary>
        /// Gets the set focus client function.
        /// </summary>
        /// <value>
        /// The set focus client function.
        /// </value>
        protected override string SetFocusClientFunction
		{
            get { return string.Format("new Function('{0}_InlineTagEditor.Focus();')", ClientID); }
		}

        /// <summary>
        /// Gets the resize client function.
        /// </summary>
        /// <value>
        /// The resize client function.
        /// </value>
        protected override string ResizeClientFunction
		{
            get { return string.Format("new Function('w', 'h', '{0}_InlineTagEditor.Resize(w,h);')", ClientID); }
		}

        /// <summary>
        /// Gets the width of the minimum.
        /// </summary>
        /// <value>
        /// The width of the minimum.
        /// </value>
        protected override Int32 MinimumWidth 
		{
			get { return 300; }
		}

        /// <summary>
        /// Gets the height of the minimum.
        /// </summary>
        /// <value>
        /// The height of the minimum.
        /// </value>
        protected override Int32 MinimumHeight
		{
			get { return 80; }
		}
        #endregion

        /// <summary>
        /// Gets or sets the CSS class.
        /// </summary>
        /// <value>
        /// The CSS class.
        /// </value>
		public string CssClass
		{
			get { return WebControlUtils.GetStringFromViewState(ViewState, "CssClass", string.Empty); }
			set { ViewState["CssClass"] = value; }
		}

        /// <summary>
        /// Gets or sets the link CSS class.
        /// </summary>
        /// <value>
        /// The link CSS class.
        /// </value>
		public string LinkCssClass
		{
			get { return WebControlUtils.GetStringFromViewState(ViewState, "LinkCssClass", string.Empty); }
			set { ViewState["LinkCssClass"] = value; }
		}

        #region Control Methods
        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			// Script registration is skipped together with rendering, so hidden or non-editable
			// editors emit no client objects.
			if (!Visible || !IsEditable())
				return;

			base.OnPreRender(e);

			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(TaggableContentTagsSubForm), "CommunityServer.Controls.SubForms.TaggableContentTagsSubForm.js");
			// Registration keys include ClientID, so each editor instance registers its own
			// TagEditor and InlineTagEditor once.
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(InlineTagsContainerTagEditor), ClientID + "_tageditor", string.Format("<script type=\"text/javascript\">\n// <![CDATA[\nvar {0} = new TagEditor('{0}','{1}','{2}');\n// ]]>\n</script>", ClientID + "_TagEditor", ClientID + "_AllTags", ClientID + "_Tags"), false);
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(InlineTagsContainerTagEditor), ClientID + "_inlinetageditor", string.Format("<script type=\"text/javascript\">\n// <![CDATA[\nvar {0} = new InlineTagEditor('{0}','{1}','{2}','{3}','{4}');\n// ]]>\n</script>", ClientID + "_InlineTagEditor", ClientID, ContainerID, ClientID + "_Tags", ClientID + "_AllTags"), false);
		}

        /// <summary>
        /// Override of <see cref="M:System.Web.UI.Control.Render(System.Web.UI.HtmlTextWriter)"/> to render the inline editor based on whether the user can edit it
        /// </summary>
        /// <param name="writer">The writer.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			if (!Visible || !IsEditable())
				return;

			base.Render(writer);
		}

        /// <summary>
        /// Renders the children.
        /// </summary>
        /// <param name="writer">The writer.</param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// root
			writer.Write("<div");
			if (!string.IsNullOrEmpty(CssClass))
				writer.Write(" class=\"{0}\"", CssClass);
			writer.Write(">");

			// The "_Tags" and "_AllTags" element ids are the ones passed to the client scripts in
			// OnPreRender.
			writer.Write("<textarea id=\"{0}_Tags\" style=\"width: 100%; height: 100%;\" rows=\"2\" cols=\"30\"></textarea>", ClientID);

			// buttons
			writer.Write("<div style=\"white-space: nowrap; padding-top: 4px;\">");
			writer.Write("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\" width=\"100%\"><tr><td align=\"left\">");
			writer.Write("<input type=\"button\" onclick=\"{0};return false;\"", ModalHelper.BuildHandler(Page, SiteUrls.Instance().TagSelectorModal(Globals.UrlEncode(ClientID + "_TagEditor")), 400, 300, "null", false));
			if (!string.IsNullOrEmpty(LinkCssClass))
				writer.Write(" class=\"{0}\"", LinkCssClass);
			writer.Write(" value=\"{0}\" />", ResourceManager.GetString("TagEditor_SelectTags"));
			writer.Write("</td><td align=\"right\">");
			writer.Write("<input type=\"button\" onclick=\"{0}.Save(); return false;\"", ClientID);
			if (!string.IsNullOrEmpty(LinkCssClass))
				writer.Write(" class=\"{0}\"", LinkCssClass);
			writer.Write(" value=\"{0}\" />", ResourceManager.GetString("Save"));
			writer.Write("<input type=\"button\" onclick=\"{0}.Close(); return false;\"", ClientID);
			if (!string.IsNullOrEmpty(LinkCssClass))
				writer.Write(" class=\"{0}\"", LinkCssClass);
			writer.Write(" value=\"{0}\" />", ResourceManager.GetString("Cancel"));
			writer.Write("</td></tr></table></div>");
			writer.Write("</div>");

			// HTML-encoded because the value is a URL-encoded name list placed inside an
			// attribute.
			writer.Write("<input type=\"hidden\" id=\"{0}_AllTags\" value=\"{1}\" />", ClientID, Globals.HtmlEncode(FormatAvailableTags()));
		}
        #endregion

		#region Support Methods
        /// <summary>
        /// Formats the available tags.
        /// </summary>
        /// <returns></returns>
		public virtual string FormatAvailableTags()
		{
			StringBuilder availableTags = new StringBuilder();

			System.Collections.ObjectModel.Collection<ITag> tags = _container.GetTags();
			if (tags != null)
			{
				foreach (ITag tag in tags)
				{
					if (availableTags.Length > 0)
						availableTags.Append("&");
					// Each tag contributes an entry pair, decoded name then raw name, both
					// URL-encoded. All entries are joined by '&'. For example, tags X and Y give
					// "X&X&Y&Y" when the names contain no entities.
					availableTags.Append(Globals.UrlEncode(System.Web.HttpUtility.HtmlDecode(tag.Name)));
					availableTags.Append("&");
					availableTags.Append(Globals.UrlEncode(tag.Name));
				}
			}

			return availableTags.ToString();
		}

        /// <summary>
        /// Formats the tags.
        /// </summary>
        /// <param name="tagList">The tag list.</param>
        /// <returns></returns>
		public virtual string FormatTags(string[] tagList)
		{
			StringBuilder sb = new StringBuilder();

			// A null or empty list yields an empty string with no title. Callers rely on this to
			// detect that there are no tags.
			if (tagList != null && tagList.Length > 0)
			{
				sb.Append(ResourceManager.GetString("TagListTitle"));

				for (int i = 0; i < tagList.Length; i++)
				{
					if (i > 0)
						sb.Append(ResourceManager.GetString("TagListDelimiter"));

					sb.Append("<a href=\"");
					sb.Append(GetUrl(tagList[i]));
					sb.Append("\" rel=\"tag\">");

					sb.Append(tagList[i]);
					sb.Append("</a>");
				}
			}

			return sb.ToString();
		}
		#endregion
    }
}
