using System;
using System.Collections.Generic;
using CommunityServer.Components;
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Lists the OpenIDs linked to the current user.
	/// </summary>
	public class OpenIdList : PreTemplatedListBase
	{
		/// <summary>
		/// Initializes an OpenIdList
		/// </summary>
		public OpenIdList()
		{
		}

		#region Default Rendering

		/// <summary>
		/// Binds the actual item content based on default views
		/// </summary>
		/// <param name="listItem"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultItemContent(PreTemplatedListBase.ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			OpenId openId = dataItemContainer.DataItem as OpenId;
			if (openId != null)
			{
				OpenIdData openIdData = new OpenIdData();
				openIdData.DataSource = openId;
				openIdData.Text = openId.Url;
				listItem.Controls.Add(openIdData);
			}
		}

		#endregion

		#region WebControl

		/// <summary>
		/// Binds the list
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();

            // Figure out if we should disable this user
            User user = CSControlUtility.Instance().GetCurrentUser(this);
            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

            // The list is shown only to a signed-in user viewing their own profile.
            if (user == null || context.User.IsAnonymous || context.User.UserID != user.UserID)
            {
                this.AutomatedVisible = false;
            }
		}

		/// <summary>
		/// Marks the list as requiring databinding
		/// </summary>
		public override void FlagForDataBinding()
		{
			// Clearing the source makes the next read fetch the OpenIDs again.
			DataSource = null;
			base.FlagForDataBinding();
		}

		#endregion

		private List<OpenId> _openIds = null;

        /// <summary>
        /// Gets or sets the DataSource for this list
        /// </summary>
		public override object DataSource
		{
			get
			{
                if (_openIds == null)
                {
                    CSContext ctx = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
                    // Always loaded for the signed-in user, not for the profile's user; DataBind
                    // hides the list when the two differ.
                    _openIds = OpenIds.GetOpenIds(ctx.User);
                }

                return _openIds;
			}
			set
			{
                if (value is List<OpenId>)
                {
                    _openIds = value as List<OpenId>;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();                    
                }
                else if (value == null)
                {
                    _openIds = null;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();          
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid List<OpenId> object");
                }
            }
		}
	}
}
