/*
 * Site module that answers requests from banned IP addresses with an empty 403 response. Init uses
 * the deny attribute to choose when the check runs, and each check parses the client address and
 * asks IPBanning whether it is banned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Xml;
using CommunityServer.Components;
using System.Net;

namespace CommunityServer.IPBanning.Components
{
	/// <summary>
	/// Creates a module that can ban IP addresses from the site.
	/// </summary>
	public class IPBanningModule: ICSModule
	{
    /// <summary>
    /// Constructor.
    /// </summary>
    public IPBanningModule()
    {
    }

    #region ICSModule Members

    /// <summary>
    /// Initializes the module.
    /// </summary>
    public void Init(CSApplication csa, XmlNode node)
    {
			// Registers nothing unless the component is licensed or the site runs locally.
			if(!Valbeto.Registration.Licensing.CommunityServer.IsComponentEnabled("IPBanning") && !Valbeto.Registration.Licensing.CommunityServer.IsLocal)
				return;

      XmlAttribute a = node.Attributes["deny"];
      // deny="post", in any letter case, checks only when a post is authorized; any other value,
      // or no attribute, checks once the user is known.
      if(a != null && a.Value.ToLower() == "post")
      {
        csa.AuthorizePost += new CSUserEventHandler(csa_AuthorizePost);
      }
      else
      {
        csa.UserKnown += new CSUserEventHandler(csa_UserKnown);
      }
    }

    private void csa_AuthorizePost(User user, CSEventArgs e)
    {
      Validate();
    }

    private void csa_UserKnown(User user, CSEventArgs e)
    {
      Validate();
    }

		private void Validate()
		{
			HttpContext context = HttpContext.Current;
			if(context != null)
			{
				IPAddress ipAddress = null;
				try
				{
					// An unparseable client address leaves ipAddress null, so that request passes
					// unchecked.
					ipAddress = IPAddress.Parse(context.Request.UserHostAddress);
				}
				catch
				{
					// invalid IP format
				}
				if(ipAddress != null && IPBanning.Instance().IsBanned(ipAddress))
				{
					context.Response.StatusCode = 403;
					context.Response.SuppressContent = true;
					// After setting 403 and dropping the body, ending the response stops further
					// page output.
					context.Response.End();
				}
			}
		}

		#endregion
	}
}
