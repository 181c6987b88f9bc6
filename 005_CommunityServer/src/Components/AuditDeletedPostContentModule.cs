using System;
using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// Module used to save backup of deleted post content.
	/// </summary>
	public class AuditDeletedPostContentModule : ICSModule
	{

        public AuditDeletedPostContentModule()
		{
		}
        
		#region ICSModule Members

		public void Init(CSApplication csa, System.Xml.XmlNode node)
		{
            csa.PrePostUpdate += new CSPostEventHandler(csa_PrePostUpdate);
		}
		#endregion

        private void csa_PrePostUpdate(IContent content, CSPostEventArgs e)
        {
            // Only deletions are audited. Other updates pass through this handler untouched.
            if (e.State == ObjectState.Delete)
            {
                Post post = content as Post;
                if (post != null)
                {
                    // Copy updated row to audit table
                    try
                    {
                        // Any failure here is swallowed so that a broken audit never stops the
                        // delete itself.
                        CommonDataProvider.Instance().AuditDeletedPostContent(post);
                    }
                    catch (Exception)
                    {
                        // Don't crash the site if auditing fails
                    }
                }
            }
        }
	}
}
