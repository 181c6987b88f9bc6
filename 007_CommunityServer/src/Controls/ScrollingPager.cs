/*
 * Shows a pager that fetches further pages of items through script callbacks instead of full
 * postbacks. The control hierarchy holds a callback manager, a hidden state field carrying
 * "pageIndex:itemIndex", the wrapped content, an item-loading template and a page-numbered content
 * wrapper. Render collects the items reported through AddItemContent and emits a startup script
 * that builds the client-side ScrollingPager. A callback or a changed state field sets PageIndex,
 * rebinds and raises OnPageIndexChanged. GetCallbackResult returns the new page's items as a
 * JavaScript array, and DataBind is guarded so each page index binds once.
 */
namespace CommunityServer.Controls
{
	using CommunityServer.Components;
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Text;
	using System.Collections.Specialized;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Pager that loads further pages of items through callbacks.
	/// </summary>
	public class ScrollingPager : WrappedContentBase, IPager, Valbeto.Glow.ICallbackEventHandler, IPostBackDataHandler
	{
		private Control _contentWrapper;
		private Control _loadingWrapper;
		private Control _pagedContentWrapper;

		private Valbeto.Glow.CallbackManager _callbackManager;
		private bool _creatingChildControls;
		private bool _raiseDelayedCallbackEvent;
		/// <summary>
		/// Index of the first shown item, counted in grouped units; it is read from the posted
		/// state field and reset in CreateControlHierarchy when it falls outside the current page.
		/// </summary>
		private int _currentItemIndex;
		
		/// <summary>
		/// Holds the HTML of items passed to AddItemContent; it stays null until the first Render,
		/// so items reported before then are ignored.
		/// </summary>
		List<string> _itemsContent;
		private ITemplate _itemLoadingTemplate;
		private ITemplate _pagerLoadingTemplate;
		private ITemplate _pagedContent;

		/// <summary>
		/// Page index of the last bind; starting at -1 lets the first DataBind run, because
		/// PageIndex never returns a negative value.
		/// </summary>
		private int _boundPageIndex = -1;
		private int _pageIndex;

		[
		DefaultValue(null),
		Browsable(false),
		Description("Defines the ITemplate to be rendered while items are being loaded."),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual ITemplate ItemLoadingTemplate
		{
			get
			{
				return _itemLoadingTemplate;
			}
			set
			{
				_itemLoadingTemplate = value;
			}
		}

		[
		DefaultValue(null),
		Browsable(false),
		Description("Defines the ITemplate to be rendered while the pager initializes."),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual ITemplate PagerLoadingTemplate
		{
			get
			{
				return _pagerLoadingTemplate;
			}
			set
			{
				_pagerLoadingTemplate = value;
			}
		}


		[
		Browsable(false),
		DefaultValue(null),
		PersistenceMode(PersistenceMode.InnerProperty),
		Description("Defines the ITemplate containing the content to be paged.")
		]
		public virtual ITemplate PagedContent
		{
			get { return _pagedContent; }
			set { _pagedContent = value; }
		}

		/// <summary>
		/// Width in pixels for each standard item
		/// </summary>
		public int ItemWidth
		{
			get { return ViewState["ItemWidth"] == null ? 200 : (int)ViewState["ItemWidth"]; }
			set { ViewState["ItemWidth"] = value; }
		}

		/// <summary>
		/// Height in pixels for each standard item
		/// </summary>
		public int ItemHeight
		{
			get { return ViewState["ItemHeight"] == null ? 100 : (int)ViewState["ItemHeight"]; }
			set { ViewState["ItemHeight"] = value; }
		}

		/// <summary>
		/// Number of items of any size to group together/include on each page
		/// </summary>
		public int GroupedItemsPerPage
		{
			// Divides PageSize and TotalRecords before they reach the client script and scales the
			// item-index check; values of zero or less count as 1 in Render and skip that check.
			get { return ViewState["GroupedItemsPerPage"] == null ? 1 : (int)ViewState["GroupedItemsPerPage"]; }
			set { ViewState["GroupedItemsPerPage"] = value; }
		}

		/// <summary>
		/// Binds data to the content
		/// </summary>
		public override void  DataBind()
		{
			// Once the control collection is read-only the hierarchy cannot be rebuilt, so binding
			// is skipped.
			if (Controls.IsReadOnly)
				return;

			// If the control has been recreated (to show the correct item index)
			// and the databind has happened based on the old page index and the 
			// old control event occurs, ignore it
			// This strategy was needed because we don't know the page index 
			// until after we get the item index from the state field,
			// which happens after control recreation
			if (_boundPageIndex == PageIndex)
				return;
				
			// Recorded before binding, so a second call for the same page, such as one coming
			// through the postponed callback path, returns early.
			_boundPageIndex = PageIndex;

			base.DataBind();
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Rebuilds the child hierarchy on every bind, so the hidden state field and the
			// page-numbered wrapper match the current PageIndex.
			RecreateChildControlsOnDataBind = ConfigurationTriState.Always;
		}

		/// <summary>
		/// Adds nothing; the pager's output comes from its templates.
		/// </summary>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Registers the embedded script that defines the client ScrollingPager constructor
			// called by the startup script in Render.
			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(ScrollingPager), "CommunityServer.Controls.Pagers.ScrollingPager.js");
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// The item-loading template is rendered to a string and then hidden, so it reaches the
			// client as markup passed to the script and not as visible page content.
			StringWriter itemLoadingWriter = new StringWriter();
			HtmlTextWriter htmlWriter = new HtmlTextWriter(itemLoadingWriter);
			_loadingWrapper.RenderControl(htmlWriter);
			htmlWriter.Flush();
            _loadingWrapper.Visible = false;
			// A new list is created before base.Render, so AddItemContent calls made while the
			// items render are captured here.
			_itemsContent = new List<string>();

			base.Render(writer);

			// The captured items go into an off-screen hidden div whose ID is passed to the client
			// script as the initial items.
			writer.Write("<div style=\"position: absolute; visibility: hidden; left: -1000px; top: -1000px;\" id=\"" + ClientID + "_initialItems\">");
			foreach (string itemContent in _itemsContent)
			{
				writer.Write("<div>");
				writer.Write(itemContent);
				writer.Write("</div>");
			}
			writer.Write("</div>");

			CSControlUtility utility = CSControlUtility.Instance();
			// Arguments in order are the control ID, container ID, state field ID, item width,
			// item height, encoded loading markup, a function wrapping the callback reference,
			// items per page, total pages, total items and the initial items div ID. With PageSize
			// 10, GroupedItemsPerPage 2 and TotalRecords 45, the script gets 5 items per page and
			// 22 items in total, by integer division.
			utility.RegisterStartupScript(this, typeof(ScrollingPager), ClientID,
				string.Format(@"<script type=""text/javascript"">
// <![CDATA[
window.{0} = new ScrollingPager('{0}','{1}','{2}',{3},{4},'{5}',new Function('page','callback','{6}'),{7},{8},{9},'{10}');
// ]]>
</script>",
					ClientID,
					_contentWrapper.ClientID,
					ClientID + "_State",
					ItemWidth.ToString(),
					ItemHeight.ToString(),
					JavaScript.Encode(itemLoadingWriter.ToString()),
					JavaScript.Encode(_callbackManager.GetCallbackEventReference(this, "page", "callback", null, null, true)),
					(PageSize / (GroupedItemsPerPage <= 0 ? 1 : GroupedItemsPerPage)).ToString(),
					TotalPages.ToString(),
					(TotalRecords / (GroupedItemsPerPage <= 0 ? 1 : GroupedItemsPerPage)).ToString(),
					ClientID + "_initialItems"
					), false);
		}

		/// <summary>
		/// Release the effects of any previous callbacks
		/// </summary>
		protected override void EnsureChildControls()
		{
			base.EnsureChildControls();
			// Runs a callback that RaiseCallbackEvent had to postpone; the flag is cleared first
			// so the postponed bind and event happen once.
			if (_raiseDelayedCallbackEvent)
			{
				_raiseDelayedCallbackEvent = false;

				DataBind();
				PageIndexChanged(this, new PagerEventArgs(PageSize, PageIndex, TotalRecords));
			}
		}

		protected override void CreateChildControls()
		{
			// Opens the window during which RaiseCallbackEvent postpones its work instead of
			// binding at once.
			_creatingChildControls = true;
			base.CreateChildControls();
			_creatingChildControls = false;
		}

		/// <summary>
		/// Creates a control layout ensuring that ItemLoadingTemplate gets rendered
		/// </summary>
		protected override void CreateControlHierarchy()
		{
			if (_callbackManager == null)
				_callbackManager = new Valbeto.Glow.CallbackManager(this);
			Controls.Add(_callbackManager);

			// Keeps the item index on the current page. With PageSize 10 and GroupedItemsPerPage
			// 2, item 7 falls on page 14/10 = 1; if PageIndex is 3 instead, the index resets to
			// 3*10/2 = 15, the first item of that page.
			if(PageSize > 0 && GroupedItemsPerPage > 0 && (_currentItemIndex * GroupedItemsPerPage) / PageSize != PageIndex)
			{
				_currentItemIndex = (PageIndex * PageSize) / GroupedItemsPerPage;
			}
			// Named with UniqueID, so its "page:item" value comes back to LoadPostData on
			// postback; its ID matches the state ID given to the client script.
			Controls.Add(new LiteralControl(String.Format(
				"<input type=\"hidden\" name=\"{0}\" id=\"{1}_State\" value=\"{2}:{3}\" />",
				UniqueID, ClientID, PageIndex.ToString(), _currentItemIndex.ToString()
			)));

			base.CreateControlHierarchy();

			//create a template wrapper for item loading
			_loadingWrapper = new WrappedControlDataItem(this, 0, 0);
			if (ItemLoadingTemplate != null)
				ItemLoadingTemplate.InstantiateIn(_loadingWrapper);
			Controls.Add(_loadingWrapper);

			// create a template wrapper for page content
			_pagedContentWrapper = new WrappedControlDataItem(this, 0, 0);
			// Putting the page index in the ID gives each page's content its own client IDs.
			_pagedContentWrapper.ID = "page" + PageIndex;
			if (PagedContent != null)
				PagedContent.InstantiateIn(_pagedContentWrapper);
			Controls.Add(_pagedContentWrapper);
		}

		protected override ITemplate GetContentTemplate()
		{
			// When a pager-loading template is supplied, it replaces the normal content template.
			if (PagerLoadingTemplate != null)
				return PagerLoadingTemplate;

			return base.GetContentTemplate();
		}

		protected override Control GetContentTemplateWrapper()
		{
			// This div's ClientID is passed to the client script as the content container.
			_contentWrapper = new HtmlGenericControl("div");
			_contentWrapper.ID = "container";
			return _contentWrapper;
		}


		#region Pager Implementation

		/// <summary>
		/// The total number of pages
		/// </summary>
		public virtual int TotalPages
		{
			get
			{
				// Rounds up: 45 records at PageSize 10 give 4 full pages plus a remainder of 5, so
				// 5 pages. Zero records or a zero page size give 0.
				if (TotalRecords == 0 || PageSize == 0)
					return 0;
                int totalPages = TotalRecords / PageSize;
				if (TotalRecords % PageSize > 0)
					++totalPages;
				return totalPages;
			}
		}

		public virtual int PageIndex
		{
			get
			{
				// Negative values are reported as page 0.
				if (_pageIndex < 0)
					return 0;
				return _pageIndex;
			}
			set { _pageIndex = value; }
		}

		public virtual int PageSize
		{
			get { return ViewState["PageSize"] == null ? 10 : (int)ViewState["PageSize"]; }
			set { ViewState["PageSize"] = value; }
		}

		public virtual int TotalRecords
		{
			get { return ViewState["TotalRecords"] == null ? 0 : (int)ViewState["TotalRecords"]; }
			set { ViewState["TotalRecords"] = value; }
		}

		public virtual double Duration
		{
			get { return ViewState["Duration"] == null ? 0 : (double)ViewState["Duration"]; }
			set { ViewState["Duration"] = value; }
		}

		public virtual int CurrentPage
		{
			get { return PageIndex + 1; }
		}

		private PagerEventHandler pageIndexChanged;
		public event CommunityServer.Controls.PagerEventHandler OnPageIndexChanged {  add { pageIndexChanged += value; } remove { pageIndexChanged -= value; } }

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (pageIndexChanged != null)
				pageIndexChanged(sender, e);
		}

		#endregion

		bool _isCallback;

		/// <summary>
		/// Whether this is a callback
		/// </summary>
		public bool IsCallback
		{
			get
			{
				return _isCallback;
			}
		}


		#region ICallbackEventHandler Members

		/// <summary>
		/// Binds for the page set by RaiseCallbackEvent and renders into a writer whose text is
		/// discarded, only to collect item HTML through AddItemContent. The items come back as a
		/// JavaScript array literal of encoded strings, such as new Array('a','b').
		/// </summary>
		string Valbeto.Glow.ICallbackEventHandler.GetCallbackResult()
		{
			DataBind();
			_itemsContent = new List<string>();

			StringWriter writer = new StringWriter();
			HtmlTextWriter htmlWriter = new HtmlTextWriter(writer);

			Render(htmlWriter);

			writer.Close();
			StringBuilder sb = new StringBuilder();
			foreach (string itemContent in _itemsContent)
			{
				if (sb.Length > 0)
					sb.Append(",");
				sb.Append("'");
				sb.Append(JavaScript.Encode(itemContent));
				sb.Append("'");
			}
			return "new Array(" + sb.ToString() + ")";
		}

		public void AddItemContent(string itemContent)
		{
			if (_itemsContent != null)
			{
				_itemsContent.Add(itemContent);
			}
		}

		void Valbeto.Glow.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
		{
			_isCallback = true;

			// The callback argument is the requested page index as text; a non-numeric value makes
			// int.Parse throw.
			PageIndex = int.Parse(eventArgument);

			// delay rendering callback if we're creating a new set of child controls
			if (_creatingChildControls)
			{
				_raiseDelayedCallbackEvent = true;
				return;
			}

			DataBind();
			PageIndexChanged(this, new PagerEventArgs(PageSize, PageIndex, TotalRecords));
		}
		#endregion

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// Ignore post data during callback
			if (_callbackManager != null && _callbackManager.IsCallback)
				return false;

			// Expects the "page:item" value written by CreateControlHierarchy. For "2:10", the
			// item index becomes 10; if the page was not 2, PageIndex becomes 2 and true is
			// returned, so RaisePostDataChangedEvent runs.
			string value = postCollection[postDataKey];
			string[] splitVal = value.Split(':');
			_currentItemIndex = int.Parse(splitVal[1]);
			int newIndex = int.Parse(splitVal[0]);
			if (newIndex != PageIndex)
			{
				PageIndex = newIndex;
				return true;
			}
			else
				return false;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			// Rebinds for the page read in LoadPostData and notifies subscribers.
			DataBind();
			PageIndexChanged(this, new PagerEventArgs(PageSize, PageIndex, TotalRecords));
		}
	}
}
