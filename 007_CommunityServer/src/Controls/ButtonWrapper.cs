/*
 * Adapts an ASP.NET Button to IButton by forwarding every event subscription and property read or
 * write straight to the wrapped control. It keeps no state besides that reference. Instances come
 * from ButtonManager, since the constructor is internal.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
    public class ButtonWrapper : IButton
    {
        /// <summary>
        /// Set once in the constructor. ButtonManager.CreateButton throws on null before
        /// constructing, so the members dereference it without a check.
        /// </summary>
        private Button _button;

        internal ButtonWrapper(Button button)
        {
            _button = button;
        }

        /// <summary>
        /// Handlers are attached to the underlying Button itself. They fire with that Button as
        /// sender, and detaching works through either the wrapper or the Button.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                _button.Click += value;
            }
            remove
            {
                _button.Click -= value;
            }
        }

        public event CommandEventHandler Command
        {
            add
            {
                _button.Command += value;
            }
            remove
            {
                _button.Command -= value;
            }
        }

        public bool CausesValidation
        {
            get { return _button.CausesValidation; }
            set { _button.CausesValidation = value; }
        }

        #region IButton Members

        /// <summary>
        /// Returns the wrapped Button, not the wrapper, so placing it in the control tree or
        /// finding it by ID works on the real control.
        /// </summary>
        public Control Control
        {
            get
            {
                return _button;
            }
        }

        #endregion

        #region IButton Members


        public bool Visible
        {
            get
            {
                return _button.Visible;
            }
            set
            {
                _button.Visible = value;
            }
        }

        #endregion

        #region ITextControl Members

        public string Text
        {
            get
            {
                return _button.Text;
            }
            set
            {
                _button.Text = value;
            }
        }

        #endregion
        #region IButton Members

        /// <summary>
        /// The Button's own attribute collection, so attributes added here render on the button.
        /// </summary>
        public AttributeCollection Attributes
        {
            get
            {
                return _button.Attributes;
            }
        }

        public string CommandArgument
        {
            get
            {
                return _button.CommandArgument;
            }
            set
            {
                _button.CommandArgument = value;
            }
        }

        public string CommandName
        {
            get
            {
                return _button.CommandName;
            }
            set
            {
                _button.CommandName = value;
            }
        }
        #endregion
    }
}
