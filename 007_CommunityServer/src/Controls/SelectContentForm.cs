using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Valbeto.Glow;
using ICallbackEventHandler = System.Web.UI.ICallbackEventHandler;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Renders a common UI to select and manage content for an asset
    /// </summary>
    public class SelectContentForm : WrappedFormBase, ICallbackEventHandler, IBrowseableListItemSelector
    {
        /// <summary>
        /// Gets or sets the type name of a specific browseable list to render
        /// </summary>
        public virtual string BrowseableListType
        {
            get { return (string)ViewState["BrowseableListType"] ?? string.Empty; }
            set { ViewState["BrowseableListType"] = value; }
        }

        /// <summary>
        /// Gets or sets the class of the container a content item that is not selected
        /// </summary>
        public virtual string ItemAreaCssClass
        {
            get { return (string)ViewState["ItemAreaCssClass"] ?? string.Empty; }
            set { ViewState["ItemAreaCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the class of the text name of a content item that is not selected
        /// </summary>
        public virtual string ItemNameCssClass
        {
            get { return (string)ViewState["ItemNameCssClass"] ?? string.Empty; }
            set { ViewState["ItemNameCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the class of the text name of a content item that is selected
        /// </summary>
        public virtual string SelectedItemNameCssClass
        {
            get { return (string)ViewState["SelectedItemNameCssClass"] ?? string.Empty; }
            set { ViewState["SelectedItemNameCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the class of the container a content item that is not selected
        /// </summary>
        public virtual string ItemCssClass
        {
            get { return (string)ViewState["ItemCssClass"] ?? string.Empty; }
            set { ViewState["ItemCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the class of the container a contenet item that is selected
        /// </summary>
        public virtual string SelectedItemCssClass
        {
            get { return (string)ViewState["SelectedItemCssClass"] ?? string.Empty; }
            set { ViewState["SelectedItemCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the client function that is executed when the render (select) button is clicked
        /// </summary>
        public virtual string ContentSelectedClientFunction
        {
            get { return (string)ViewState["ContentSelectedClientFunction"] ?? string.Empty; }
            set { ViewState["ContentSelectedClientFunction"] = value; }
        }

        /// <summary>
        /// Gets or sets the client function that is executed when the render (select) button is clicked
        /// </summary>
        public virtual string ContentUrlSelectedClientFunction
        {
            get { return (string)ViewState["ContentUrlSelectedClientFunction"] ?? string.Empty; }
            set { ViewState["ContentUrlSelectedClientFunction"] = value; }
        }

        /// <summary>
        /// Gets or sets the id of the navigation tree used to browser the available browseable list stores
        /// </summary>
        public virtual string NavigationTreeId
        {
            get { return (string)ViewState["NavigationTreeId"] ?? string.Empty; }
            set { ViewState["NavigationTreeId"] = value; }
        }

        /// <summary>
        /// Gets or sets the id of the area used to render the available content items in the selected store
        /// </summary>
        public virtual string ItemsAreaHtmlGenericControlId
        {
            get { return (string)ViewState["ItemsAreaHtmlGenericControlId"] ?? string.Empty; }
            set { ViewState["ItemsAreaHtmlGenericControlId"] = value; }
        }

        /// <summary>
        /// Gets or sets the id of the area used to render any custom configuration options for the select content form
        /// </summary>
        public virtual string OptionsAreaHtmlGenericControlId
        {
            get { return (string)ViewState["OptionsAreaHtmlGenericControlId"] ?? string.Empty; }
            set { ViewState["OptionsAreaHtmlGenericControlId"] = value; }
        }

        /// <summary>
        /// Gets or sets the id of the render (select) button
        /// </summary>
        public virtual string SelectButtonId
        {
            get { return (string)ViewState["SelectButtonId"] ?? string.Empty; }
            set { ViewState["SelectButtonId"] = value; }
        }

        /// <summary>
        /// Gets or sets the id of the tab set used to allow the user to select which storage for which content items are searched
        /// </summary>
        public virtual string TabSetId
        {
            get { return (string)ViewState["TabSetId"] ?? string.Empty; }
            set { ViewState["TabSetId"] = value; }
        }

        /// <summary>
        /// Gets or sets the id of the control used to render success messages
        /// </summary>
        public virtual string SuccessMessageTextId
        {
            get { return (string)ViewState["SuccessMessageTextId"] ?? string.Empty; }
            set { ViewState["SuccessMessageTextId"] = value; }
        }

        /// <summary>
        /// Gets or sets the id of the control used to render error messages
        /// </summary>
        public virtual string ErrorMessageTextId
        {
            get { return (string)ViewState["ErrorMessageTextId"] ?? string.Empty; }
            set { ViewState["ErrorMessageTextId"] = value; }
        }

        private Valbeto.Glow.Tree NavigationTree = null;
        private Valbeto.Glow.TabSet TabSet = null;
        private HtmlGenericControl ItemsAreaHtmlGenericControl = null;
        private HtmlGenericControl OptionsAreaHtmlGenericControl = null;
        private IText ErrorMessageText = null;
        private IText SuccessMessageText = null;
        private CommunityServer.Controls.IButton SelectButton = null;

        protected override void AttachChildControls()
        {
            NavigationTree = CSControlUtility.Instance().FindControl(this, NavigationTreeId) as Valbeto.Glow.Tree;
            ItemsAreaHtmlGenericControl = CSControlUtility.Instance().FindControl(this, ItemsAreaHtmlGenericControlId) as HtmlGenericControl;
            OptionsAreaHtmlGenericControl = CSControlUtility.Instance().FindControl(this, OptionsAreaHtmlGenericControlId) as HtmlGenericControl;
            SelectButton = CSControlUtility.Instance().FindButtonControl(this, SelectButtonId);
            TabSet = CSControlUtility.Instance().FindControl(this, TabSetId) as Valbeto.Glow.TabSet;
            SuccessMessageText = CSControlUtility.Instance().FindTextControl(this, SuccessMessageTextId);
            ErrorMessageText = CSControlUtility.Instance().FindTextControl(this, ErrorMessageTextId);

            if (NavigationTree == null || ItemsAreaHtmlGenericControl == null || OptionsAreaHtmlGenericControl == null || SelectButton == null)
                throw new InvalidOperationException("NavigationTreeId, ItemsAreaHtmlGenericControlId, OptionsAreaHtmlGenericControlId, and SelectButtonId must be valid controls to render a SelectContentForm");

            if (TabSet == null && String.IsNullOrEmpty(BrowseableListType))
                throw new InvalidOperationException("TabSetId must be a valid control if a specific BrowseableListType is not being rendered.");

            // The button only drives the client object registered under ClientID in OnPreRender;
            // returning false cancels the postback.
            SelectButton.Attributes.Add("onclick", String.Format("window.{0}.RenderItem(); return false;", ClientID));

            if (SuccessMessageText != null)
                SuccessMessageText.Visible = false;
            if (ErrorMessageText != null)
                ErrorMessageText.Visible = false;

            // Option controls must be created here, during control creation, so they exist when
            // their posted values and callbacks are processed.
            if (CurrentNode != null && CurrentNode is IBrowseableListContainer)
                ((IBrowseableListContainer)CurrentNode).CreateConfigurationControls(OptionsAreaHtmlGenericControl, this);
        }

        private IBrowseableList _currentBrowseableList = null;
        protected IBrowseableList CurrentBrowseableList
        {
            get
            {
                if (_currentBrowseableList == null)
                {
                    //try to manually create one 
                    if (!String.IsNullOrEmpty(BrowseableListType))
                    {
                        // Type.GetType needs a resolvable (assembly-qualified when outside this
                        // assembly) name; a disabled list is treated as no list.
                        _currentBrowseableList = Activator.CreateInstance(Type.GetType(BrowseableListType)) as IBrowseableList;

                        //make sure it's enable, otherwise null it out
                        if (_currentBrowseableList != null && !_currentBrowseableList.Enabled)
                            _currentBrowseableList = null;
                    }
                    else
                    {
                        //try to find one through our request
                        String browseableListType = Page.Request.QueryString["ContentBrowseableListType"] ?? String.Empty;

                        //try to find one in the cookie
                        if (String.IsNullOrEmpty(browseableListType))
                        {
                            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
                            if (!csContext.User.IsAnonymous)
                            {
                                // The cookie is per user ID, so anonymous users never have a
                                // remembered position.
                                HttpCookie cookie = Page.Request.Cookies["SelectContentForm-" + csContext.User.UserID.ToString()];
                                if (cookie != null && cookie.Values.Count > 0)
                                    browseableListType = cookie.Values["type"];
                            }
                        }

                        //check all available browseable list types
                        //either pull out the one that is specificed by the request (typeFilter) or use the default (1st in list)
                        foreach (IBrowseableList list in BrowseableLists.Lists)
                        {
                            //make sure it's enabled
                            if (list.Enabled)
                            {
                                //try to find requested filter
                                if (browseableListType == list.GetType().FullName)
                                {
                                    _currentBrowseableList = list;
                                    break;
                                }

                                //use the first as a default
                                if (_currentBrowseableList == null)
                                    _currentBrowseableList = list;
                            }
                        }
                    }
                }

                return _currentBrowseableList;
            }
        }

        private String _currentListKey = null;
        protected String CurrentListKey
        {
            get
            {
                // Computed once per request; an empty string means no key could be found and is
                // also cached.
                if (_currentListKey == null)
                {
                    //check the request
                    _currentListKey = Page.Request.QueryString["ContentBrowseableListKey"] ?? String.Empty;

                    //try to find it in the cookie
                    if (String.IsNullOrEmpty(_currentListKey))
                    {
                        CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
                        if (!csContext.User.IsAnonymous)
                        {
                            HttpCookie cookie = Page.Request.Cookies["SelectContentForm-" + csContext.User.UserID.ToString()];
                            if (cookie != null && cookie.Values.Count > 0)
                            {
                                // A remembered key is used only if it still resolves to a
                                // container in the current list; a lookup that throws is ignored
                                // so a stale cookie cannot break the page.
                                String key = cookie.Values["key"];

                                if (CurrentBrowseableList != null)
                                {
                                    try
                                    {
                                        if (CurrentBrowseableList.GetNode(key) is IBrowseableListContainer)
                                            _currentListKey = key;
                                    }
                                    catch { }
                                }
                            }
                        }
                    }

                    //if still not set, use the first list key
                    if (String.IsNullOrEmpty(_currentListKey) && CurrentBrowseableList != null)
                    {
                        List<IBrowseableListContainer> containers = CurrentBrowseableList.Containers;
                        if (containers != null && containers.Count > 0)
                            _currentListKey = containers[0].ID;
                    }
                }

                return _currentListKey;
            }
        }

        private StringCollection _currentSelectedListKeyPath = null;
        protected StringCollection CurrentSelectedListKeyPath
        {
            get
            {
                // A remembered empty key still passes the null check and is handed to
                // GetPathToNode.
                if (_currentSelectedListKeyPath == null && CurrentListKey != null && CurrentBrowseableList != null)
                    _currentSelectedListKeyPath = CurrentBrowseableList.GetPathToNode(CurrentListKey);

                return _currentSelectedListKeyPath;
            }
        }

        private object _currentNode = null;
        protected object CurrentNode
        {
            get
            {
                // Not cached: every access calls GetNode again and overwrites the field.
                if (CurrentBrowseableList != null && CurrentListKey != null)
                    _currentNode = CurrentBrowseableList.GetNode(CurrentListKey);

                return _currentNode;
            }
        }

        /// <summary>
        /// Gets the client script used to open an instance of the SelectContentForm
        /// </summary>
        /// <param name="setContentScript">Script that is executed any time the user selects content</param>
        /// <returns></returns>
        public static String GetOpenScript(string setContentScript)
        {
            return GetOpenScript("", setContentScript);
        }

        /// <summary>
        /// Gets the client script used to open an instance of the SelectContentForm
        /// </summary>
        /// <param name="initializeScript">Any custom script that is executed when the call back returns</param>
        /// <param name="setContentScript">Script that is executed any time the user selects content</param>
        /// <returns></returns>
        public static String GetOpenScript(String initializeScript, String setContentScript)
        {
            String url = SiteUrls.Instance().ContentSelectorModal;

            CSContext context = CSContext.Current;
            StringBuilder curUrl = new StringBuilder();
            // Copies the current query string into the modal URL, so the selector opens with the
            // same parameters, including any remembered list type and key.
            foreach (String key in context.QueryString.AllKeys)
            {
                if (curUrl.Length > 0)
                    curUrl.Append("&");

                curUrl.Append(Globals.UrlEncode(key));
                curUrl.Append("=");
                curUrl.Append(Globals.UrlEncode(context.QueryString[key]));
            }

            if (curUrl.Length > 0)
                url = CSControlUtility.Instance().ApplyUrlModification(url, curUrl.ToString(), null);

            // Single quotes are escaped because the script is embedded in a single-quoted
            // JavaScript string; the modal opens at 600 by 420.
            return "window.ContentSelectorCallbackFunction = new Function('content', '" + setContentScript.Replace("'", "\\'") + "');" +
                initializeScript + "; Valbeto_Modal.Open('" + url + "', 600, 420, null);";
        }

        /// <summary>
        /// Gets whether any browseable list items are registered and enabled
        /// </summary>
        public static bool Enabled
        {
            get
            {
                foreach (IBrowseableList list in BrowseableLists.Lists)
                {
                    if (list.Enabled)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Registers the client script to render the specified browseable list item
        /// </summary>
        /// <param name="item">The browseable item to render</param>
        public void SelectBrowseableListItem(IBrowseableListItem item)
        {
            // Shares the "selectitem" key with FocusBrowseableListItem, so only the first of the
            // two registered in a request is emitted.
            CSControlUtility.Instance().RegisterStartupScript(this, typeof(SelectContentForm), "selectitem",
                String.Format("<script type=\"text/javascript\">\n// <![CDATA[\nsetTimeout(new Function(\"{0}.RenderItemComplete('{1}');\"), 249);\n// ]]>\n</script>", ClientID, (JavaScript.Encode(item.RenderHTML))), false);
        }

        /// <summary>
        /// Registers the client script to focus the specified browseable list item (selects it rather than renders it)
        /// </summary>
        /// <param name="item">The browseable list item to focus</param>
        public void FocusBrowseableListItem(IBrowseableListItem item)
        {
            // Item IDs are inserted without encoding and must not contain quotes. The element ID
            // prefix "contentSelector_" matches the one written in BuildItemsList.
            CSControlUtility.Instance().RegisterStartupScript(this, typeof(SelectContentForm), "selectitem",
                String.Format("<script type=\"text/javascript\">\n// <![CDATA[\nsetTimeout(new Function(\"var e = document.getElementById('contentSelector_{1}'); if (e) {{ {0}.SelectItem(e, '{1}'); try {{ e.focus() }} catch (er) {{}} }};\"), 249);\n// ]]>\n</script>", ClientID, item.ID), false);
        }

        /// <summary>
        /// Refreshes the available items list
        /// </summary>
        public void Refresh()
        {
            DataBind();
        }

        /// <summary>
        /// Displays a message to the user (relative to the message area on their UI)
        /// </summary>
        /// <param name="message">The message to display</param>
        /// <param name="isError">Whether this is an error or success message</param>
        public void DisplayMessage(String message, bool isError)
        {
            if (isError)
            {
                if (ErrorMessageText != null)
                {
                    ErrorMessageText.Visible = true;
                    ErrorMessageText.Text = message;
                }
            }
            else if (SuccessMessageText != null)
            {
                SuccessMessageText.Visible = true;
                SuccessMessageText.Text = message;
            }
        }


        /// <summary>
        /// Gets the callback result.
        /// </summary>
        /// <returns></returns>
        public String GetCallbackResult()
        {
            if (!String.IsNullOrEmpty(CallbackArgument))
            {
                // The argument has the form "action:key"; splitting into at most two parts keeps
                // any colons inside the key.
                String[] parameters = CallbackArgument.Split(new char[] { ':' }, 2);
                if (parameters.Length == 2)
                {
                    switch (parameters[0])
                    {
                        case "GetRenderHTML":
                            return GetRenderHTML(parameters[1]);
                        case "GetSubNodes":
                            return GetSubNodes(parameters[1]);
                    }
                }
            }

            // Unknown actions or malformed arguments return an empty result instead of throwing.
            return String.Empty;
        }

        /// <summary>
        /// Stores the callback argument for use by GetCallbackResult
        /// </summary>
        /// <param name="eventArgument">The callback argument.</param>
        public void RaiseCallbackEvent(string eventArgument)
        {
            // ASP.NET calls RaiseCallbackEvent before GetCallbackResult, so the argument is stored
            // here for that later call.
            CallbackArgument = eventArgument;
        }

        /// <summary>
        /// Gets the JSON result for a call back to GetRenderHTML
        /// </summary>
        /// <param name="listKey">The list key.</param>
        /// <returns></returns>
        public virtual String GetRenderHTML(String listKey)
        {
            // The client splits the result at the first newline: URL first, then HTML. A missing
            // node throws, which reaches the client as a callback error.
            IBrowseableListItem item = CurrentBrowseableList.GetNode(listKey) as IBrowseableListItem;

            if (item != null)
                return ((item.RenderURL ?? String.Empty) + "\n" + (item.RenderHTML ?? String.Empty));

            throw (new IndexOutOfRangeException("The node could not be identified or is not of the appropriate type"));
        }

        /// <summary>
        /// Gets the JSON result for a call back to GetSubNodes
        /// </summary>
        /// <param name="listKey">The list key.</param>
        /// <returns></returns>
        public virtual String GetSubNodes(String listKey)
        {
            //need to make sure any child controls have been instantiated
            EnsureChildControls();

            //generate an array of sub nodes
            TreeNodeCollection nodes = new TreeNodeCollection(NavigationTree);
            IBrowseableListContainer container = CurrentBrowseableList.GetNode(listKey) as IBrowseableListContainer;

            if (container != null)
                BuildTree(container.Containers, nodes);

            StringBuilder sb = new StringBuilder();
            foreach (TreeNode node in nodes)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                //append the serialized json string
                sb.Append("['");
                sb.Append(JavaScript.Encode(node.Value));
                sb.Append("','");
                sb.Append(JavaScript.Encode(node.Html));
                sb.Append("']");
            }

            //return the string wrapped in an array
            return "[" + sb.ToString() + "]";
        }

        /// <summary>
        /// Remembers the current list type and key for the signed-in user.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (Page != null && CurrentBrowseableList != null && CurrentListKey != null)
            {
                CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
                if (!csContext.User.IsAnonymous)
                {
                    // The position is saved on every load for signed-in users and kept for 30
                    // days, so the next open returns to the same list and container.
                    HttpCookie cookie = new HttpCookie("SelectContentForm-" + csContext.User.UserID.ToString());
                    cookie.Values["type"] = CurrentBrowseableList.GetType().FullName;
                    cookie.Values["key"] = CurrentListKey;
                    cookie.Expires = DateTime.Now.Add(new TimeSpan(30, 0, 0, 0));
                    Page.Response.Cookies.Add(cookie);
                }
            }
        }

        /// <summary>
        /// Registers the client script.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(SelectContentForm), "CommunityServer.Controls.Forms.SelectContentForm.js");
            // Arguments 5 and 6 are inserted as raw script (function names or null); the rest are
            // inserted as quoted strings. The callback wrapper sends "action:key", which
            // GetCallbackResult splits.
            CSControlUtility.Instance().RegisterStartupScript(this, typeof(SelectContentForm), ClientID,
                //args: clientId, itemClass, selectedItemClass, itemTextClass, selectedItemTextClass, contentSelectedFunction, contentUrlSelectedFunction, callbackFunction, loginUrl, listKey
                String.Format("<script type=\"text/javascript\">\n// <![CDATA[\nvar {0} = new SelectContentForm('{0}','{1}','{2}','{3}','{4}',{5},{6},{7},'{8}','{9}');\n// ]]>\n</script>", ClientID, ItemCssClass, SelectedItemCssClass, ItemNameCssClass, SelectedItemNameCssClass, (String.IsNullOrEmpty(ContentSelectedClientFunction) ? "null" : ContentSelectedClientFunction), (String.IsNullOrEmpty(ContentUrlSelectedClientFunction) ? "null" : ContentUrlSelectedClientFunction), "new Function('action', 'key', 'callback', '" + JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "action + ':' + key", "callback", "")) + "')", JavaScript.Encode(CSControlUtility.Instance().ApplyUrlModification(Page.Request.Url.ToString(), "ContentBrowseableListKey={0}", null)), JavaScript.Encode(CurrentListKey)), false);

            base.OnPreRender(e);
        }

        protected string CallbackArgument;

        #region Tree Events

        /// <summary>
        /// Binds the data.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            //build the tabs first
            if (TabSet != null)
                BuildTabs();

            //build the navigation tree
            BuildTree();

            //render the items in the requested list key
            BuildItemsList();

            //databind call back configuration controls as well
            if (CurrentNode != null && CurrentNode is IBrowseableListContainer)
                ((IBrowseableListContainer)CurrentNode).DataBindConfigurationControls();
        }

        /// <summary>
        /// Builds the tab set to represent all the registered browseable list stores
        /// </summary>
        private void BuildTabs()
        {
            //clear out any existing tabs
            TabSet.Tabs.Clear();

            TabSetTab tab;

            //add all the registered browseable lists to the tab set
            foreach (IBrowseableList list in BrowseableLists.Lists)
            {
                if (list.Enabled)
                {
                    //instantiate the tab
                    tab = new TabSetTab();
                    tab.Text = list.Name;
                    tab.NavigateUrl = CreateBrowseableListSelectionUrl(list);
                    TabSet.Tabs.Add(tab);

                    //check if this is the currently selected list
                    if (list == CurrentBrowseableList)
                        TabSet.SelectedTab = tab;
                }
            }
        }
        #endregion

        #region Tree-Building Methods

        /// <summary>
        /// Sets up the navigation tree and binds the containers of the current list
        /// </summary>
        private void BuildTree()
        {
            //setup the navigation tree
            NavigationTree.EnableDragAndDrop = false;
            NavigationTree.Nodes.Clear();
            // Child nodes are loaded on demand through the client object, which calls back to
            // GetSubNodes.
            NavigationTree.GetSubNodesClientFunction = "new Function('node','" + ClientID + ".AddChildTreeNodes(node);')";
            NavigationTree.OnNodeSelectedClientFunction = "new Function('tree','node','" + ClientID + ".TreeNodeClick(node);')";

            //populate the tree with the containers in the list
            if (CurrentBrowseableList != null)
                BuildTree(CurrentBrowseableList.Containers, NavigationTree.Nodes);
        }

        /// <summary>
        /// Binds all the containers in the collection 
        /// </summary>
        /// <param name="containers">The containers to build a tree from.</param>
        private void BuildTree(List<IBrowseableListContainer> containers, TreeNodeCollection nodes)
        {
            if (containers == null)
                return;

            TreeNode node;

            //add all the specified containers to the node
            foreach (IBrowseableListContainer container in containers)
            {
                //create the node
                node = new TreeNode();
                node.Text = container.Name;
                node.Value = container.ID;

                //all nodes should be closed by default
                node.IsExpanded = false;

                //add to the nodes
                nodes.Add(node);

                //if the current list or its parent is selected then recrusively add children
                if (CurrentSelectedListKeyPath != null && CurrentSelectedListKeyPath.Contains(container.ID))
                {
                    node.IsExpanded = true;
                    BuildTree(container.Containers, node.Nodes);
                }
                else
                    node.IsLoaded = false;

                //if this node is marked as selected, assign it to the tree
                if (container.ID == CurrentListKey)
                    NavigationTree.SelectedNode = node;
            }
        }
        #endregion

        /// <summary>
        /// Builds the items list.
        /// </summary>
        public virtual void BuildItemsList()
        {
            //retrieve all the items from the selected node
            List<IBrowseableListItem> items = null;
            if (CurrentNode != null && CurrentNode is IBrowseableListContainer)
                items = ((IBrowseableListContainer)CurrentNode).Items;

            //generate the items html
            StringBuilder sb = new StringBuilder();

            if (items != null)
            {
                foreach (IBrowseableListItem item in items)
                {
                    sb.Append("<div onselectstart=\"return false;\" class=\"");
                    sb.Append(ItemAreaCssClass);
                    sb.Append("\" id=\"contentSelector_");
                    sb.Append(item.ID);
                    sb.Append("\" onclick=\"window.");
                    sb.Append(ClientID);
                    // substr(16) strips the 16-character prefix "contentSelector_" to recover the
                    // item ID.
                    sb.Append(".SelectItem(this,this.id.substr(16));\" ondblclick=\"window.");
                    sb.Append(ClientID);
                    sb.Append(".SelectItem(this,this.id.substr(16)); window.");
                    sb.Append(ClientID);
                    sb.Append(".RenderItem();\" title=\"");
                    sb.Append(Context.Server.HtmlEncode(item.Name));
                    sb.Append("\"><div class=\"");
                    sb.Append(ItemCssClass);
                    sb.Append("\" align=\"center\" valign=\"middle\">");
                    // Preview HTML is inserted as markup and is not encoded, unlike the item name.
                    sb.Append(item.PreviewHTML);
                    sb.Append("</div><div class=\"");
                    sb.Append(ItemNameCssClass);
                    sb.Append("\">");
                    sb.Append(Context.Server.HtmlEncode(item.Name));
                    sb.Append("</div></div>");
                }
            }

            // The empty message is shown both when there is no container and when the container
            // has no items.
            if (items == null || items.Count == 0)
                sb.Append(ResourceManager.GetString("ContentSelector_NoItems"));
            

            ItemsAreaHtmlGenericControl.InnerHtml = sb.ToString();
        }

        /// <summary>
        /// Gets an url that can be used to navigate the specified content selection list
        /// </summary>
        /// <param name="list">The list (tab) to generate the url for</param>
        /// <returns></returns>
        protected virtual String CreateBrowseableListSelectionUrl(IBrowseableList list)
        {
            // Clears the list key so switching tabs starts at that list's first container instead
            // of a key from another list.
            return CSControlUtility.Instance().ApplyUrlModification(CSControlUtility.Instance().GetCurrentCSContext(Page).CurrentUri.AbsoluteUri, "ContentBrowseableListKey=&ContentBrowseableListType=" + Globals.UrlEncode(list.GetType().FullName), null);
        }
    }
}
