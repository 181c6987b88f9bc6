using System.Windows.Forms;

namespace CommunityServer.Upgrader
{
	/// <summary>
	/// One progress report of the upgrade worker: the bar's value and the step's picture with the
	/// image (arrow, tick, cross) to show in it.
	/// </summary>
	public class ProgressInfo
	{
		public ProgressInfo(int step, PictureBox pictureBox, string imagePath)
		{
			Step = step;
			PictureBox = pictureBox;
			ImagePath = imagePath;
		}

		public int Step { get; private set; }
		public PictureBox PictureBox { get; private set; }
		public string ImagePath { get; private set; }
	}
}
