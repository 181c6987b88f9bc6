/*
 * Edits a hierarchical list of navigation links as a drag-and-drop tree with add, edit and delete
 * buttons, and serves as the property control for a stored configuration value.
 * SetConfigurationPropertyValue turns the stored string into links and then into tree nodes.
 * GetConfigurationPropertyValue reverses this on postback by turning the tree back into links and
 * serializing them. Both calls need the child controls, so OnInit builds them first. Client-side
 * DynamicNavigation_* script functions, registered at PreRender, handle the buttons and node
 * moves.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valbeto.Glow;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Components;
using Button = System.Web.UI.WebControls.Button;
using TreeNode = Valbeto.Glow.TreeNode;
using TreeNodeCollection = Valbeto.Glow.TreeNodeCollection;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A custom control for the dynamic navigation (buttons)
	/// </summary>
	public class DynamicNavigationCustomControl : Control, IPropertyControl
	{
		private Tree _tree;
		private Button _addButton;
		private Button _editButton;
		private Button _deleteButton;

		/// <summary>
		/// Caches the result of GetConfigurationPropertyValue, so this instance serializes the tree
		/// and expires the navigation cache at most once.
		/// </summary>
		private string _currentValue;
		private Property _configurationProperty;
		private ConfigurationDataBase _configurationData;

		/// <summary>
		/// Creates the child controls of the control
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			Controls.Add(new LiteralControl("<div>"));
			_tree = new Tree();
			_tree.Width = new Unit(90, UnitType.Percentage);
			_tree.Height = new Unit(200);
			_tree.EnableDragAndDrop = true;
			Controls.Add(_tree);
			Controls.Add(new LiteralControl("</div><div>"));

			_addButton = new Button();
			_addButton.ID = "add";
			_addButton.Text = ResourceManager.GetString("Add");
			Controls.Add(_addButton);

			_editButton = new Button();
			_editButton.ID = "edit";
			_editButton.Text = ResourceManager.GetString("Edit");
			Controls.Add(_editButton);

			_deleteButton = new Button();
			_deleteButton.ID = "delete";
			_deleteButton.Text = ResourceManager.GetString("Delete");
			Controls.Add(_deleteButton);

			Controls.Add(new LiteralControl("</div>"));

			// Each handler receives the tree's client ID so the script can act on it. Each handler
			// returns false, so clicking a button does not post the form back.
			_addButton.OnClientClick = "DynamicNavigation_Add('" + _tree.ClientID + "'); return false;";
			_editButton.OnClientClick = "DynamicNavigation_Edit('" + _tree.ClientID + "'); return false;";
			_deleteButton.OnClientClick = "DynamicNavigation_Delete('" + _tree.ClientID + "'); return false;";
		}

		/// <summary>
		/// Raises Init
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Builds the tree and buttons during Init so that they already exist whenever either
			// configuration-value method is called.
			EnsureChildControls();
		}

		/// <summary>
		/// Raises PreRender
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			string additionalImageQueryString = string.Empty;
			var themeConfigurationData = ConfigurationData as ThemeConfigurationData;
			if (themeConfigurationData != null)
			{
				// For theme configuration data, the section ID is added to the item-configuration
				// URL passed to DynamicNavigation_Initialize. For example, SectionID 5 gives
				// "SectionID=5&", with a trailing '&'.
				additionalImageQueryString = "SectionID=" + themeConfigurationData.SectionID + "&";
			}

			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(DynamicNavigationCustomControl), "CommunityServer.Controls.PropertyControls.DynamicNavigationCustomControl.js");
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(DynamicNavigationCustomControl), "initialize", string.Format("DynamicNavigation_Initialize('{0}');", JavaScript.Encode(SiteUrls.Instance().ControlPanel_Settings_ConfigureDynamicNavigationItem + additionalImageQueryString)), true);

			int maximumDepth;
			// The move callback is set only when the property has a maximumDepth attribute that
			// parses as an integer. For example, maximumDepth="2" produces a call to
			// DynamicNavigation_ItemMoved(tree,node,originalParent,2). Without a valid attribute,
			// no client move handler is set.
			if (ConfigurationProperty != null && !string.IsNullOrEmpty(ConfigurationProperty.Attributes["maximumDepth"]) && int.TryParse(ConfigurationProperty.Attributes["maximumDepth"], out maximumDepth))
			{
				_tree.OnNodeMovedClientFunction = "new Function('tree','node','originalParent','DynamicNavigation_ItemMoved(tree,node,originalParent," + maximumDepth + ");')";
			}
		}

		/// <summary>
		/// Gets or sets the configuration property being updated
		/// </summary>
		public Property ConfigurationProperty
		{
			get { return _configurationProperty; }
			set { _configurationProperty = value; }
		}

		/// <summary>
		/// Gets or sets the configuration data being updated
		/// </summary>
		public ConfigurationDataBase ConfigurationData
		{
			get { return _configurationData; }
			set { _configurationData = value; }
		}

		/// <summary>
		/// Sets the current configuration property value
		/// </summary>
		/// <param name="value">The property's value</param>
		public void SetConfigurationPropertyValue(object value)
		{
			EnsureChildControls();

			List<CSLink> links = Navigation.DeserializeNavigationItems(value.ToString());
			// If the stored value yields no links, the editor starts from the site's main
			// navigation links instead.
			if (links.Count == 0)
				links = Globals.MakeList<CSLink>(Globals.GetSiteUrls().MainNavigationLinks);

			// The tree is cleared first so that calling this more than once does not pile up
			// duplicate nodes.
			_tree.Nodes.Clear();
			PopulateTreeNodesFromLinks(links, _tree.Nodes);
		}

		/// <summary>
		/// Get the current configuration property value
		/// </summary>
		/// <returns></returns>
		public object GetConfigurationPropertyValue()
		{
			EnsureChildControls();

			if (_currentValue == null)
			{
				// On postback the tree holds the user's edits, so its nodes are rebuilt into links
				// and serialized. On a first load, the stored string is returned as it is.
				if (Page.IsPostBack)
				{
					List<CSLink> links = new List<CSLink>();
					PopulateLinksFromTreeNodes(_tree.Nodes, links, 0);
					_currentValue = Navigation.SerializeNavigationItems(links);
					// The navigation cache is expired every time the tree is serialized here.
					Navigation.ExpireCache();
				}
				else
				{
					_currentValue = ConfigurationData.GetStringValue(ConfigurationProperty);
				}
			}

			return _currentValue;
		}

		/// <summary>
		/// This event is not supported
		/// </summary>
		public event ConfigurationPropertyChanged ConfigurationValueChanged
		{
			// Both add and remove throw, so callers must not subscribe to this event.
			add
			{
				throw new InvalidOperationException("The DynamicNavigationCustomControl does not support the ConfigurationValueChanged event");
			}
			remove
			{
				throw new InvalidOperationException("The DynamicNavigationCustomControl does not support the ConfigurationValueChanged event");
			}
		}

		/// <summary>
		/// Gets this control
		/// </summary>
		public Control Control
		{
			get { return this; }
		}

		private void PopulateTreeNodesFromLinks(List<CSLink> links, TreeNodeCollection nodes)
		{
			foreach (CSLink link in links)
			{
				// Each node value packs text, URL and roles as three URL-encoded parts joined by
				// '='. Encoding keeps any '=' inside a part from adding extra split points.
				TreeNode node = new TreeNode(link.Text, Globals.UrlEncode(link.Text) + "=" + Globals.UrlEncode(link.NavigateUrl) + "=" + Globals.UrlEncode(link.Roles));
				nodes.Add(node);

				if (link.ChildLinks.Count > 0)
				{
					PopulateTreeNodesFromLinks(link.ChildLinks, node.Nodes);
				}
			}
		}

		private void PopulateLinksFromTreeNodes(TreeNodeCollection nodes, List<CSLink> links, int level)
		{
			foreach (TreeNode node in nodes)
			{
				// A node whose value does not split into exactly three parts is skipped, and its
				// whole subtree is skipped with it.
				string[] encodedValues = node.Value.Split('=');
				if (encodedValues.Length == 3)
				{
					CSLink link = new CSLink(string.Empty, null, Globals.UrlDecode(encodedValues[0]), Globals.UrlDecode(encodedValues[1]), Globals.UrlDecode(encodedValues[2]), string.Empty);
					links.Add(link);

					if (node.Nodes.Count > 0)
					{
						PopulateLinksFromTreeNodes(node.Nodes, link.ChildLinks, level + 1);
					}
				}
			}
		}
	}
}
