using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// Wraps its content and will only display it if the entry has an attachment
	/// </summary>
	public class EntryThumbnail : WrappedContentBase
	{
		/// <summary>
		/// Defines the image alignment of the thumbnail
		/// </summary>
		public System.Web.UI.WebControls.ImageAlign ImageAlign
		{
			get { return (ImageAlign) (ViewState["ImageAlign"] ?? ImageAlign.NotSet); }
			set { ViewState["ImageAlign"] = value; }
		}

		/// <summary>
		/// Defines the size of the thumbnail
		/// </summary>
		public CommunityServer.Components.FileThumbnailSize ThumbnailSize
		{
			get { return (CommunityServer.Components.FileThumbnailSize) (ViewState["ThumbnailSize"] ?? CommunityServer.Components.FileThumbnailSize.Original); }
			set { ViewState["ThumbnailSize"] = value; }
		}
		
		/// <summary>
		/// Defines the border width of the thumbnail
		/// </summary>
		[DefaultValue(0)]
		public virtual int BorderWidth
		{
			get { return (int) (ViewState["BorderWidth"] ?? 0); }
			set { ViewState["BorderWidth"] = value; }
		}
		
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			var entry = DataSource as Entry;
			if (entry == null)
			{
                AutomatedVisible = false;
                return;
			}

			string imageUrl = Globals.GetPreviewImageUrl(entry.AttachmentFilename, ThumbnailSize);

			if (string.IsNullOrEmpty(imageUrl))
			{
                AutomatedVisible = false;
                return;
			}

			CommunityServer.Controls.Image image = new CommunityServer.Controls.Image();
			image.ImageUrl = imageUrl;
			image.ImageAlign = ImageAlign;
			image.BorderWidth = BorderWidth;
			image.AlternateText = Globals.GetExtension(entry.AttachmentFilename);

			control.Controls.Add(image);
		}


		#region Private fields
		private Entry _entry;
		#endregion
		
		/// <summary>
		/// Gets/sets the datasource
		/// </summary>
		public override object DataSource
		{
			get {
				if(_entry == null)
				{
					_entry = FileControlUtility.Instance().GetCurrentEntry(this);
				}
				return _entry;
			}
			set 
			{
				if(value is Entry)
				{
					_entry = value as Entry;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Entry object");
				}
			}
		}
	}
}
