/*
 * Renders a tag picker that runs in the browser. AttachChildControls puts an empty container div
 * into the configured placeholder and wires the select button to the script. OnPreRender then
 * loads the embedded SelectTagsForm script and creates a client object named after ClientID, which
 * fills that div. The button's onclick returns false, so selecting tags causes no postback.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Configuration;
using System.Web.UI.Design;

namespace CommunityServer.Controls
{
	[
	DefaultProperty("Text"),
	ToolboxData("<{0}:SelectTagsForm runat=server></{0}:SelectTagsForm>")
	]
	public class SelectTagsForm : WrappedFormBase
	{
        protected PlaceHolder TagListPlaceHolder;
        protected IButton SelectButton;

		/// <summary>
		/// This is the number of columns passed to the client checkbox list. It is 2 when never
		/// set.
		/// </summary>
		public int CheckboxListColumns
		{
			set { ViewState["CheckboxListColumns"] = value; }
			get { return ((ViewState["CheckboxListColumns"] == null) ? 2 : (int)ViewState["CheckboxListColumns"]); }
		}
        		
		/// <summary>
		/// A string representing the id of a hidden textbox to save the changes you wish to save into
		/// </summary>
		public string TagListPlaceHolderId
		{
			get { return (ViewState["TagListPlaceHolderId"] as string) ?? string.Empty; }
			set { ViewState["TagListPlaceHolderId"] = value; }
		}

        /// <summary>
        /// The id of a valid IButton that will trigger the tag parameters to save to the textbox
        /// </summary>      
        public string SelectButtonId
        {
            get { return (ViewState["SelectButtonId"] as string) ?? string.Empty; }
            set { ViewState["SelectButtonId"] = value; }
        }

        protected override void AttachChildControls()
        {
            TagListPlaceHolder = CSControlUtility.Instance().FindControl(this, TagListPlaceHolderId) as PlaceHolder;
            SelectButton = CSControlUtility.Instance().FindButtonControl(this, SelectButtonId);

            // Both the placeholder and the select button are required, and if either id fails to
            // resolve an exception stops rendering.
            if (TagListPlaceHolder == null || SelectButton == null)
            {
                throw new InvalidOperationException("TagListPlaceHolderId and SelectButtonId must be valid controls to render a SelectTagsForm");
            }

            // The handler calls SaveTags on the client object whose variable name is ClientID, as
            // declared in the startup script.
            SelectButton.Attributes.Add("onclick", string.Format("{0}.SaveTags(); return false;", ClientID));

            // The div id is ClientID plus _CheckBoxList, the same id that OnPreRender passes to
            // the client constructor.
            TagListPlaceHolder.Controls.Add(new LiteralControl(string.Format("<div id=\"{0}_CheckBoxList\"></div>", ClientID)));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(SelectTagsForm), "CommunityServer.Controls.Forms.SelectTagsForm.js");

            // The startup script is keyed by ClientID, so each form instance registers its own
            // object. The TagEditor query string value is encoded before it is placed inside
            // single quotes.
            CSControlUtility.Instance().RegisterStartupScript(
                this,
                typeof(SelectTagsForm),
                ClientID,
                string.Format("<script type=\"text/javascript\">\n// <![CDATA[\nvar {0} = new SelectTagsForm('{0}', '{0}_CheckBoxList', '{1}', {2});\n// ]]>\n</script>",
                    ClientID,
                    EncodeJavaScriptString(Page.Request.QueryString["TagEditor"].ToString()),
					CheckboxListColumns.ToString()),
                false);
        }

        private static string EncodeJavaScriptString(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c < 128 && char.IsLetterOrDigit(c))
                    sb.Append(c);
                else
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            return sb.ToString();
        }
    }
}
