/*
 * Base user control that wraps a ComponentArt Grid named Grid1 and shapes it from per-user
 * control-panel settings stored as extended attributes on the current user. OnInit finds the grid,
 * runs ConfigureBasicGrid and then the subclass hook ConfigureGrid, and wires the grid's data,
 * paging, sort, filter and group events to virtual handlers. ApplyUserSettings runs whenever the
 * grid asks for data through buildGrid. Render sets the final record count and slider popup before
 * output. Subclasses add client templates with the AddGrid helpers, each of which registers a
 * template and binds it to the visible column for a data field.
 */
using System;
using System.Web.UI;
using ComponentArt.Web.UI;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.Files.Components;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;

namespace CommunityServer.ControlPanel.UI
{
	public class BaseGridControl : UserControl
	{		
		/// <summary>
		/// Assigned in CreateChildControls from the child with ID Grid1. Every configuration method
		/// dereferences it, so those methods must run after that lookup.
		/// </summary>
		protected Grid Grid;
		/// <summary>
		/// Kept as a string so that an unset value can fall back to the user's setting in
		/// EnableSearchBox.
		/// </summary>
		private string enableSearchBox;
		/// <summary>
		/// Used only when the user's CPGridMode attribute does not name a GridRunningMode member.
		/// </summary>
		private GridRunningMode gridMode;
		private bool showScrollBar;
		/// <summary>
		/// Caller-set count, merged with the grid's own count in RecordCount.
		/// </summary>
		private int recordCount;
		/// <summary>
		/// Divisor for DefaultPageSize when page-size scaling is on. Starting at 1 leaves the
		/// user's page size unchanged.
		/// </summary>
		private int currentGridRowSize = 1;

		public BaseGridControl()
		{
		}

		/// <summary>
		/// Reads CPExpandGroups with true as the SafeBool fallback; EnableGrouping below reads
		/// CPEnableGroups with false.
		/// </summary>
		public bool ExpandGrouping
		{
			get { return Globals.SafeBool(((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPExpandGroups"),true); }
		}

		public bool EnableGrouping
		{
			get { return Globals.SafeBool(((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPEnableGroups"),false); }
		}

		public bool EnableSearchBox
		{
			// A value set on this control wins. Otherwise the user's CPEnableSearchBox attribute
			// is used, and false if neither is set.
			get { return Globals.SafeBool(enableSearchBox, Globals.SafeBool(((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPEnableSearchBox"),false)); }
			set { enableSearchBox = value.ToString(); }
		}

		public GridRunningMode GridMode
		{
			get 
			{ 
				// The user's CPGridMode wins when it names a defined GridRunningMode member;
				// otherwise the value last stored by the setter is returned.
				if((((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPGridMode") != null) && (Enum.IsDefined(typeof(GridRunningMode),((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPGridMode")))) {
					return (GridRunningMode)Enum.Parse(typeof(GridRunningMode),((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPGridMode"));
				}
				return gridMode; 
			}
			set 
			{ 
				// The setter is ignored while the user's attribute names a defined mode, so the
				// user's choice stays in force. Otherwise the mode is stored and pushed to the
				// grid if the grid already exists.
				if(!Enum.IsDefined(typeof(GridRunningMode),((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPGridMode")))
				{
					gridMode = value; 
					if (Grid != null)
					{
						Grid.RunningMode = value; 
					}
				}
			}
		}

		public bool ShowScrollBar
		{
			get { return showScrollBar; }
			set { showScrollBar = value; }
		}

		public int DefaultPageSize
		{
			get { 
				// With CPPageSizeScale on, CPPageSize (fallback 10) is divided by
				// CurrentGridRowSize using integer division. For example, 20 with row size 4 gives
				// 5, and 10 with row size 3 gives 3.
				if(DefaultScalePageSize) {
					return Globals.SafeInt(((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPPageSize"), 10) / CurrentGridRowSize;
				}
				return Globals.SafeInt(((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPPageSize"), 10); 
			}
		}

		public bool ShowHeading
		{
			get
			{
				// A header is needed only to host the grouping area or the search box.
				if (!(EnableGrouping || EnableSearchBox))
				{
					return false;
				}
			
				return true;
			}
		}

		public bool DefaultScalePageSize
		{
			get { return Globals.SafeBool(((ExtendedAttributes)PanelPage.CurrentUser).GetExtendedAttribute("CPPageSizeScale"), false); }
		}

		public int RecordCount
		{
			get
			{
				if (Grid != null)
				{
					// Returns the larger of the stored count and the grid's count. For example,
					// stored 50 with grid 37 gives 50, and stored 0 with grid 37 gives 37.
					if (recordCount <= Grid.RecordCount)
						return Grid.RecordCount;
					return recordCount;
				}
				else
					return recordCount;
			}

			set
			{
				recordCount = value;
				if (Grid != null)
					Grid.RecordCount = value;
			}
		}

		public int CurrentGridRowSize
		{
			get
			{	
				return this.currentGridRowSize;
			}
			set
			{
				currentGridRowSize = value;
				if (Grid != null)
				{
					// DefaultPageSize depends on the row size when scaling is on, so the grid's
					// page size is recomputed on every change.
					Grid.PageSize = DefaultPageSize;
				}
			}
		}

		protected virtual void buildGrid()
		{
			// Invoked from OnNeedDataSource; the base only applies the user's settings.
			ApplyUserSettings();		
		}

		// long-hand cast, makes it easier to read the code
		protected PanelPage PanelPage
		{
			// Null when the hosting page is not a PanelPage. The user-setting properties read
			// PanelPage.CurrentUser through this.
			get { return Page as PanelPage; }
		}

		protected override void CreateChildControls()
		{
			// Binds the Grid field to the child control with ID Grid1 before the base creates
			// children.
			Grid = (Grid)this.FindControl("Grid1");
			base.CreateChildControls ();
		}

		protected virtual void ConfigureBasicGrid()
		{
			// Order: grid-wide properties, then level 0 styling, then column styling and
			// localization, then the loading template.
			ConfigureGridProperties();
			ConfigureGridLevelProperties();
			ConfigureGridColumnProperties();
			AddGridLoadingTemplate();
		}

		protected virtual void ConfigureGrid()
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Pushes the merged RecordCount so the pager reflects the larger of the two counts.
			Grid.RecordCount = RecordCount;
			if(!ShowScrollBar) {
				// Server mode uses the SliderTemplate popup registered by AddGridPagerTemplate.
				// Other modes drop the popup template and move the offset to 72.
				if(GridMode == GridRunningMode.Server) {
					Grid.SliderPopupClientTemplateId = "SliderTemplate";
					Grid.SliderPopupOffsetX = 20;
				} else {
					Grid.SliderPopupClientTemplateId = null;
					Grid.SliderPopupOffsetX = 72;
				}
			}
			base.Render (writer);
		}
		
		public virtual void OnNeedDataSource(object sender, EventArgs e)
		{
			buildGrid();
		}

		public virtual void OnNeedRebind(object sender, EventArgs e)
		{
			// Rebinds, then reapplies the merged count, because RecordCount can exceed the grid's
			// own count.
			Grid.DataBind();
			Grid.RecordCount = RecordCount;
		}

		/// <summary>
		/// The page, filter, sort and group handlers copy the new index or expression from the
		/// event onto the grid. They are virtual so subclasses can replace them.
		/// </summary>
		public virtual void OnPageChanged(object sender, GridPageIndexChangedEventArgs e) 
		{
			Grid.CurrentPageIndex = e.NewIndex;
		}

		public virtual void OnFilter(object sender, GridFilterCommandEventArgs e)
		{
			Grid.Filter = e.FilterExpression;
		}

		public virtual void OnSort(object sender, GridSortCommandEventArgs e)
		{
			Grid.Sort = e.SortExpression;
		}

		public virtual void OnGroup(object sender, GridGroupCommandEventArgs e)
		{
			Grid.GroupBy = e.GroupExpression;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);

			// requires base basic grid - in case the page doesn't find it automatically.
			this.EnsureChildControls();
			// Runs after EnsureChildControls so that Grid is set. ConfigureGrid follows, so
			// subclass settings override the basic ones.
			ConfigureBasicGrid();
			ConfigureGrid();

			// Handlers are wired after configuration. NeedDataSource leads to buildGrid and so to
			// ApplyUserSettings.
			Grid.NeedDataSource += new Grid.NeedDataSourceEventHandler(OnNeedDataSource);
			Grid.GroupCommand += new Grid.GroupCommandEventHandler(OnGroup);
			Grid.FilterCommand += new Grid.FilterCommandEventHandler(OnFilter);
			Grid.PageIndexChanged += new Grid.PageIndexChangedEventHandler(OnPageChanged);
			Grid.SortCommand += new Grid.SortCommandEventHandler(OnSort);
			Grid.NeedRebind += new Grid.NeedRebindEventHandler(OnNeedRebind);
		}

		protected virtual void ConfigureGridProperties()
		{
			Grid.CssClass = "Grid";
			// Search-box styling applies only when the search box is enabled and the grid runs in
			// server mode.
			if(EnableSearchBox && (GridMode == GridRunningMode.Server))
			{
				Grid.SearchTextCssClass = "GridHeaderText";
                Grid.SearchOnKeyPress = true;
			}
			Grid.HeaderCssClass = "GridHeader";
			Grid.FooterCssClass = "GridFooter";
			
			// ShowScrollBar chooses between pager styling and scroll-bar styling.
			if(!ShowScrollBar)
			{
				Grid.PagerTextCssClass = "GridFooterText";
				Grid.PagerButtonWidth = 41;
				Grid.PagerButtonHeight = 22;
				Grid.PagerImagesFolderUrl = string.Format("{0}images/caimages/pager",SiteUrls.Instance().Locations["ControlPanel"]);
			}
			else
				ConfigureScrollBarProperties();

			Grid.ImagesBaseUrl = string.Format("{0}images/caimages",SiteUrls.Instance().Locations["ControlPanel"]);
			Grid.EditOnClickSelectedItem = false;
			Grid.ManualPaging = false;
			// RunningMode and PageSize come from the user-aware GridMode and DefaultPageSize.
			Grid.RunningMode = GridMode;		
			Grid.PageSize = DefaultPageSize;
		}

		protected virtual void ConfigureScrollBarProperties()
		{
			
			// With scrolling in place of paging, the footer is hidden.
			Grid.ShowFooter = false;
			Grid.ScrollBar = GridScrollBarMode.Auto;
			Grid.ScrollTopBottomImagesEnabled = true;
			Grid.ScrollTopBottomImageHeight = 2;
			Grid.ScrollTopBottomImageWidth = 16;
			Grid.ScrollImagesFolderUrl = string.Format("{0}images/caimages/scroller",SiteUrls.Instance().Locations["ControlPanel"]);
			Grid.ScrollButtonWidth = 16;
			Grid.ScrollButtonHeight = 17;
			Grid.ScrollBarCssClass = "ScrollBar";
			Grid.ScrollGripCssClass = "ScrollGrip";
			Grid.ScrollBarWidth= 16;
		}

		protected virtual void ConfigureGridLevelProperties()
		{

			// Only the first level is styled here.
			GridLevel gl = Grid.Levels[0];

			gl.ShowTableHeading = false;
			gl.ShowSelectorCells = false;
			gl.RowCssClass = "Row";
			gl.ColumnReorderIndicatorImageUrl = "";
			gl.DataCellCssClass = "DataCell";
			gl.HeadingCellCssClass = "HeadingCell";
			gl.HeadingCellHoverCssClass = "HeadingCellHover";
			gl.HeadingCellActiveCssClass = "HeadingCellActive";
			gl.HeadingRowCssClass = "HeadingRow";
			gl.HeadingTextCssClass = "HeadingCellText";
			gl.SelectedRowCssClass = "SelectedRow";
			gl.GroupHeadingCssClass = "GroupHeading";
			gl.SortAscendingImageUrl = "asc.gif";
			gl.SortDescendingImageUrl = "desc.gif";
			gl.SortImageWidth = 10;
			gl.SortImageHeight = 19;
			gl.EditCellCssClass = "EditDataCell";
			gl.EditFieldCssClass = "EditDataField";
			gl.EditCommandClientTemplateId = "EditCommandTemplate";
			gl.InsertCommandClientTemplateId = "InsertCommandTemplate";
			gl.AlternatingRowCssClass = "AlternatingRow";
		}

		protected virtual void ConfigureGridColumnProperties()
		{			
			// Column 0 gets distinct first-cell classes, so level 0 needs at least one column.
			Grid.Levels[0].Columns[0].HeadingCellCssClass = "FirstHeadingCell";
			Grid.Levels[0].Columns[0].DataCellCssClass = "FirstDataCell";

			foreach(GridColumn gc in Grid.Levels[0].Columns)
			{
				if(gc.Visible) {
					gc.SortedDataCellCssClass = "SortedDataCell";

					// Only visible columns are localized. A heading such as
					// "ResourceManager.CP_Title" becomes the control-panel resource for
					// "CP_Title"; Replace removes every occurrence of the prefix, not just the
					// leading one.
					if(gc.HeadingText.StartsWith("ResourceManager.")) 
					{
						gc.HeadingText = CommunityServer.ControlPanel.Components.ResourceManager.GetString(gc.HeadingText.Replace("ResourceManager.", ""));
					}
				}
			}
		}

		protected virtual void AddGridLoadingTemplate()
		{
			ClientTemplate ct = new ClientTemplate();
			ct.ID = "Loading";
			// Shows text plus the site's loading image, centred over the grid while data loads.
			ct.Text = @"
									<table cellspacing=""0"" cellpadding=""0"" border=""0"">
										<tr>
											<td style=""font-size:10px;"">Loading...&nbsp;</td>
											<td><img src=""" + SiteUrls.Instance().LoadingImageUrl + @""" width=""16"" height=""16"" border=""0""></td>
										</tr>
									</table>";
			Grid.ClientTemplates.Add(ct);
			Grid.LoadingPanelClientTemplateId = ct.ID;
			Grid.LoadingPanelPosition = GridRelativePosition.MiddleCenter;
		}

		protected virtual void AddGridPublishedDateTemplate(string AuthorURL, string AuthorDataField, string DateDataField)
		{
			ClientTemplate ct = new ClientTemplate();
			// The ID is derived from the date field, so each date column gets its own template.
			ct.ID = DateDataField + "DateTemplate";
		
			// Format slots are {0} the author link field, {1} the author name field, {2} the date
			// field and {3} the localized CP_By label. The ## ... ## parts are evaluated per row
			// on the client.
			ct.Text = string.Format(@"
			<table width=""100%"" cellspacing=""0"" cellpadding=""1"" border=""0"">
				<tr>
					<td class=""CellText"" align=""right""> {3} <a style=""color:#595959;"" href='## DataItem.GetMember(""{0}"").Value ##'><b>## DataItem.GetMember(""{1}"").Value ##</b></a></td>
				</tr>
				<tr>
					<td class=""CellText"" align=""right""><font color=""#595959"">## DataItem.GetMember(""{2}"").Value ##</font></td>
				</tr>
			</table>",  AuthorURL, AuthorDataField, DateDataField, CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_By"));
			Grid.ClientTemplates.Add(ct);

			AttachGridColumnClientTemplate(DateDataField, ct);
		}

		protected virtual void AddGridCheckMarkTemplate(string DataFieldName)
		{
			ClientTemplate ct = new ClientTemplate();
			ct.ID = "CheckTemplate" + DataFieldName;
			// The image file name is the row's field value plus .gif, under the control panel
			// images folder.
			ct.Text = string.Format(@"<img src=""{0}images/## DataItem.GetMember(""{1}"").Value ##.gif"" width=""16"" height=""15"" />", SiteUrls.Instance().Locations["ControlPanel"], DataFieldName);
			Grid.ClientTemplates.Add(ct);

			// Needs a visible column bound to DataFieldName, because the returned column is used
			// without a null check.
			GridColumn col = AttachGridColumnClientTemplate(DataFieldName, ct);			
			col.Width = 65;
			col.FixedWidth = true;
			col.Align = TextAlign.Center;
		}
		
		protected virtual void AddGridHrefTemplate(string Href, string DataFieldName)
		{
			// The shorter overloads pass empty strings for the CSS class and the second line, and
			// both are then omitted.
			AddGridHrefTemplate(Href, "", DataFieldName); 
		}
		protected virtual void AddGridHrefTemplate(string Href, string cssClass ,string DataFieldName)
		{
			AddGridHrefTemplate(Href, cssClass, DataFieldName, "");
		}
		protected virtual void AddGridHrefTemplate(string Href, string cssClass,string DataFieldName, string SecondLine)
		{
			ClientTemplate ct = new ClientTemplate();
			ct.ID = "HrefTemplate" + DataFieldName;

			string clazz = "";
			// The class attribute is added only when cssClass is non-empty.
			if(!Globals.IsNullorEmpty(cssClass)) {
				clazz = "class=" + cssClass;
			}

			ct.Text = string.Format("<a href='{0}' {1}>## DataItem.GetMember(\"{2}\").Value ##</a>", Href, clazz, DataFieldName);
			// SecondLine is appended as literal markup after a line break.
			if(!Globals.IsNullorEmpty(SecondLine))
			{
				ct.Text += "<br />" + SecondLine;
			}

			Grid.ClientTemplates.Add(ct);
			AttachGridColumnClientTemplate(DataFieldName, ct);
		}

		protected virtual void AddGridHrefTemplate(string[] href, string[] label, string dataFieldToAttach, string delimiter)
		{
			// Passes an array of nulls, the same length as href, as the CSS classes.
			AddGridHrefTemplate(href, label, new string[href.Length], dataFieldToAttach, delimiter);
		}
		protected virtual void AddGridHrefTemplate(string[] href, string[] label, string[] cssClass ,string dataFieldToAttach, string delimiter)
		{
			// href and label are paired by index, so mismatched lengths throw.
			if(href.Length != label.Length)
			{
				throw new Exception("Parameter array lengths do not match!");
			}

			int i = href.GetLowerBound(0);
			ClientTemplate ct = new ClientTemplate();
			// The template ID comes from the first label; labels {"Edit","Delete"} give
			// HrefTemplateEdit.
			ct.ID = "HrefTemplate" + label[i];
			ct.Text = "";

			// Builds one cell of several links. href {"e.aspx","d.aspx"}, labels {"Edit","Delete"}
			// and delimiter " | " give <a href='e.aspx' >Edit</a> | <a href='d.aspx' >Delete</a>.
			for(int j = i; j <= href.GetUpperBound(0); j++)
			{
				if(j != i)
				{
					ct.Text += delimiter;
				}
				string clazz = "";
				if(!Globals.IsNullorEmpty(cssClass[j])) {
					clazz = "class=" + cssClass[j];
				}
				ct.Text += string.Format("<a href='{0}' {1}>{2}</a>", href[j], clazz, label[j]);
			}

			Grid.ClientTemplates.Add(ct);
			
			AttachGridColumnClientTemplate(dataFieldToAttach, ct);
		}

		protected virtual GridColumn AttachGridColumnClientTemplate(string DataFieldName, ClientTemplate template)
		{
			// Binds the template to the first visible column whose DataField matches and returns
			// that column. Hidden columns are skipped, and null is returned when none match.
			foreach(GridColumn gc in Grid.Levels[0].Columns)
			{
				if(gc.DataField == DataFieldName && gc.Visible)
				{
					gc.DataCellClientTemplateId = template.ID;
					return gc;
				}
			}

			return null;
		}

		protected virtual void AddGridPagerTemplate(string TitleDataField)
		{
			// The shorter overloads pass null for omitted fields, and each omitted field renders
			// as an empty cell.
			AddGridPagerTemplate(TitleDataField, null, null, null, null);
		}

		protected virtual void AddGridPagerTemplate(string TitleDataField, string BoolDataField)
		{
			AddGridPagerTemplate(TitleDataField, null, null, BoolDataField, null);
		}

		protected virtual void AddGridPagerTemplate(string TitleDataField, string UserDataField, string BoolDataField)
		{
			AddGridPagerTemplate(TitleDataField, UserDataField, null, BoolDataField, null);
		}

		protected virtual void AddGridPagerTemplate(string TitleDataField, string UserDataField, string DateDataField, string BoolDataField)
		{
			AddGridPagerTemplate(TitleDataField, UserDataField, DateDataField, BoolDataField, null);
		}

		protected virtual void AddGridPagerTemplate(string TitleDataField, string UserDataField, string DateDataField, string BoolDataField, string ImageSource)
		{
			ClientTemplate ct = new ClientTemplate();
			// The fixed ID SliderTemplate is the one Render selects again in server mode.
			ct.ID = "SliderTemplate";

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(@"<table class=""GraySliderPopup"" cellspacing=""0"" cellpadding=""0"" border=""0"">
						<tr>
						<td valign=""top"" style=""padding:5px;"">
						<table width=""100%"" cellspacing=""0"" cellpadding=""0"" border=""0"">
						<tr>
							<td width=""25"" align=""center"" valign=""top"" style=""padding-top:3px;"">");
			// The thumbnail cell is filled only when an image field is given.
			if(Globals.IsNullorEmpty(ImageSource)) {
				sb.Append("&nbsp;");
			} else {
				sb.AppendFormat(@"<img src='## DataItem.GetMember(""{0}"").Value ##'  width=""25"" />", ImageSource);
			}
			sb.Append(@" </td>
						<td>
							<table cellspacing=""0"" cellpadding=""2"" border=""0"" style=""width:255px;"">
							<tr>");
			sb.Append(@"<td><table width=""100%"" cellspacing=""0"" cellpadding=""1"" border=""0"">
                <tr>");
			if(Globals.IsNullorEmpty(UserDataField)) {
				sb.Append("<td class=\"CellText\" align=\"right\">&nbsp;</td>");
			} else {
				sb.AppendFormat("<td class=\"CellText\" align=\"right\">## DataItem.GetMember(\"{0}\").Value ##</td>", UserDataField);
			}
			sb.Append("</tr><tr>");
			if(Globals.IsNullorEmpty(DateDataField)) {
				sb.Append("<td class=\"CellText\" align=\"right\">&nbsp;</td>");
			} else {
				sb.AppendFormat("<td class=\"CellText\" align=\"right\"><font color=\"#595959\">## DataItem.GetMember(\"{0}\").Value ##</font></td>", DateDataField);
			}
			sb.Append("</tr></table></td>");
			
			sb.Append(@"</tr>
							<tr>
							<td colspan=""2"">
							<table cellspacing=""0"" cellpadding=""0"" border=""0"" width=""100%"">
							<tr>");
			// The title is clipped to one line of 250 pixels.
			sb.AppendFormat(@"<td width=""230"" colspan=""2"" style=""font-family:verdana;font-size:11px;font-weight:bold;""><div style=""text-overflow:ellipsis;overflow:hidden;width:250px;""><nobr>## DataItem.GetMember(""{0}"").Value ##</nobr></div></td>", TitleDataField);
			sb.Append(@"</tr>
							</table>                                    
							</tr>
							</table>    
							</td>
						</tr>
						</table>  
						</td>");
			if(Globals.IsNullorEmpty(BoolDataField)) {
				sb.Append(@"<td style=""background-color:#CAC6D4;padding:2px;"" align=""center"">&nbsp;</td>");
			} else {
				sb.AppendFormat(@"<td style=""background-color:#CAC6D4;padding:2px;"" align=""center""><img src=""{0}images/## DataItem.GetMember(""{1}"").Value ##.gif"" width=""12"" height=""12"" border=""0""></td>", SiteUrls.Instance().Locations["ControlPanel"], BoolDataField);
			}
			// Footer slots are {0} the grid's client ID, used to read PageCount and RecordCount on
			// the client, and {1} to {3} the localized Page, Of and Item labels. Indexes are shown
			// one-based.
			sb.AppendFormat(@"</tr>
						<tr>
						<td colspan=""2"" style=""height:14px;background-color:#AABBDD;"">
						<table width=""100%"" cellspacing=""0"" cellpadding=""0"" border=""0"">
						<tr>
							<td style=""padding-left:5px;color:white;font-family:verdana;font-size:10px;"">
							{1} <b>## DataItem.PageIndex + 1 ##</b> {2} <b>## {0}.PageCount ##</b>
							</td>
							<td style=""padding-right:5px;color:white;font-family:verdana;font-size:10px;"" align=""right"">
							{3} <b>## DataItem.Index + 1 ##</b> {2} <b>## {0}.RecordCount ##</b>
							</td>
						</tr>
						</table>  
						</td>
						</tr>
						</table>", Grid.ClientID, CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_GridPager_Page"), CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_GridPager_Of"), CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_GridPager_Item"));
			
			ct.Text = sb.ToString();
			Grid.ClientTemplates.Add(ct);
			// Switches the pager to slider style and sets its dimensions.
			Grid.SliderPopupClientTemplateId = ct.ID;
			Grid.PagerStyle = GridPagerStyle.Slider;
			Grid.SliderHeight = 20;
			Grid.SliderWidth = 150;
			Grid.SliderGripWidth = 9;
			Grid.SliderPopupOffsetX = 20;
		}

		protected virtual void ApplyUserSettings()
		{
			Grid.ShowHeader = ShowHeading;
			Grid.PreExpandOnGroup = ExpandGrouping;
			Grid.ShowSearchBox = EnableSearchBox;
			
			// Grouping controls are disabled when the user has grouping off or the grid is already
			// grouped. Otherwise tree lines and group-by styling are set and grouping is allowed.
			if(!EnableGrouping || Grid.GroupBy.Length > 0)
			{
				Grid.GroupByCssClass = "disabled";
				Grid.GroupByTextCssClass = "disabled";
				Grid.GroupingNotificationTextCssClass = "disabled";
				Grid.Levels[0].AllowGrouping = false;
			}
			else
			{
				Grid.TreeLineImagesFolderUrl = string.Format("{0}images/caimages/lines",SiteUrls.Instance().Locations["ControlPanel"]);
				Grid.TreeLineImageWidth = 21;
				Grid.TreeLineImageHeight = 19;
				Grid.IndentCellWidth = 22;
				Grid.GroupByCssClass = "GroupByCell";
				Grid.GroupByTextCssClass = "GroupByText";
				Grid.GroupingNotificationTextCssClass = "GridHeaderText";
				Grid.GroupBySortAscendingImageUrl = "group_asc.gif";
				Grid.GroupBySortDescendingImageUrl = "group_desc.gif";
				Grid.GroupBySortImageWidth = 10;
				Grid.GroupBySortImageHeight = 10;
				Grid.Levels[0].AllowGrouping = true;
			
				// force a 5 grouping level
				Grid.GroupingPageSize = 5;
			}

			if(!ShowScrollBar) {
				// In pager mode the footer appears only when there is more than one page; in
				// scroll mode ConfigureScrollBarProperties already hid it.
				Grid.ShowFooter = (Grid.PageCount > 1);
			}
			
			Grid.Levels[0].AllowReordering = false;
		}
	}
}
