/*
 * Renders one of two templates depending on whether the current user is anonymous, building the
 * chosen template's controls when child controls are created; if that case has no template,
 * nothing is rendered.
 */
using System.Web.UI;
using System.ComponentModel;
using System.Drawing.Design;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.Glow;

namespace CommunityServer.ControlPanel.Controls
{
    /// <summary>
    /// Displays the content of a different child template depending on the 
    /// authentication status of the current connection.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    public class LoginView : Control
    {
        public LoginView()
        {
        }

        /// <summary>
        /// The page parser sets both templates from inner properties in the markup, and either may
        /// be null.
        /// </summary>
        private ITemplate _anonymousTemplate;

        private ITemplate _loggedInTemplate;

        protected override void CreateChildControls()
        {
            // Cleared first so a repeat call does not add a second copy of the template.
            this.Controls.Clear();

            ITemplate template = null;
            if (CSContext.Current.User.IsAnonymous)
            {
                template = AnonymousTemplate;
            }
            else
            {
                template = LoggedInTemplate;
            }

            if (template != null)
            {
                // The template is instantiated into a plain Control wrapper, which becomes the
                // view's only child.
                Control child = new Control();
                template.InstantiateIn(child);

                this.Controls.Add(child);
            }
        }

        /// <summary>
        /// This is the content template that is displayed for anonymous users.
        /// </summary>
        [Browsable(false), Description("TODO SkinTemplate Description"), DefaultValue((string)null), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate AnonymousTemplate
        {
            get
            {
                return _anonymousTemplate;
            }
            set
            {
                _anonymousTemplate = value;
            }
        }


        /// <summary>
        /// Content shown to any user who is not anonymous.
        /// </summary>
        [Browsable(false), Description("TODO SkinTemplate Description"), DefaultValue((string)null), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate LoggedInTemplate
        {
            get
            {
                return _loggedInTemplate;
            }
            set
            {
                _loggedInTemplate = value;
            }
        }

    }
}
