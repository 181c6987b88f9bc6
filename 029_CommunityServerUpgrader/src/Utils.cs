using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace CommunityServer.Upgrader
{
	/// <summary>
	/// The upgrader's embedded resources (Scripts/*.sql, Images/*.png), by manifest name such as
	/// "CommunityServer.Upgrader.Scripts.GetDuplicateGroupsAndSections.sql".
	/// </summary>
	public static class Utils
	{
		private static Stream GetEmbeddedStream(string name)
		{
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
			if (stream == null)
				throw new FileNotFoundException("The upgrader holds no embedded resource " + name, name);
			return stream;
		}

		public static string GetEmbeddedFileContents(string name)
		{
			using (StreamReader reader = new StreamReader(GetEmbeddedStream(name)))
				return reader.ReadToEnd();
		}

		public static Image GetEmbeddedImage(string name)
		{
			// A copy: an image read from a stream needs the stream for its whole life.
			using (Stream stream = GetEmbeddedStream(name))
			using (Image image = Image.FromStream(stream))
				return new Bitmap(image);
		}
	}
}
