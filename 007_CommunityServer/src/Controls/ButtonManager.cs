/*
 * Lets calling code handle Button and LinkButton controls through the single IButton interface. A
 * control that already implements IButton is returned as it is. A plain Button or LinkButton gets
 * a wrapper that forwards to it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
    public class ButtonManager
    {

        /// <summary>
        /// Throws on null instead of returning null, unlike Create.
        /// </summary>
        public static IButton CreateButton(Button button)
        {
            if (button == null)
                throw new ArgumentNullException("button", "The button parameter can not be null");

            return new ButtonWrapper(button);
        }

        public static IButton CreateLinkButton(LinkButton button)
        {
            if (button == null)
                throw new ArgumentNullException("button", "The button parameter can not be null");

            return new LinkButtonWrapper(button);
        }

        /// <summary>
        /// Example: a CSLinkButton comes back unwrapped, a plain LinkButton gets a
        /// LinkButtonWrapper, and any other control, or null, yields null.
        /// </summary>
        public static IButton Create(Control cntrl)
        {
            if (cntrl == null)
                return null;

            IButton button = cntrl as IButton;

            if (button == null)
            {
                if (cntrl is Button)
                    button = CreateButton(cntrl as Button);
                else if (cntrl is LinkButton)
                    button = CreateLinkButton(cntrl as LinkButton);
            }

            return button;
        }
    }
}
