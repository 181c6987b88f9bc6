/*
 * Holds the target box, JPEG quality, brightness and scaling flags for one rendered gallery image.
 * ImageHandling reads these values and rewrites Width, Height and OriginalSize in place while
 * fitting a picture.
 */
using System;

namespace CommunityServer.Galleries.Components {
	public class GalleryImageSettings : ICloneable
	{
		private int width;
		private int height;
		private int quality;
		/// <summary>
		/// A value of -1 means no brightness change, and ScalePicture skips the colour matrix
		/// entirely.
		/// </summary>
		private int brightness = -1;
		private bool maintainRatio = true;
		private bool originalSize = false;
		private bool upScale = false;
		private GalleryImageType galleryImageType = GalleryImageType.Other;

		public GalleryImageType GalleryImageType
		{
			get
			{
				return galleryImageType;
			}
			set
			{
				galleryImageType = value;
			}
		}

		public int Brightness
		{
			get
			{
				return brightness; 
			}
			set 
			{ 
				// Clamps the input: any negative value becomes -1 (off), anything above 100
				// becomes 100, and 0 through 100 are kept. For example, 150 is stored as 100 and
				// -5 as -1.
				if( value < 0 ) {
					brightness = -1;
				} else if( value > 100 ) {
					brightness = 100;
				} else {
					brightness = value;
				}
			}
		}

		public int Width
		{
			get{return width;}
			set{width = value;}
		}

		public int Height
		{
			get{return height;}
			set{height = value;}
		}

		public int Quality
		{
			get{return quality;}
			set{quality = value;}
		}

		public bool MaintainRatio
		{
			get{return maintainRatio;}
			set{maintainRatio = value;}
		}

		public bool OriginalSize
		{
			get{return originalSize;}
			set{originalSize = value;}
		}

		public bool UpScale
		{
			get{return upScale;}
			set{upScale = value;}
		}

		public GalleryImageSettings()
		{
			
		}

		public GalleryImageSettings(int width, int height, int quality, bool maintainRatio, bool originalSize, bool upScale)
		{
			Width				= width;
			Height				= height;
			Quality				= quality;
			MaintainRatio		= maintainRatio;
			OriginalSize		= originalSize;
			UpScale				= upScale;
		}

		public GalleryImageSettings(int width, int height, int quality, bool maintainRatio)
		{
			Width				= width;
			Height				= height;
			Quality				= quality;
			MaintainRatio		= maintainRatio;
		}
		/// <summary>
		/// MaintainRatio stays true, OriginalSize and UpScale stay false, and brightness stays -1
		/// from the field initializers.
		/// </summary>
		public GalleryImageSettings(GalleryImageType imageType, int Width, int Height, int Quality)
		{
			this.GalleryImageType=imageType;
			this.Height=Height;
			this.Width=Width;
			this.Quality=Quality;
		}

		#region ICloneable Members

		/// <summary>
		/// A shallow copy is a full copy here because every field is an int, bool or enum.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		#endregion
	}
}
