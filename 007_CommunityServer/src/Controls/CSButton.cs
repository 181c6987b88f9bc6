/*
 * Exposes an ASP.NET Button through the IButton interface, returning itself as the control and
 * handing back its own attribute collection.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace CommunityServer.Controls
{
    public class CSButton : Button, IButton, IText, ITextControl
    {
        public Control Control { get { return this; } }
        System.Web.UI.AttributeCollection IButton.Attributes
        {
            get { return this.Attributes; }
        }
    }
}
