using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using System.Web.UI.WebControls;
using Valbeto.Glow;
using ICallbackEventHandler = System.Web.UI.ICallbackEventHandler;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Base class for the inline tag editor
	/// </summary>
	public abstract class InlineTagEditorBase : InlineEditor, ICallbackEventHandler
	{
		#region ICallbackEventHandler Members

		private string _callbackArgument;

		string ICallbackEventHandler.GetCallbackResult()
		{
			if (_callbackArgument != null)
			{
				string[] split = _callbackArgument.Split(new char[] { ':' }, 2);

				if (split.Length > 0)
				{
					switch (split[0])
					{
						case "saveAndFormat":
							if (split.Length == 2)
							{
								string[] split2 = split[1].Split(new char[] { ':' }, 2);

								if (split2.Length == 2)
									return SaveAndFormat(int.Parse(split2[0]), split2[1]);
							}

							break;
					}
				}
			}

			return string.Empty;
		}

		void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
		{
			_callbackArgument = eventArgument;
		}
		#endregion

		/// <summary>
		/// Saves and formats the and return in JSON format the new tag list
		/// </summary>
		/// <param name="postID">The post ID.</param>
		/// <param name="serializedTags">The tags.</param>
		/// <returns></returns>
		public string SaveAndFormat(int postID, string serializedTags)
		{
			string[] tags = serializedTags.Split(new char[] { ';', ',' });

			// format tags
			ArrayList newTags = new ArrayList();

			for (int i = 0; i < tags.Length; i++)
			{
				tags[i] = tags[i].Trim();

				tags[i] = PostCategories.FormatName(tags[i]);

				if (!Globals.IsNullorEmpty(tags[i]) && !newTags.Contains(tags[i]))
				{
					// add the tag to the post
					newTags.Add(tags[i]);
				}

			}

			string[] formattedTags = newTags.ToArray(typeof(string)) as string[];

			SaveTags(postID, formattedTags);

			return string.Format("{{'tags':'{0}','availableTags':'{1}'}}", JavaScript.Encode(FormatTags(formattedTags)), JavaScript.Encode(FormatAvailableTags()));
		}

		/// <summary>
		/// Saves the new tags.
		/// </summary>
		/// <param name="postID">The post ID.</param>
		/// <param name="tags">The tags.</param>
		protected abstract void SaveTags(int postID, string[] tags);

		#region InlineEditor

		/// <summary>
		/// Gets the JS function to set the editor panel and parameter.
		/// </summary>
		/// <value>The set inline editor panel and parameter function.</value>
		protected override string SetInlineEditorPanelAndParameterFunction
		{
			get { return(string.Format("new Function('id', 'p', '{0}_InlineTagEditor.SetInlineEditorPanelAndParameter(id,p);')", ClientID)); }
		}

		/// <summary>
		/// Gets the JS function to get the editor content.
		/// </summary>
		/// <value>The get content client function.</value>
		protected override string GetContentClientFunction
		{
			get { return(string.Format("new Function('return {0}_InlineTagEditor.GetContent();')", ClientID)); }
		}

		/// <summary>
		/// Gets the JS function to set the editor content.
		/// </summary>
		/// <value>The set content client function.</value>
		protected override string SetContentClientFunction
		{
			get { return(string.Format("new Function('c', '{0}_InlineTagEditor.SetContent(c);')", ClientID)); }
		}

		/// <summary>
		/// Gets the JS function returning any parent element of the editor needed to be styled like the caller.
		/// </summary>
		/// <value>The get styled context element client function.</value>
		protected override string GetStyledContextElementClientFunction
		{
			get { return("null"); }
		}

		/// <summary>
		/// Gets the JS function to set focus to the editor.
		/// </summary>
		/// <value>The set focus client function.</value>
		protected override string SetFocusClientFunction
		{
			get { return(string.Format("new Function('{0}_InlineTagEditor.Focus();')", ClientID)); }
		}

		/// <summary>
		/// Gets the JS function to resize the editor.
		/// </summary>
		/// <value>The resize client function.</value>
		protected override string ResizeClientFunction
		{
			get { return(string.Format("new Function('w', 'h', '{0}_InlineTagEditor.Resize(w,h);')", ClientID)); }
		}

		/// <summary>
		/// Gets the minimum width of the editor.
		/// </summary>
		/// <value>The minimum width.</value>
		protected override int MinimumWidth
		{
			get { return(300); }
		}

		/// <summary>
		/// Gets the minimum height of the editor.
		/// </summary>
		/// <value>The minimum height.</value>
		protected override int MinimumHeight
		{
			get { return(80); }
		}

		#endregion

		/// <summary>
		/// Gets the available tags.
		/// </summary>
		/// <value>The available tags.</value>
		protected abstract string[] AvailableTags
		{
			get;
		}

		/// <summary>
		/// Gets the <see cref="CommunityServer.Components.Tag"/> list for the specified post.
		/// </summary>
		/// <param name="post">The post.</param>
		/// <returns></returns>
		protected abstract string[] GetTags(Post post);

		/// <summary>
		/// Gets the post editable CSS class.
		/// </summary>
		/// <value>The CSS class.</value>
		public string CssClass
		{
			get { return(WebControlUtils.GetStringFromViewState(ViewState, "CssClass", string.Empty)); }
			set { ViewState["CssClass"] = value; }
		}

		/// <summary>
		/// Gets or sets the link CSS class.
		/// </summary>
		/// <value>The link CSS class.</value>
		public string LinkCssClass
		{
			get { return WebControlUtils.GetStringFromViewState(ViewState, "LinkCssClass", string.Empty); }
			set { ViewState["LinkCssClass"] = value; }
		}

		/// <summary>
		/// Gets the URL for a given tag.
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <returns>The tag's link</returns>
		protected abstract string GetUrl(string tag);

		/// <summary>
		/// Determines whether this instance is editable.
		/// </summary>
		/// <param name="post">The post being rendered.</param>
		/// <returns>
		/// 	<c>true</c> if this instance is editable; otherwise, <c>false</c>.
		/// </returns>
		public abstract bool IsEditable(Post post);

		/// <summary>
		/// Determines whether this instance is editable.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance is editable; otherwise, <c>false</c>.
		/// </returns>
		public abstract bool IsEditable();

		/// <summary>
		/// Overriden, raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			if (!Visible || !IsEditable())
				return;

			base.OnPreRender(e);

			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(InlineTagEditorBase), "CommunityServer.Controls.SubForms.PostTagsSubForm.js");
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(PostTagEditableListBase), ClientID + "_AJAX", string.Format(@"<script type=""text/javascript"">
            // <![CDATA[
            var {0}_ajax={{""SaveAndFormat"":function(id,tags,successFunction,failureFunction){{{1}}}}};
            // ]]>
            </script>", ClientID, Page.ClientScript.GetCallbackEventReference(this, "'saveAndFormat:' + id + ':' + tags", "successFunction", "id + ':' + tags", "failureFunction", false)), false);
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(PostTagEditableListBase), ClientID + "_tageditor", string.Format(@"<script type=""text/javascript"">
// <![CDATA[
var {0} = new TagEditor('{0}','{1}','{2}');
// ]]>
</script>", ClientID + "_TagEditor", ClientID + "_AllTags", ClientID + "_Tags"), false);
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(PostTagEditableListBase), ClientID + "_inlinetageditor", string.Format(@"<script type=""text/javascript"">
// <![CDATA[
var {0} = new InlineTagEditor('{0}','{1}','{2}','{3}','{4}');
// ]]>
</script>", ClientID + "_InlineTagEditor", ClientID, ContainerID, ClientID + "_Tags", ClientID + "_AllTags"), false);
		}

		/// <summary>
		/// Overriden, raises the <see cref="E:System.Web.UI.Control.Render"/> event.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> instance to which the content is rendered.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			if (!Visible || !IsEditable())
				return;

			base.Render(writer);
		}

		/// <summary>
		/// Overriden, renders the child content of the editor.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> instance to which the content is rendered.</param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// render tag editor
			writer.Write("<div");

			if (!string.IsNullOrEmpty(CssClass))
				writer.Write(" class=\"{0}\"", CssClass);

			writer.Write(">");

			writer.Write(@"<textarea id=""{0}_Tags"" style=""width: 100%; height: 100%;"" rows=""2"" cols=""30""></textarea>", ClientID);
			writer.Write(@"<div style=""white-space: nowrap; padding-top: 4px;"">");

			writer.Write(@"<table cellpadding=""0"" cellspacing=""0"" border=""0"" width=""100%""><tr><td align=""left"">");

			writer.Write(@"<a href=""#"" onclick=""{0};return false;""", ModalHelper.BuildHandler(Page, SiteUrls.Instance().TagSelectorModal(Globals.UrlEncode(ClientID + "_TagEditor")), 400, 300, "null", false));
			if (!string.IsNullOrEmpty(LinkCssClass))
				writer.Write(" class=\"{0}\"", LinkCssClass);
			writer.Write(">{0}</a>", ResourceManager.GetString("TagEditor_SelectTags"));

			writer.Write(@"</td><td align=""right"">");

			writer.Write("<a href=\"#\" onclick=\"{0}.Save(); return false;\"", ClientID);
			if (!string.IsNullOrEmpty(LinkCssClass))
				writer.Write(" class=\"{0}\"", LinkCssClass);
			writer.Write(">{0}</a>", ResourceManager.GetString("Save"));

			writer.Write("<a href=\"#\" onclick=\"{0}.Close(); return false;\"", ClientID);
			if (!string.IsNullOrEmpty(LinkCssClass))
				writer.Write(" class=\"{0}\"", LinkCssClass);
			writer.Write(">{0}</a>", ResourceManager.GetString("Cancel"));

			// close the table and the rest
			writer.Write(@"</td></tr></table></div></div>");
			writer.Write("<input type=\"hidden\" id=\"{0}_AllTags\" value=\"{1}\" />", ClientID, Globals.HtmlEncode(FormatAvailableTags()));
		}

		/// <summary>
		/// Formats the available tags.
		/// </summary>
		/// <returns>The available tags</returns>
		protected virtual string FormatAvailableTags()
		{
			// <display>&<value>&<display>&<value>
			StringBuilder sbTags = new StringBuilder();

			if (AvailableTags != null)
			{
				foreach (string tag in AvailableTags)
				{
					if (sbTags.Length > 0)
						sbTags.Append("&");

					sbTags.Append(Globals.UrlEncode(System.Web.HttpUtility.HtmlDecode(tag)));
					sbTags.Append("&");
					sbTags.Append(Globals.UrlEncode(tag));
				}
			}

			return sbTags.ToString();
		}

		/// <summary>
		/// Formats the tags.
		/// </summary>
		/// <param name="tagList">The tag list.</param>
		/// <returns>The tags</returns>
		protected virtual string FormatTags(string[] tagList)
		{
			StringBuilder sb = new StringBuilder();

			if (tagList != null && tagList.Length > 0)
			{
				sb.Append(ResourceManager.GetString("TagListTitle"));

				for (int f = 0; f < tagList.Length; f++)
				{
					if (f > 0)
						sb.Append(ResourceManager.GetString("TagListDelimiter"));

					sb.Append("<a href=\"");
					sb.Append(GetUrl(tagList[f]));
					sb.Append("\" rel=\"tag\">");
					sb.Append(tagList[f]);
					sb.Append("</a>");
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Formats the tags for display
		/// </summary>
		/// <param name="p">The post.</param>
		/// <returns>The tags</returns>
		public virtual string FormatTags(Post p)
		{
			return FormatTags(GetTags(p));
		}
	}
}
