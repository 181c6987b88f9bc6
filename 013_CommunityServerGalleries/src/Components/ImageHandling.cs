/*
 * Turns a gallery picture attachment into a resized JPEG cache file and returns a URL for it.
 * GetPictureUrl calls ScalePicture, which first fits the requested box to the picture's aspect
 * ratio with GetMaintainedRatio. When the attachment lacks its dimensions, they are read from the
 * stored content. ScalePicture then asks the cache settings for a local file name and renders only
 * if that file does not exist yet. Rendering decodes the stored bytes, draws them at the fitted
 * size on white, optionally shifts brightness, stamps a text or image watermark, and saves at the
 * requested JPEG quality. The settings object is changed along the way, so the URL carries the
 * fitted width and height.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using CommunityServer;
using Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Components
{
	public class ImageHandling
	{
		/// <summary>
		/// Starts from the box height and derives the width from the source ratio; if that width
		/// overflows the box, it pins the width and derives the height instead. Example: source 600
		/// high by 1200 wide in a 400x300 box gives width 300*2=600, which is over 400, so the
		/// result is width 400 and height 400*0.5=200.
		/// </summary>
		public static void GetMaintainedRatio(int currentHeight, int currentWidth, GalleryImageSettings settings)
		{
			if(settings.MaintainRatio)
			{
				// A zero source side would divide by zero, so settings are left untouched and the
				// no-upscale clamp below is skipped too.
				if(currentHeight==0 || currentWidth==0)
				{
					return;
				}

				double HW;
				double WH;
				int tempHeight, tempWidth;

				HW = (double)currentHeight / (double)currentWidth;
				WH = (double)currentWidth / (double)currentHeight;
				
				tempHeight = settings.Height;
				tempWidth = settings.Width;

				settings.Height = tempHeight;
				if(WH > 0)
				{
					settings.Width = Convert.ToInt32(settings.Height * WH);
				}
				if( settings.Width > tempWidth ) 
				{
					settings.Width = tempWidth;
					settings.Height = Convert.ToInt32(settings.Width * HW);
				}
			}

			// Without UpScale, if either fitted side exceeds the source, the source size is used
			// unchanged and flagged as OriginalSize.
			if(!settings.UpScale)
			{
				if(settings.Height > currentHeight || settings.Width > currentWidth)
				{
					settings.Height = currentHeight;
					settings.Width = currentWidth;
					settings.OriginalSize = true;
				}
			}
		}

		public static void GetMaintainedRatio(GalleryPost galleryPost, GalleryImageSettings settings)
		{
			// Missing dimensions are read from the stored bytes and written back onto the post's
			// attachment object. If the header check fails, settings are not fitted at all.
			if(galleryPost.Attachment.Height == 0 || galleryPost.Attachment.Width == 0) 
			{
				PostAttachment attachment = CommonDataProvider.Instance().GetPostAttachment(galleryPost.PostID,false);

				ImageInfo ii = new ImageInfo(attachment.Content);
                if (ii.Check())
                {
                    galleryPost.Attachment.Height = ii.Height;
                    galleryPost.Attachment.Width = ii.Width;
                    galleryPost.Attachment.Length = attachment.Content.Length;
                }
				else
				{
					return;
				}
			}
			GetMaintainedRatio(galleryPost.Attachment.Height, galleryPost.Attachment.Width, settings);
		}

		public static void ScalePicture(GalleryPost galleryPost, GalleryImageSettings settings)
		{
			if( galleryPost.IsPicture )
			{
				// Fitting runs first so GetLocalFileName and the renderer both receive the final
				// dimensions.
				GetMaintainedRatio(galleryPost, settings);
				string filename = GalleryConfiguration.Instance().CacheSettings.GetLocalFileName(galleryPost, settings);
				ScalePicture(filename, galleryPost, settings);
			}
		}

		public static void ScalePicture(string filename, GalleryPost galleryPost, GalleryImageSettings settings)
		{
			// An existing file counts as already rendered; nothing is decoded or rewritten.
			if( File.Exists(filename) == false )
			{
				PostAttachment pictureData = GalleryPosts.GetPictureData(galleryPost);
				// Empty or missing content produces no file.
				if( pictureData.Content == null || pictureData.Content.Length == 0 )
					return;
				
				ScalePicture( filename, galleryPost.Gallery, pictureData, settings );
			}
		}

		public static void ScalePicture(string filename, Gallery gallery, PostAttachment pictureData, GalleryImageSettings settings)
		{
			// Any failure while decoding or drawing is swallowed, so the caller simply ends up
			// with no cache file.
			try
			{
				Image imageTemp = System.Drawing.Image.FromStream(pictureData.Content, true); 

				Graphics g;
				// The canvas is exactly the fitted size, and the source is stretched to fill it.
				Bitmap newBitmap = new Bitmap(settings.Width, settings.Height);
				g = Graphics.FromImage(newBitmap);

				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				
				// White shows through wherever the source has transparent pixels.
				g.Clear(System.Drawing.Color.White);

				if( settings.Brightness != -1 ) 
				{	
					// Maps 0..100 onto -0.5..+0.5, added to each RGB channel through the matrix's
					// translation row. For example, 50 gives 0 (no change), 80 gives +0.3 and 0
					// gives -0.5.
					float brightness = (settings.Brightness - 50) / 100.0f;
					ImageAttributes attributes = new ImageAttributes();
					float[][] ptsArray ={new float[] {1, 0, 0, 0, 0},
											new float[] {0, 1, 0, 0, 0},
											new float[] {0, 0, 1, 0, 0},
											new float[] {0, 0, 0, 1, 0},
											new float[] {brightness, brightness, brightness, 0, 1}};
					ColorMatrix clrMatrix = new ColorMatrix(ptsArray);
					attributes.SetColorMatrix(clrMatrix);
					
					// The image is scaled onto a temporary bitmap first, then copied through the
					// attributes, so the brightness shift applies to the scaled pixels.
					Bitmap tempmap = new Bitmap(settings.Width, settings.Height);
					Graphics tempgraph = Graphics.FromImage(tempmap);

					tempgraph.InterpolationMode = InterpolationMode.HighQualityBicubic;

					tempgraph.DrawImage(imageTemp, 0, 0, settings.Width, settings.Height);
					
					g.DrawImage(tempmap, new Rectangle(0, 0, tempmap.Width, tempmap.Height), 0, 0, tempmap.Width, tempmap.Height, GraphicsUnit.Pixel, attributes);
					
					tempgraph.Dispose();
					tempmap.Dispose();
				}
				else
				{
					g.DrawImage(imageTemp, 0, 0, settings.Width, settings.Height);
				}

				if( gallery != null && gallery.WatermarkType != WatermarkType.None )
				{
					// A watermark is added when either side exceeds the gallery minimum. For
					// example, with minimums of 200x200, a 150x250 result qualifies because 250 >
					// 200.
					if(gallery.WatermarkMinWidth < settings.Width
						|| gallery.WatermarkMinHeight < settings.Height)
					{

						// Every watermark type other than Text, and not None, is drawn as an
						// image.
						if(gallery.WatermarkType == WatermarkType.Text)
						{
							addWatermarkText(ref g, settings, gallery.WatermarkText, gallery.WatermarkPosition);
						}	
						else
						{
							addWatermarkImage(ref g, settings, gallery.SectionID, gallery.WatermarkPosition);
						}
					}
				}

				ImageCodecInfo myImageCodecInfo;

				myImageCodecInfo = GetEncoderInfo("image/jpeg");

				EncoderParameters myEncoderParameters = new EncoderParameters(1);
				myEncoderParameters = new EncoderParameters(1);

				myEncoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, settings.Quality);
				
				try
				{
					// A save failure is logged and the method still goes on to dispose the drawing
					// objects.
					newBitmap.Save(filename, myImageCodecInfo, myEncoderParameters);
				}
				catch
				{
					CSException cseleda = new CSException(CSExceptionType.UnknownError, "Permission to save cache file denied (" + filename + ")");
					cseleda.Log();
				}

				newBitmap.Dispose();
				g.Dispose();
				myEncoderParameters.Dispose();

				imageTemp.Dispose();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Scans the installed encoders for an exact MIME type match and returns null when none
		/// matches.
		/// </summary>
		public static ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();
			foreach(ImageCodecInfo myECI in encoders)
			{
				if(myECI.MimeType == mimeType)
				{
					return myECI;
				}
			}
			return null;
		}

		public static void addWatermarkText(ref Graphics picture, GalleryImageSettings settings, string Text, WatermarkPosition position)
		{
			string addText = Text;
			
			// Text that is empty or only spaces draws nothing.
			if(addText.TrimEnd(' ').Length == 0)
			{
				return;
			}

            // Tries fonts from 16 down to 4 points and keeps the first one narrower than the
            // image. If none fits, the 4-point font is still used.
            int[] sizes = new int[] { 16, 14, 12, 10, 8, 6, 4 };
			Font font = null;
			SizeF foundSize = new SizeF();
			for(int i=0; i<sizes.Length; ++i)
			{
				font = new Font("arial",sizes[i],FontStyle.Bold);
				foundSize = picture.MeasureString(Text, font);
				if((ushort)foundSize.Width < (ushort)settings.Width)
				{
					break;
				}
			}

			float xpos=0, ypos=0;
			// Because the text is centre-aligned, xpos is the text's centre; hence the half-width
			// offsets from the 1% margins. Example: width 400, text 100 wide, TOP_LEFT gives xpos
			// 4+50=54, so the text spans 4..104.
			switch( position )
			{
				case CommunityServer.Galleries.Components.WatermarkPosition.TOP_LEFT:
					xpos = (float)(settings.Width * 0.01) + foundSize.Width/2;
					ypos = (float)(settings.Height * 0.01);					
					break;
				case WatermarkPosition.TOP_RIGHT:
					xpos = (float)(settings.Width * 0.99) - foundSize.Width/2;
					ypos=(float)(settings.Height * 0.01);					
					break;
				case WatermarkPosition.BOTTOM_RIGHT:
					xpos = (float)(settings.Width * 0.99) - foundSize.Width/2;
					ypos= (float)(settings.Height * 0.99) - foundSize.Height;
					break;
				case WatermarkPosition.BOTTOM_LEFT:
					xpos = (float)(settings.Width * 0.01) + foundSize.Width/2;
					ypos= (float)(settings.Height * 0.99) - foundSize.Height;
					break;
				case WatermarkPosition.MIDDLE:
					xpos= settings.Width/2f;
					ypos= (settings.Height) / 2f - foundSize.Height/2;
					break;
			}

			StringFormat myStringFormat = new StringFormat();
			myStringFormat.Alignment = StringAlignment.Center;
			
			// A dark copy offset by one pixel is drawn under the white text as a shadow, both at
			// alpha 153 of 255.
			SolidBrush myBrush = new SolidBrush(Color.FromArgb(153, 0, 0, 0));
			picture.DrawString(Text,
				font,
				myBrush,
				xpos +1,
				ypos + 1,
				myStringFormat);
			
			SolidBrush myOtherBrush = new SolidBrush(Color.FromArgb(153, 255, 255, 255));
			picture.DrawString(Text,
				font,
				myOtherBrush,
				xpos,
				ypos,
				myStringFormat);

			myBrush.Dispose();
			myOtherBrush.Dispose();
		}

		public static void addWatermarkImage(ref Graphics picture, GalleryImageSettings settings, int galleryID, WatermarkPosition position)
		{	
			// Each gallery ID has its own watermark file; when it is missing, no watermark is
			// drawn.
			string WatermarkPath = GalleryConfiguration.Instance().CacheSettings.GetLocalWatermarkFileName(galleryID);
			if( !File.Exists(WatermarkPath) )
			{
				return;
			}

			Image overlayImage;
			overlayImage = new Bitmap(WatermarkPath);		
		
			// Pure green pixels in the overlay are remapped to fully transparent.
			ColorMap colorMap = new ColorMap();

			colorMap.OldColor = Color.FromArgb(255, 0, 255, 0);
			colorMap.NewColor = Color.FromArgb(0, 0, 0, 0);

			ColorMap[] remapTable=new ColorMap[]{colorMap};

			ImageAttributes attributes = new ImageAttributes();
			attributes.SetRemapTable(remapTable, ColorAdjustType.Bitmap);

			// Scales the overlay's alpha to 0.3, so it is drawn at 30% opacity.
			float[][] ptsArray ={new float[] {1, 0, 0, 0, 0},
									new float[] {0, 1, 0, 0, 0},
									new float[] {0, 0, 1, 0, 0},
									new float[] {0, 0, 0, 0.3f, 0},
									new float[] {0, 0, 0, 0, 1}};

			ColorMatrix clrMatrix = new ColorMatrix(ptsArray);
			attributes.SetColorMatrix(clrMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

			int x=0;
			int y=0;

			// Corners keep a 10-pixel margin. Example: a 400-wide image with a 100-wide overlay at
			// TOP_RIGHT gives x=290.
			switch( position )
			{
				case WatermarkPosition.TOP_LEFT:
					x=10;
					y=10;
					break;
				
				case WatermarkPosition.TOP_RIGHT:
					x=settings.Width - overlayImage.Width - 10;
					y=10;
					break;

				case WatermarkPosition.BOTTOM_RIGHT:
					x=settings.Width - overlayImage.Width - 10;
					y=settings.Height - overlayImage.Height - 10 ;
					break;
				

				case WatermarkPosition.BOTTOM_LEFT:
					x=10;
					y=settings.Height - overlayImage.Height - 10;
					break;

				case WatermarkPosition.MIDDLE:
					x=settings.Width/2 - overlayImage.Width/2;
					y=settings.Height/2 - overlayImage.Height/2;
					break;
			}

			picture.DrawImage(overlayImage,new Rectangle(x,y,overlayImage.Width,overlayImage.Height),0,0,overlayImage.Width,overlayImage.Height,GraphicsUnit.Pixel,attributes);

			overlayImage.Dispose();
			attributes.Dispose();
		}

		/// <summary>
		/// Returns an empty string for non-pictures or on any exception. The URL uses the fitted
		/// size, which is why ScalePicture runs before it is built.
		/// </summary>
		public static string GetPictureUrl(GalleryPost galleryPost, GalleryImageSettings settings)
		{
			try
			{
				if( galleryPost.IsPicture )
				{
					ScalePicture(galleryPost, settings);
					if( settings.GalleryImageType == GalleryImageType.Other )
					{
						// Type Other builds the URL from the gallery's application key and the
						// post ID; other types build it from the post and image type.
						return GalleryUrls.Instance().PictureUrl(((Gallery)galleryPost.Section).ApplicationKey, galleryPost.PostID, settings.Width, settings.Height);
					}
					else
					{
						return GalleryUrls.Instance().PictureUrl(galleryPost, settings.GalleryImageType, settings.Width, settings.Height);
					}	
				}
			}
			catch
			{
			}
			return "";
		}
	}
}
