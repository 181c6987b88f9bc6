using System.Web.UI;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Base class for actions that are executed by forms and render no markup.
    /// </summary>
    public abstract class ActionBase : Control
    {
        public abstract void Execute(Control sender, object parameter);

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
