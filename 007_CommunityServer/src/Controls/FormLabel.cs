using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using System.Web.UI.HtmlControls;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Renders a label linked to a form input control
    /// </summary>
    public class FormLabel : PreTemplatedWrappedContentBase
    {
        /// <summary>
        /// Gets or sets the name of the resource file.
        /// </summary>
        /// <value>The name of the resource file.</value>
        public string ResourceFile
        {
            get { return (string)ViewState["ResourceFile"] ?? string.Empty; }
            set { ViewState["ResourceFile"] = value; }
        }

        /// <summary>
        /// Gets or sets the name of the resource.
        /// </summary>
        /// <value>The name of the resource.</value>
        public string ResourceName
        {
            get { return (string)ViewState["ResourceName"] ?? string.Empty; }
            set { ViewState["ResourceName"] = value; }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        /// <summary>
        /// Gets or sets the label CSS class.
        /// </summary>
        /// <value>The label CSS class.</value>
        public string LabelCssClass
        {
            get { return (string)ViewState["LabelCssClass"] ?? string.Empty; }
            set { ViewState["LabelCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the id of the control the label is for.
        /// </summary>
        /// <value>The id of the labelled control.</value>
        public string LabelForId
        {
            get { return (string)ViewState["LabelForId"] ?? string.Empty; }
            set { ViewState["LabelForId"] = value; }
        }

        /// <summary>
        /// Binds default content to the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            //use actual resource name
            if (!string.IsNullOrEmpty(ResourceName))
                control.Controls.Add(new LiteralControl(ResourceManager.GetString(ResourceName, ResourceFile)));
            //actual text
            else if (!string.IsNullOrEmpty(Text))
                control.Controls.Add(new LiteralControl(Text));
        }

        /// <summary>
        /// Gets the content template wrapper.
        /// </summary>
        /// <value>The content template wrapper.</value>
        protected override System.Web.UI.Control GetContentTemplateWrapper()
        {
            // The wrapper is a <label> element, and the bound text becomes its contents.
            HtmlGenericControl control = new HtmlGenericControl("label");

            if (!string.IsNullOrEmpty(LabelForId))
            {
                // LabelForId is the server id, resolved to the rendered ClientID, because the
                // browser matches "for" against the client-side id.
                var forControl = CSControlUtility.Instance().FindControl(this, LabelForId);
                // If the target control is not found, the "for" attribute is simply left off.
                if (forControl != null)
                    control.Attributes["for"] = forControl.ClientID;
            }

            if (!string.IsNullOrEmpty(LabelCssClass))
                control.Attributes["class"] = LabelCssClass;

            return control;
        }
    }
}
