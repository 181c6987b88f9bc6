/*
 * User data control that reads display values from a user's profile rather than from the user
 * object, with special handling for signature, bio and gender.
 */
using CommunityServer.Components;
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using CommunityServer.Controls;


namespace CommunityServer.Controls
{
    public class UserProfileData : UserData
	{
		protected override object GetPropertyValue(string property)
		{
            // Non-user data sources and empty property names yield an empty string.
            if (DataSource is User && !string.IsNullOrEmpty(property))
            {
                User user = (User)DataSource;

                // Names match case-insensitively, so "Signature" and "SIGNATUREFORMATTED" both
                // take the signature branch.
                switch (property.ToLower())
                {
                    case "signature":
                    case "signatureformatted":
                        CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
                        // The signature renders only when the site allows and enables signatures
                        // and the current user has them enabled; otherwise it is empty.
                        if (csContext.SiteSettings.AllowUserSignatures && csContext.SiteSettings.EnableUserSignatures && csContext.User.EnableUserSignatures)
                        {
                            return new CommunityServer.Components.GenericContent(user.Profile.SignatureFormatted).RenderedBody(CommunityServer.Components.PostTarget.LinksEmotionsHTML);
                        }
                        return string.Empty;
                    case "bio":
                        GenericContent userBio = new GenericContent(user.Profile.Bio);
                        return userBio.RenderedBody(PostTarget.LinksEmotionsHTML);
                    case "gender":
                        CSContext csContext1 = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
                        if(csContext1.SiteSettings.AllowGender)
                            return ResourceManager.GetString(user.Profile.Gender.ToString());
                        return string.Empty;
                }

                // Any other name is read from the profile object by property name.
                return DataBinder.GetPropertyValue(user.Profile, property);
            }

			return string.Empty;
		}

		protected override string GetExtendedAttributeValue(string extendedAttribute)
		{
			throw new InvalidCastException("CommunityServer.Components.Profile does not support extended attributes.");
		}
	}
}
