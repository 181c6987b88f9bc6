/*
 * Three gallery controls for the control panel. GalleryImage writes a post's thumbnail as an img
 * tag, wrapped in a link when NavigateUrl is set. ImageSettings moves one GalleryImageSettings
 * into its text boxes and reads it back. ParentCategoryDropDown fills itself on DataBind with a
 * section's categories as an indented tree. Each one reads only the properties the page sets
 * before rendering or binding.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>A picture's thumbnail, linked to NavigateUrl when one is set.</summary>
	public class GalleryImage : WebControl
	{
		public GalleryPost GalleryPost { get; set; }
		public int PostID { get; set; }
		public string NavigateUrl { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			// Without a post nothing is written, not even the link.
			if (GalleryPost == null)
				return;
			// The anchor is opened and closed under the same test, so the tags always pair up.
			if (!Globals.IsNullorEmpty(NavigateUrl))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Href, NavigateUrl);
				writer.RenderBeginTag(HtmlTextWriterTag.A);
			}
			// These attributes are added after the anchor's begin tag, so the control's own
			// attributes (class, style) go on the img and not on the link.
			AddAttributesToRender(writer);
			writer.AddAttribute(HtmlTextWriterAttribute.Src, GalleryUrls.Instance().ThumbnailURL(GalleryPost));
			writer.AddAttribute(HtmlTextWriterAttribute.Alt, GalleryPost.Subject ?? string.Empty);
			writer.RenderBeginTag(HtmlTextWriterTag.Img);
			writer.RenderEndTag();
			if (!Globals.IsNullorEmpty(NavigateUrl))
				writer.RenderEndTag();
		}
	}

	/// <summary>Width, height, quality (and brightness, where the form has it) of one picture size.</summary>
	public class ImageSettings : UserControl
	{
		protected TextBox ImageX;
		protected TextBox ImageY;
		protected TextBox Quality;
		protected TextBox Brightness;

		public string ImageXClientID { get { return ImageX.ClientID; } }
		public string ImageYClientID { get { return ImageY.ClientID; } }

		public void SetFormFields(GalleryImageSettings settings)
		{
			ImageX.Text = settings.Width.ToString();
			ImageY.Text = settings.Height.ToString();
			Quality.Text = settings.Quality.ToString();
			// A form without a Brightness box skips it here and in GetFormFields.
			if (Brightness != null)
				Brightness.Text = settings.Brightness.ToString();
		}

		public GalleryImageSettings GetFormFields()
		{
			// Text that does not parse becomes 0: a width of "abc" is read as 0.
			GalleryImageSettings settings = new GalleryImageSettings(Globals.SafeInt(ImageX.Text, 0), Globals.SafeInt(ImageY.Text, 0), Globals.SafeInt(Quality.Text, 0), true);
			if (Brightness != null)
				settings.Brightness = Globals.SafeInt(Brightness.Text, 0);
			return settings;
		}
	}

	/// <summary>The categories of the gallery SectionID, nested ones indented under their parent.</summary>
	public class ParentCategoryDropDown : DropDownList
	{
		public int SectionID { get; set; }

		public int SelectedCategoryID
		{
			get { return Globals.SafeInt(SelectedValue, -1); }
		}

		public override void DataBind()
		{
			// The base binding runs first, and the Clear below discards any items it added.
			base.DataBind();
			Items.Clear();
			// The empty item, valued -1, stands for no parent. SelectedCategoryID also gives -1
			// for a value that does not parse.
			Items.Add(new ListItem(string.Empty, "-1"));
			AddCategories(PostCategories.GetCategories(SectionID, true), 0, string.Empty);
		}

		private void AddCategories(System.Collections.Generic.List<PostCategory> categories, int parentID, string indent)
		{
			foreach (PostCategory category in categories)
			{
				// Skipping a category whose own ID equals parentID stops a self-parented category
				// from recursing without end. Top-level items have ParentID 0. A child of category
				// 5 is listed as "-- Name" right after it, and a grandchild as "-- -- Name".
				if (category.ParentID != parentID || category.CategoryID == parentID)
					continue;
				Items.Add(new ListItem(indent + category.Name, category.CategoryID.ToString()));
				AddCategories(categories, category.CategoryID, indent + "-- ");
			}
		}
	}
}
