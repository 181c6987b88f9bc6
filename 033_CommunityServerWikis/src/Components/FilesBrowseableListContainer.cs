/*
 * Lists one wiki's files as a browseable list and builds the options and upload controls that go
 * with it. Items wraps each file from Wikis.GetFiles in a FilesBrowseableListItem, and the list
 * has no child containers. CreateConfigurationControls puts the width box, height box, upload
 * input and selector in CSContext.Current.Items under "FilesBrowseableList.*" keys.
 * FilesBrowseableListItem.RenderHTML and UploadFile_Click read them back from there, so they only
 * work after CreateConfigurationControls has run in the same request.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valbeto.Glow;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Summary description for FilesBrowseableListContainer.
	/// </summary>
	public class FilesBrowseableListContainer : IBrowseableListContainer
	{
		#region Local Variables
			Wiki _wiki;
		#endregion

		#region Constructors
		public FilesBrowseableListContainer(Wiki wiki)
		{
			_wiki = wiki;
		}
		#endregion

		#region IBrowseableListContainer Members

		public string ID
		{
			get
			{
				// The "C:" prefix marks a container, and the last segment is always empty; wiki 7
				// gives "C:7:". The items it holds use an "I:" prefix with the file name instead.
				return string.Format("C:{0}:{1}", _wiki.ID, string.Empty);
			}
		}

		public string Name
		{
			get
			{
				return _wiki.Name;
			}
		}

		public System.Collections.Generic.List<IBrowseableListItem> Items
		{
			get
			{
				// A new list is built on every read, so each access calls Wikis.GetFiles again.
				System.Collections.Generic.List<IBrowseableListItem> items = new System.Collections.Generic.List<IBrowseableListItem>();

				foreach (File file in Wikis.GetFiles(_wiki))
				{
					items.Add(new FilesBrowseableListItem(_wiki, file));
				}

				return items;
			}
		}

		public System.Collections.Generic.List<IBrowseableListContainer> Containers
		{
			get
			{
				return new System.Collections.Generic.List<IBrowseableListContainer>();
			}
		}

		public void DataBindConfigurationControls()
		{
		}

		public void CreateConfigurationControls(Control control, IBrowseableListItemSelector selector)
		{
			// With no wiki, no controls are added at all.
			if (_wiki != null)
			{
				// Starts as the host control. When tabs are built, it is switched to the Options
				// pane's content, so the size table lands inside that tab.
				Control content = control;
				TabbedPanes tabs = null;

				CSContext context = CSContext.Current;
				// Any one of the three permissions brings in the tabs and the upload pane. Without
				// all three, only the plain width and height table is added.
				if (WikiPermissions.Validate(_wiki, Permission.FullControl, context.User) || WikiPermissions.Validate(_wiki, Permission.CreateThreads, context.User) || WikiPermissions.Validate(_wiki, Permission.Attach, context.User))
				{
					tabs = new TabbedPanes();
					tabs.PanesCssClass = "CommonPane";
					tabs.TabSetCssClass = "CommonPaneTabSet";
					tabs.TabCssClasses = "CommonPaneTab,CommonPaneTab1,CommonPaneTab2";
					tabs.TabSelectedCssClasses = "CommonPaneTabSelected,CommonPaneTabSelected1,CommonPaneTabSelected2";
					tabs.TabHoverCssClasses = "CommonPaneTabHover,CommonPaneTabHover1,CommonPaneTabHover2";
					control.Controls.Add(tabs);

					TabbedPane options = new TabbedPane();
					options.Tab = new TabbedPaneTab(ResourceManager.GetString("Options"));
					content = options.Content = new Control();
					tabs.Panes.Add(options);
				}

				content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
				content.Controls.Add(new LiteralControl(ResourceManager.GetString("Width")));
				content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));

				TextBox widthTextBox = new TextBox();
				widthTextBox.Columns = 4;
				widthTextBox.ID = "width";
				content.Controls.Add(widthTextBox);
				// Stored in the request items so FilesBrowseableListItem.RenderHTML can parse the
				// width when it builds insert markup.
				CSContext.Current.Items["FilesBrowseableList.ItemWidth"] = widthTextBox;

				content.Controls.Add(new LiteralControl("</td></tr><tr><td class=\"CommonFormFieldName\">"));
				content.Controls.Add(new LiteralControl(ResourceManager.GetString("Height")));
				content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));

				TextBox heightTextBox = new TextBox();
				heightTextBox.Columns = 4;
				heightTextBox.ID = "height";
				content.Controls.Add(heightTextBox);
				CSContext.Current.Items["FilesBrowseableList.ItemHeight"] = heightTextBox;

				content.Controls.Add(new LiteralControl("</td></tr></table>"));

				// The upload pane is built only on the permitted branch, because it must sit
				// inside the tab set.
				if (tabs != null)
				{
					// The selector is stored only here. Without the upload pane, UploadFile_Click
					// has no selector to refresh or to report errors to.
					CSContext.Current.Items["FilesBrowseableList.Selector"] = selector;

					TabbedPane uploadFile = new TabbedPane();
					uploadFile.Tab = new TabbedPaneTab(ResourceManager.GetString("UploadAttachment_File"));
					uploadFile.Content = new Control();
					uploadFile.Content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
					uploadFile.Content.Controls.Add(new LiteralControl(ResourceManager.GetString("UploadAttachment_File")));
					uploadFile.Content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));

					System.Web.UI.HtmlControls.HtmlInputFile postedFile = new System.Web.UI.HtmlControls.HtmlInputFile();
					// The click handler finds the input through this request item rather than by
					// control ID.
					CSContext.Current.Items["FilesBrowseableList.FileUpload"] = postedFile;
					uploadFile.Content.Controls.Add(postedFile);

					uploadFile.Content.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\" class=\"CommonFormFieldName\">"));

					Button uploadButton = new Button();
					uploadButton.Click += new EventHandler(UploadFile_Click);
					uploadButton.Text = ResourceManager.GetString("UploadAttachment_File");
					uploadFile.Content.Controls.Add(uploadButton);

					uploadFile.Content.Controls.Add(new LiteralControl("</td></tr></table>"));

					tabs.Panes.Add(uploadFile);
					// The upload tab is selected first, ahead of the Options tab.
					tabs.SelectedTab = uploadFile.Tab;
				}

			}
		}

		private void UploadFile_Click(object sender, EventArgs e)
		{
			CSContext context = CSContext.Current;
			// If the configuration controls were not built in this request, the item is missing
			// and the click does nothing.
			if (context.Items["FilesBrowseableList.FileUpload"] != null)
			{
				System.Web.UI.HtmlControls.HtmlInputFile postedFile = (System.Web.UI.HtmlControls.HtmlInputFile)context.Items["FilesBrowseableList.FileUpload"];
				// A click without a chosen file does nothing.
				if (postedFile.PostedFile != null)
				{
					IBrowseableListItemSelector selector = CSContext.Current.Items["FilesBrowseableList.Selector"] as IBrowseableListItemSelector;

					try
					{
						// Uses the four-argument Wikis.AddFile. WikiApplication.AddFile passes a
						// fifth argument of true.
						File newFile = Wikis.AddFile(_wiki, postedFile.PostedFile.FileName, postedFile.PostedFile.InputStream, postedFile.PostedFile.ContentLength);
						if (selector != null)
						{
							// The selector is refreshed first so the new file is in the list
							// before it gets focus.
							selector.Refresh();
							selector.FocusBrowseableListItem(new FilesBrowseableListItem(_wiki, newFile));
						}
					}
					catch (Exception ex)
					{
						// An exception from adding, refreshing or focusing becomes an error
						// message. It is dropped silently when there is no selector.
						if (selector != null)
							selector.DisplayMessage(ex.Message, true);
					}
				}
			}
		}
		#endregion
	}
}
