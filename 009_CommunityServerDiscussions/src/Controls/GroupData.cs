using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Provides a displayable presentation of all possible Group content 
	/// </summary>
	public class GroupData : ObjectDataBase
    {
        Group _dataSource = null;

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                {
                    _dataSource = ForumControlUtility.Instance().GetCurrentGroup(this);
                }
                return _dataSource;
            }
            set
            {
                if (value is Group)
                {
                    Group group = value as Group;
                    // Only groups with the Forum application type are accepted. Any other type
                    // throws.
                    if (group.ApplicationType == ApplicationType.Forum)
                    {
                        _dataSource = group;
                    }
                    else
                    {
                        throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of Forum");
                    }
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Group object");
                }
            }
        }

		/// <summary>
		/// Gets a HyperLink rendering version of the Html to be displayed/rendered.
		/// </summary>
		/// <returns>Link to display subject</returns>
		protected override HyperLink GetHyperLink()
		{
            HyperLink hyperLink = null;
            // A null result means no link is rendered. This happens for Nothing, for a link type
            // not handled below, and when there is no group.
            if (LinkTo != GroupLinkTo.Nothing)
            {
                Group group = DataSource as Group;
                if (group != null)
                {
                    switch (LinkTo)
                    {
                        case GroupLinkTo.GroupHome:
                            hyperLink = new HyperLink();
                            hyperLink.NavigateUrl = SiteUrls.Instance().ForumGroup(group.GroupID);
                            break;
                    }
                }
            }
            return hyperLink;
        }

        /// <summary>
        /// Gets or sets the post property on which the HyperLink is based.
        /// </summary>
        public GroupLinkTo LinkTo
		{
			get
			{
				object linkTo = ViewState["LinkTo"];
				// An unset ViewState entry defaults to Nothing, so no link is produced.
				return linkTo == null ? GroupLinkTo.Nothing : (GroupLinkTo)linkTo;
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}
	}
}
