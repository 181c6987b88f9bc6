/*
 * Adapts a LinkButton to IButton the same way ButtonWrapper does for Button. Every event
 * subscription and property access goes straight to the wrapped control, and the only state kept
 * is the reference. Instances come from ButtonManager because the constructor is internal.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
    public class LinkButtonWrapper : IButton
    {
        /// <summary>
        /// Set once in the constructor. ButtonManager.CreateLinkButton throws on null before this
        /// point, so the members use it unchecked.
        /// </summary>
        private LinkButton _button;

        internal LinkButtonWrapper(LinkButton button)
        {
            _button = button;
        }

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

        /// <summary>
        /// The CommandEventArgs handed to handlers carry the CommandName and CommandArgument set
        /// through the properties below, since both live on the same LinkButton.
        /// </summary>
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
                _button.CommandName= value;
            }
        }

        public bool CausesValidation
        {
            get { return _button.CausesValidation; }
            set { _button.CausesValidation = value; }
        }

        #region IButton Members

        /// <summary>
        /// Returns the LinkButton itself, so it can be added to or looked up in the control tree.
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
        /// The collection the LinkButton renders from, so attributes added here appear on the link.
        /// </summary>
        public AttributeCollection Attributes
        {
            get
            {
                return _button.Attributes;
            }
        }

        #endregion
    }
}
