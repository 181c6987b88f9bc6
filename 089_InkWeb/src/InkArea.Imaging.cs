using System.Drawing;

using Microsoft.Ink;

namespace InkWeb
{
	/// <summary>
	/// InkArea's ink-to-picture steps: clipping ink to the writing area and drawing ink over a
	/// picture.
	/// </summary>
	public partial class InkArea
	{
		/// <summary>
		/// Clips the ink to a rectangle of the input area given in pixels, and returns it. An empty
		/// rectangle means no clipping.
		/// </summary>
		private Ink _ClipInkToRectangle(Ink ink, Rectangle clipRectangle)
		{
			if (clipRectangle.Width <= 0 || clipRectangle.Height <= 0)
			{
				return ink;
			}
			Renderer _MyRenderer = new Renderer();
			Point _topLeft = clipRectangle.Location;
			Point _bottomRight = new Point(clipRectangle.Right, clipRectangle.Bottom);
			using (Graphics _MyGraphics = _inputArea.CreateGraphics())
			{
				_MyRenderer.PixelToInkSpace(_MyGraphics, ref _topLeft);
				_MyRenderer.PixelToInkSpace(_MyGraphics, ref _bottomRight);
			}
			ink.Clip(Rectangle.FromLTRB(_topLeft.X, _topLeft.Y, _bottomRight.X, _bottomRight.Y));
			return ink;
		}

		/// <summary>
		/// Draws the ink over the picture where it lies on the input area. Without a picture the
		/// ink is drawn on the input area's size in the back colour. With copyImage the given
		/// picture is left as it is and the ink goes on a copy.
		/// </summary>
		private System.Drawing.Image _CombineInkAndImage(Ink ink, System.Drawing.Image image, bool copyImage)
		{
			System.Drawing.Image _outImage;
			if (image == null)
			{
				_outImage = new Bitmap(_inputArea.Width, _inputArea.Height);
				using (Graphics _MyGraphics = Graphics.FromImage(_outImage))
				{
					_MyGraphics.Clear(this.BackColor);
				}
			}
			else if (copyImage)
			{
				_outImage = new Bitmap(image);
			}
			else
			{
				_outImage = image;
			}
			using (Graphics _MyGraphics = Graphics.FromImage(_outImage))
			{
				new Renderer().Draw(_MyGraphics, ink.Strokes);
			}
			return _outImage;
		}
	}
}
