/*
 * A web part that shows a list of links, ordered by display name, with optional descriptions.
 * AddHyperlink and RemoveHyperlink change the list, flag personalization as dirty, clear the sort
 * flag and rebuild the child controls at once. IPersonalizable Load and Save carry the list under
 * the key "Hyperlinks". In edit mode each link gets a delete button that posts back to
 * RemoveHyperlink, and CreateEditorParts supplies the editor used to add links.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
	public class FavoritesWebPart : WebPart, IPersonalizable
	{
		private bool _displayDescriptions;
		/// <summary>
		/// Set to false by any change, so the next CreateChildControls sorts again. After sorting
		/// it stays true, so unchanged lists are not re-sorted.
		/// </summary>
		private bool _sorted = false;
		private List<HyperlinkData> _hyperlinks = new List<HyperlinkData>();

		private bool _isDirty = false;

		#region Constructor
		public FavoritesWebPart() : base()
		{ }
		#endregion

		#region Properties
		public override string Title
		{
			get
			{
				return String.IsNullOrEmpty(base.Title) ? "My Favourites" : base.Title;
			}
			set
			{
				base.Title = value;
			}
		}

		public override string Description
		{
			get
			{
				return String.IsNullOrEmpty(base.Description) ? "Favorites Web Part" : base.Description;
			}
			set
			{
				base.Description = value;
			}
		}

		[WebBrowsable, Personalizable]
		public bool DisplayDescriptions
		{
			get
			{
				return _displayDescriptions;
			}
			set
			{
				_displayDescriptions = value;
			}
		}

		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public List<HyperlinkData> Hyperlinks
		{
			get
			{
				return _hyperlinks;
			}
			set
			{
				_hyperlinks = value;
			}
		}

		#region Hyperlink Management
		/// <summary>
		/// No check for an existing URL is made, so duplicates are kept. SetPersonalizationDirty
		/// makes the framework save the new list.
		/// </summary>
		public void AddHyperlink(HyperlinkData hyperlink)
		{
			SetPersonalizationDirty();
			_isDirty = true;
			_sorted = false;
			Hyperlinks.Add(hyperlink);
			CreateChildControls();
		}

		public void RemoveHyperlink(string url)
		{
			// Matches are gathered first because removing from Hyperlinks while enumerating it
			// with foreach would throw InvalidOperationException.
			List<HyperlinkData> hyperLinksToRemove = new List<HyperlinkData>();
			foreach (HyperlinkData HyperLinkData in Hyperlinks)
			{
				if (HyperLinkData.URL == url)
					hyperLinksToRemove.Add(HyperLinkData);
			}

			// Every entry with the URL is removed. When none match, the part is neither marked
			// dirty nor rebuilt.
			if (hyperLinksToRemove.Count > 0)
			{
				SetPersonalizationDirty();
				_isDirty = true;
				_sorted = false;

				foreach (HyperlinkData hl in hyperLinksToRemove)
				{
					if (hl.URL == url)
						Hyperlinks.Remove(hl);
				}

				CreateChildControls();
			}
		}
		#endregion

		/// <summary>
		/// Exposed through IPersonalizable; it only becomes true after an add or remove that
		/// changed the list.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return _isDirty;
			}
		}
		#endregion
 
		#region Overriden Methods
		protected override void CreateChildControls()
		{
			// Clearing first keeps repeated calls from AddHyperlink and RemoveHyperlink from
			// stacking duplicate controls.
			Controls.Clear();
			if (!_sorted)
			{
				Hyperlinks.Sort(new HyperlinkComparer());
				_sorted = true;
			}
			foreach (HyperlinkData hl in Hyperlinks)
			{
				// A description is shown only when the option is on and the text is non-empty.
				// Other links are rendered bare, without the surrounding paragraph.
				if (DisplayDescriptions && !String.IsNullOrEmpty(hl.Description))
				{
					Controls.Add(new LiteralControl("<p>"));
					DisplayHyperlink(hl);
					DisplayDescription(hl);
					Controls.Add(new LiteralControl("</p>"));
				}
				else
				{
					DisplayHyperlink(hl);
				}
			}
		}

		public override void RenderControl(HtmlTextWriter writer)
		{
			base.RenderControl(writer);
		}
		#endregion

		#region IPersonalizable Members

		public void Load(PersonalizationDictionary state)
		{
			// Make sure we persist our Hyperlinks property
			PersonalizationEntry pe = state["Hyperlinks"];
			// When no stored entry exists, the list built in this instance is kept.
			if (pe != null)
				Hyperlinks = (List<HyperlinkData>)pe.Value;
		}

		public void Save(PersonalizationDictionary state)
		{
			// Make sure we persist our Hyperlinks property
			if (this.Page != null)
			{
				WebPartManager manager = WebPartManager.GetCurrentWebPartManager(this.Page);
				// The entry takes the manager's current scope. Without a page or a manager,
				// nothing is stored.
				if (manager != null)
				{
					PersonalizationEntry pe =
					   new PersonalizationEntry(Hyperlinks, manager.Personalization.Scope);
					state["Hyperlinks"] = pe;
				}
			}
		}

		public override EditorPartCollection CreateEditorParts()
		{
			FavoritesEditorPart editorPart = new FavoritesEditorPart();
			// Deriving the ID from this part's ID keeps it distinct when several favorites parts
			// share a page.
			editorPart.ID = this.ID + "_addLinkPart";
			editorPart.Title = "Add New Link";
			EditorPartCollection editors = new EditorPartCollection(new EditorPart[] { editorPart });

			return editors;
		}
		#endregion

		#region Helper Methods
		private void DisplayDescription(HyperlinkData linkData)
		{
			Controls.Add(new LiteralControl(String.Format("<small>{0}</small>", linkData.Description)));
		}

		private void DisplayHyperlink(HyperlinkData linkData)
		{
			// The URL travels in CommandArgument so that btnRemove_Click can pass it back to
			// RemoveHyperlink on postback.
			if (WebPartManager.DisplayMode == WebPartManager.EditDisplayMode)
			{
				ImageButton btnRemove = new ImageButton();
				btnRemove.CommandArgument = linkData.URL;
				btnRemove.Click += new ImageClickEventHandler(btnRemove_Click);
				btnRemove.ImageUrl = "~/Images/Delete.gif";
				btnRemove.AlternateText = "Remove this link";
				Controls.Add(btnRemove);
				Controls.Add(new LiteralControl("&nbsp;"));
			}
			HyperLink hLink = new HyperLink();
			hLink.Text = linkData.DisplayName;
			hLink.NavigateUrl = linkData.URL;
			Controls.Add(hLink);
			Controls.Add(new LiteralControl("<br />"));
		}

		private void btnRemove_Click(object sender, ImageClickEventArgs e)
		{
			ImageButton imgButton = (ImageButton)sender;
			RemoveHyperlink(imgButton.CommandArgument);
		}

		/// <summary>
		/// Returns the first link with an exactly equal URL, or null when there is none.
		/// </summary>
		private HyperlinkData GetHyperlinkByUrl(string url)
		{
			foreach (HyperlinkData linkData in Hyperlinks)
			{
				if (linkData.URL == url)
					return linkData;
			}

			return null;
		}
		#endregion

		#region Helper Comparer Method
		/// <summary>
		/// This class implements IComparer and is then used by the Sort 
		/// method on List to dictate how two items are compared.
		/// </summary>
		internal class HyperlinkComparer : IComparer<HyperlinkData>
		{
			// the key here is on what criteria will the SortBy 
			// object perform its comparison
			public int Compare(HyperlinkData x, HyperlinkData y)
			{
				// The order comes from string.CompareTo on DisplayName, which is a
				// culture-sensitive comparison.
				return x.DisplayName.CompareTo(y.DisplayName);
			}
		}
		#endregion
	}

}
