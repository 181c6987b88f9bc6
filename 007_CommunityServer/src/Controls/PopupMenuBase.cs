using System;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using Valbeto.Glow;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Gives an abstract basis from which to define popup menus
	/// </summary>
	public abstract class PopupMenuBase : WrappedContentBase
	{
		/// <summary>
		/// Defines whether multiple copies of a menu can share the same instance, reducing server side memory usage and multiple definitions of the menu in the client.
		/// </summary>
		protected bool EnableMenuReuse
		{
			get { return (bool?)(ViewState["EnableMenuReuse"]) ?? false; }
			set { ViewState["EnableMenuReuse"] = value; }
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		protected bool OwnsMenu
		{
			get
			{
				// _createdMenu is set during child control creation, so children are built before
				// it is read.
				EnsureChildControls();
				return _createdMenu;
			}
		}
		private bool _createdMenu;

		/// <summary>
		/// For internal use only
		/// </summary>
		protected void EnsureMenuIsRendered()
		{
			CreateMenu();
		}
		/// <summary>
		/// With reuse on, controls with the same configuration key share one PopupMenu stored in
		/// Context.Items for the request; only the control that creates it adds it to its tree and
		/// configures it.
		/// </summary>
		private void CreateMenu()
		{
			if (EnableMenuReuse)
			{
				_createdMenu = false;

				PopupMenu menu = Context.Items[GetMenuConfigurationKey()] as PopupMenu;
				// A stored menu that will not be rendered cannot serve this control, so a new one
				// replaces it under the same key.
				if (menu == null || !CSControlUtility.Instance().WillBeRendered(menu))
				{
					menu = new PopupMenu();
					menu.ExpandableImageHeight = ExpandableImageHeight;
					menu.ExpandableImageUrl = ExpandableImageUrl;
					menu.ExpandableImageWidth = ExpandableImageWidth;
					menu.MenuDirection = MenuDirection;
					menu.MenuGroupCssClass = MenuGroupCssClass;
					menu.MenuItemCssClass = MenuItemCssClass;
					menu.MenuItemExpandedCssClass = MenuItemExpandedCssClass;
					menu.MenuItemIconHeight = MenuItemIconHeight;
					menu.MenuItemIconWidth = MenuItemIconWidth;
					menu.MenuItemSelectedCssClass = MenuItemSelectedCssClass;
					menu.ZIndex = ZIndex;

					_createdMenu = true;
					Context.Items[GetMenuConfigurationKey()] = menu;
				}

				_menu = menu;
				if (_createdMenu)
				{
					Controls.Add(_menu);
					ConfigureMenu();
				}
			}
			else
			{
				// Without reuse each control owns a private menu.
				_createdMenu = true;
                _menu = new PopupMenu();
				_menu.ExpandableImageHeight = ExpandableImageHeight;
				_menu.ExpandableImageUrl = ExpandableImageUrl;
				_menu.ExpandableImageWidth = ExpandableImageWidth;
				_menu.MenuDirection = MenuDirection;
				_menu.MenuGroupCssClass = MenuGroupCssClass;
				_menu.MenuItemCssClass = MenuItemCssClass;
				_menu.MenuItemExpandedCssClass = MenuItemExpandedCssClass;
				_menu.MenuItemIconHeight = MenuItemIconHeight;
				_menu.MenuItemIconWidth = MenuItemIconWidth;
				_menu.MenuItemSelectedCssClass = MenuItemSelectedCssClass;
				_menu.ZIndex = ZIndex;

				Controls.Add(_menu);
				ConfigureMenu();
			}
		}

        /// <summary>
        /// Allows menu to be configured with additional client menu items
        /// </summary>
        protected virtual void ConfigureMenu()
        {
            
        }

		private Valbeto.Glow.PopupMenu _menu;

		/// <summary>
		/// May return null if the menu has not been defined.
		/// </summary>
		protected Valbeto.Glow.PopupMenu Menu
		{
			get
			{
				EnsureChildControls();
				return _menu; 
			}
		}

		protected override void CreateDefaultContentControls (Control control)
		{
			base.CreateDefaultContentControls(control);

			// Creates the menu when none exists or the current one will not render; otherwise an
			// owned menu is re-added because a rebuild cleared Controls.
			if (_menu == null || !CSControlUtility.Instance().WillBeRendered(_menu))
			{
                CreateMenu();
			}
                
            else if (_createdMenu)
            {
                Controls.Add(_menu);
            }
			
		}

		/// <summary>
		/// Ensures that prerendering occurs if it didn't happen prior to this event firing.
		/// Delays rendering of the menu until after that point so that it is lower on the
		/// DOM.
		/// </summary>
		protected override void OnPreRender (EventArgs e)
		{
            base.OnPreRender(e);

			// Late safety net: if the control is visible but its menu still will not render, a
			// menu is created now, which also places it lower in the output.
			if (Visible  &&  ! CSControlUtility.Instance().WillBeRendered(this.Menu))
			{
				CreateMenu();
			}

            
		}

        /// <summary>
        /// Render template within the button that the user clicks to activate menu
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty),
        Browsable(false), 
        DefaultValue(null),
        Description("Defines the ITemplate to be rendered within the button that, when clicked, opens the pop-up menu")]
        public virtual ITemplate ButtonTemplate
        {
            get { return _buttonTemplate; }
            set { _buttonTemplate = value; }
        }
        private ITemplate _buttonTemplate;

        /// <summary>
        /// Defines a css class that is applied to the output link (text/content)
        /// when the menu is not visible/active.
        /// </summary>
        public virtual string ButtonInactiveCssClass
        {
            get
            {
                return ViewState["ButtonInactiveCssClass"] as string ?? string.Empty;
            }
            set { ViewState["ButtonInactiveCssClass"] = value; }
        }

        /// <summary>
        /// Defines a css class that is applied to the anchor (text/content)
        /// when the menu is visible/active.
        /// </summary>
        public virtual string ButtonActiveCssClass
        {
            get
            {
                return ViewState["ButtonActiveCssClass"] as string ?? string.Empty;
            }
            set { ViewState["ButtonActiveCssClass"] = value; }
        }

		/// <summary>
		/// Allows setting the value for the default rendered content if no content is provided.
		/// </summary>
		public string Text
		{
			get { return ViewState["Text"] as string ?? string.Empty; }
			set { ViewState["Text"] = value; }
		}

		/// <summary>
		/// Allows setting the value for the default rendered content if no content is provided.
		/// </summary>
		public string ResourceName
		{
			get { return ViewState["ResourceName"] as string ?? string.Empty; }
			set { ViewState["ResourceName"] = value; }
		}

		public string ResourceFile
		{
			get { return ViewState["ResourceFile"] as string ?? string.Empty; }
			set { ViewState["ResourceFile"] = value; }
		}

		public int ExpandableImageHeight
		{
            get { return (int?)(ViewState["ExpandableImageHeight"]) ?? 0; }
            set { ViewState["ExpandableImageHeight"] = value; }
		}

		public string ExpandableImageUrl
		{
			get { return (string)(ViewState["ExpandableImageUrl"]) ?? string.Empty; }
            set { ViewState["ExpandableImageUrl"] = value; }
		}
        
		public int ExpandableImageWidth
		{
            get { return (int?)(ViewState["ExpandableImageWidth"]) ?? 0; }
            set { ViewState["ExpandableImageWidth"] = value; }
		}

		public MenuDirection MenuDirection
		{
			get
            {
                MenuDirection? result = ViewState["MenuDirection"] as Nullable<MenuDirection>;
                return result == null ? MenuDirection.Northeast : result.Value;
            }
            set { ViewState["MenuDirection"] = value; }
		}

		public string MenuGroupCssClass
		{
			get { return (string)(ViewState["MenuGroupCssClass"]) ?? string.Empty; }
			set { ViewState["MenuGroupCssClass"] = value; }
		}

		public string MenuItemCssClass
		{
			get { return (string)(ViewState["MenuItemCssClass"]) ?? string.Empty; }
			set { ViewState["MenuItemCssClass"] = value; }
		}

		public string MenuItemExpandedCssClass
		{
			get { return (string)(ViewState["MenuItemExpandedCssClass"]) ?? string.Empty; }
			set { ViewState["MenuItemExpandedCssClass"] = value; }
		}

		public int MenuItemIconHeight
		{
            get { return (int?)(ViewState["MenuItemIconHeight"]) ?? 0; }
            set { ViewState["MenuItemIconHeight"] = value; }
		}

		public int MenuItemIconWidth
		{
            get { return (int?)(ViewState["MenuItemIconWidth"]) ?? 0; }
            set { ViewState["MenuItemIconWidth"] = value; }
		}

		public string MenuItemSelectedCssClass
		{
			get { return (string)(ViewState["MenuItemSelectedCssClass"]) ?? string.Empty; }
			set { ViewState["MenuItemSelectedCssClass"] = value; }
		}

		public int ZIndex
		{
            get { return (int?)(ViewState["ZIndex"]) ?? 0; }
            set { ViewState["ZIndex"] = value; }
		}

		/// <summary>
		/// Key covers every menu setting plus the concrete type, so only identically configured
		/// controls of the same type share a menu.
		/// </summary>
		protected virtual string GetMenuConfigurationKey()
		{
			return string.Format("{11}-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}-{9}-{10}",
				ExpandableImageHeight,
				ExpandableImageUrl,
				ExpandableImageWidth,
				MenuDirection,
				MenuGroupCssClass,
				MenuItemCssClass,
				MenuItemExpandedCssClass,
				MenuItemIconHeight,
				MenuItemIconWidth,
				MenuItemSelectedCssClass,
				ZIndex, this.GetType().FullName);
		}


		/// <summary>
		/// Generates markup that initiates the pop up menu
		/// </summary>
		protected override void BindDefaultContent (Control control, IDataItemContainer dataItemContainer)
		{
			HyperLink hyperlink = GetButtonHyperLink();
            hyperlink.CssClass = ButtonInactiveCssClass;

            // Content priority is ButtonTemplate, then the resource string, then Text.
            if (ButtonTemplate != null)
            {
                var item = new WrappedControlDataItem(DataSource, 0, 0);
                ButtonTemplate.InstantiateIn(item);
                hyperlink.Controls.Add(item);
            }
			else if (!string.IsNullOrEmpty(ResourceName))
			{
				hyperlink.Controls.Add(new LiteralControl(CommunityServer.Components.ResourceManager.GetString(ResourceName, ResourceFile)));
			}
			else
			{
				hyperlink.Controls.Add(new LiteralControl(Text));
			}

			control.Controls.Add(hyperlink);
		}


		protected abstract HyperLink GetButtonHyperLink ();
	}
}
