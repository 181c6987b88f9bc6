using System;
using System.IO;
using System.Xml.Serialization;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// One remote blog that a weblog cross-posts to through its MetaWeblog API (CrossPostingProxy):
	/// the endpoint, the blog id (AppKey), the account and a message appended to the post. A blog
	/// keeps its list serialized as XML in an extended attribute (Weblog.CrossPostingSettings).
	/// </summary>
	[Serializable]
	public class RemoteMetaBlogSettings
	{
		public Guid ID;
		public string Url;
		public string AppKey;
		public string Username;
		public string Password;
		public string Message;

		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(RemoteMetaBlogSettings[]));

		public static string Serialize(RemoteMetaBlogSettings[] settings)
		{
			if (settings == null)
				return null;
			StringWriter writer = new StringWriter();
			serializer.Serialize(writer, settings);
			return writer.ToString();
		}

		public static RemoteMetaBlogSettings[] Deserialize(string xml)
		{
			if (string.IsNullOrEmpty(xml))
				return null;
			return (RemoteMetaBlogSettings[])serializer.Deserialize(new StringReader(xml));
		}
	}
}
