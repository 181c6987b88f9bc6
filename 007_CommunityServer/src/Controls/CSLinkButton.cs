/*
 * A LinkButton that implements IButton itself, so ButtonManager.Create returns it without a
 * wrapper and Control is the button.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
    public class CSLinkButton : LinkButton, IButton
    {
        #region IButton Members

        public Control Control
        {
            get
            {
                return this;
            }
        }
        #endregion
        #region IButton Members

        /// <summary>
        /// Explicit implementation that hands back the inherited Attributes collection.
        /// </summary>
        AttributeCollection IButton.Attributes
        {
            get
            {
                return this.Attributes;
            }
        }

        #endregion
    }
}
