/*
 * Shows a menu link only when ReaderConfiguration.ValidateUser accepts the current request's user.
 * The link passed in is not examined.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Reader;
using CommunityServer.Reader.Components;

namespace CommunityServer.Reader.Controls
{
	public class ReaderMenuValidator : IMenuItemValidation
	{
    public ReaderMenuValidator()
		{
		 
		}

    #region IMenuItemValidation Members

    public bool IsValid(CSLink link)
    {
      return ReaderConfiguration.ValidateUser(CSContext.Current.User);
    }

    #endregion

	}
}
