using System.Web.UI;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Provides an <see cref="WrappedContentBase"/> control with a <see cref="ContentTemplate"/> property that will always take
    /// precidence over any output that would otherwise be defined by the control.
    /// </summary>
    public abstract class PreTemplatedWrappedContentBase : WrappedContentBase
    {
        private ITemplate _contentTemplate;

        /// <summary>
        /// Gets or sets the custom <see cref="ITemplate"/> to use as output for this contrl, overriding any default or placeholder output.
        /// </summary>
        /// <value>The content template.</value>
        [PersistenceMode(PersistenceMode.InnerProperty), System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Defines the ITemplate to be rendered as the content of the control, if defined and the control is rendered.")]
        public virtual ITemplate ContentTemplate
        {
            get { return _contentTemplate; }
            set
            {
                _contentTemplate = value;
            }
        }

        /// <summary>
        /// An assigned ContentTemplate always takes the place of the default content.
        /// </summary>
        protected override ITemplate GetContentTemplate()
        {
            if (ContentTemplate == null)
                return DefaultContentTemplate;
            else
                return ContentTemplate;
        }

        protected virtual ITemplate DefaultContentTemplate
        {
            get {
                // A new template is created on each call and bound to this control's default
                // content methods.
                return new SingleBoundItemTemplate(new SingleBoundItemTemplate.DataBinder(BindDefaultContent),
                    new SingleBoundItemTemplate.ChildControlCreator(CreateDefaultContentControls));
            }
        }
    }
}
