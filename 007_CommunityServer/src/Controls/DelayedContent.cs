using System.ComponentModel;
using System.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.Controls
{
    /// <summary>
    /// A type of content control that renders its content after a user-action is initiated using AJAX.
    /// <para>This control should be used with declarative content. Programmatic content will result in errors.</para>
    /// </summary>
    public class DelayedContent : DelayedContentBase
    {
        private ITemplate _notLoadedTemplate;

        /// <summary>
        /// Gets or sets the template to be rendered as the content before it is loaded.
        /// </summary>
        [
        DefaultValue(null),
        Browsable(false),
        Description("Defines the ITemplate to be rendered until the control has been loaded, if defined and the control is rendered."),
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public virtual ITemplate NotLoadedTemplate
        {
            get { return this._notLoadedTemplate; }
            set { this._notLoadedTemplate = value; }
        }

        protected override ITemplate GetNotLoadedTemplate()
        {
            // A declared placeholder template replaces the default one, which binds nothing.
            if (this.NotLoadedTemplate != null)
                return this.NotLoadedTemplate;

            return base.GetNotLoadedTemplate();
        }
        
        public bool LoadImmediately
        {
            // By default the content waits until the client requests it.
            get { return (bool)(ViewState["LoadImmediately"] ?? false); }
            set { ViewState["LoadImmediately"] = value; }
        }

        protected override bool GetLoadImmediately()
        {
            return this.LoadImmediately;
        }


        /// <summary>
        /// Both default binders are empty, so without templates nothing is rendered either before
        /// or after loading.
        /// </summary>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
        }

        protected override void BindDefaultNotLoadedContent(Control control, IDataItemContainer dataItemContainer)
        {
        }
    }
}
