using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Base of the forum modules that change a post's formatted body (and other text) before the post
	/// is saved: forum posts being created or updated are handed to Format.
	/// </summary>
	public abstract class BaseForumFormattedBodyModule : ICSModule
	{
		protected abstract void Format(ForumPost post);

		public virtual void Init(CSApplication csa, XmlNode node)
		{
			csa.PrePostUpdate += new CSPostEventHandler(csa_PrePostUpdate);
		}

		void csa_PrePostUpdate(IContent content, CSPostEventArgs e)
		{
			if (e.ApplicationType == ApplicationType.Forum && (e.State == ObjectState.Create || e.State == ObjectState.Update))
			{
				ForumPost post = content as ForumPost;
				if (post != null)
					Format(post);
			}
		}
	}
}
