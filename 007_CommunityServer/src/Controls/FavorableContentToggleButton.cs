using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// This control displays a button that displayes the contents of an IFavorabledContent object to determine
    /// if it is a favorite. Optionally, the button will add or remove the object from favorites when the state is toggled
    /// </summary>
    public class FavorableContentToggleButton : PreTemplatedToggleButtonBase
    {
        #region ITemplateEntry

        protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("No")));
        }

        public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("Yes")));
        }

        public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl("..."));
        }


        #endregion

        #region Private Properties
        /// <summary>
        /// Favourite state is looked up once per request and cached; _isOnLoaded separates "not yet
        /// loaded" from "not a favourite".
        /// </summary>
        private bool _isOn;
        private bool _isOnLoaded;
        #endregion

        #region Overridden Members

        /// <summary>
        /// Gets or sets whether the button is on, which is the same as whether the DataSource is in the user's favorites
        /// </summary>
        protected override bool IsOn
        {
            get
            {
                // When the source is not IFavorableContent the state is still marked loaded and
                // stays off.
                if( !_isOnLoaded && DataSource != null )
                {
                    CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
                    IFavorableContent obj = DataSource as IFavorableContent;
                    if( obj != null )
                        _isOn = obj.IsFavorite( context.User );
                    _isOnLoaded = true;
                }

                return _isOn;
            }
            set
            {
                // Setting the state saves the change to the user's favourites at once; with no
                // usable source the assignment is ignored and the cache is left untouched.
                if( DataSource != null )
                {
                    CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
                    IFavorableContent obj = DataSource as IFavorableContent;
                    if( obj != null )
                    {
                        if( value )
                            obj.AddToFavorites(context.User);
                        else
                            obj.RemoveFromFavorites(context.User);

                        _isOn = value;
                        _isOnLoaded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Overridden to initialize custom properties
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit( EventArgs e )
        {
            // Set before base.OnInit so the base class sees it during its own initialization.
            EnableChangeStateCallback = true;
            base.OnInit(e);
        }

        /// <summary>
        /// Gets or sets whether this control is visible.
        /// </summary>
        public override bool Visible
        {
            get 
            {
                // Hidden for anonymous users, who have no favourites, and when there is nothing to
                // toggle.
                if (DataSource == null || CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous)
                    return false;
                else
                    return base.Visible;
            }
            set 
            {
                base.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the data source for this control
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (base.DataSource == null)
                {
                    base.DataSource = CSControlUtility.Instance().GetCurrentFavorableContent(this);
                }

                return base.DataSource;
            }
            set
            {
                if (value is IFavorableContent)
                    base.DataSource = value;
                else
                    throw new InvalidCastException("DataSource must be a valid IFavorableContent object");
            }
        }
        #endregion
    }
}
