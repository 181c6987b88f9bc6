/*
 * Renders a plain text literal whose value lives in view state, and hides itself whenever that
 * text is empty.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Represents a Text control
    /// </summary>
    public class WrappedLiteral : WrappedContentBase, IText, ITextControl
    {
        #region Private Properties

        /// <summary>
        /// Created only when default content is bound; until then, changes to Text are kept in view
        /// state alone.
        /// </summary>
        LiteralControl _literal;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the text contained in this control
        /// </summary>
        public string Text
        {
            // Unset text reads as an empty string, never null.
            get { return ( ViewState[ "Text" ] == null ) ? String.Empty : ViewState[ "Text" ] as string; }
            set
            {
                ViewState[ "Text" ] = value;
                // Keeps an already bound literal in sync, so text set after binding still renders.
                if( _literal != null )
                    _literal.Text = value;
            }
        }

        #endregion
        #region Overridden Members

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            _literal = new LiteralControl(Text);
            control.Controls.Add(_literal);
        }

        public override bool Visible 
        {
            get
            {
                // Empty text hides the control even when Visible was set to true.
                if (string.IsNullOrEmpty(Text))
                    return false;
                else
                    return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        public Control Control 
        {
            // Satisfies IText by returning the control itself.
            get { return this; }
        }
        #endregion
    }
}
