/*
 * Form control that saves the chosen ViewType to a media gallery cookie when its submit button is
 * clicked, then runs any success actions. The cookie is scoped to the current gallery, or else the
 * current group, or else set without a scope. AttachChildControls must find the button named by
 * SubmitButtonId before clicks can be handled.
 */
using System;
using System.ComponentModel;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using System.Web.UI;

namespace CommunityServer.MediaGalleries.Controls 
{
	public class SetUserMediaGalleryViewTypeForm : WrappedFormBase
	{
		private IButton SubmitButton;

		/// <summary>
		/// Defines the view type to set for the user's preferred view type.
		/// </summary>
		public string ViewType
		{
			// Returns an empty string, not null, when no view type has been set.
			get { return (string)ViewState["ViewType"] ?? string.Empty; }
			set { ViewState["ViewType"] = value; }
		}

		/// <summary>
		/// Specifies the Id of a child IButton control that exists in the forms naming container that will submit the form.
		/// </summary>
		public string SubmitButtonId
		{
			get { return (string)ViewState["ButtonId"] ?? string.Empty; }
			set { ViewState["ButtonId"] = value; }
		}
		
		private Actions _successActions = null;

		/// <summary>
		/// Defines the actions to take when the view type is successfully changed
		/// </summary>
		[Browsable(false)]
		[Description("Defines the actions to take when the view type is successfully changed")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue((string)(null))]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			set 
			{
				// Removing the old Actions control before adding the new one keeps a replaced
				// SuccessActions out of the child controls.
				if(_successActions != null)
				{
					this.Controls.Remove(_successActions);
				}
			
				_successActions = value;
			
				if(_successActions != null)
				{
					this.Controls.Add(_successActions);
				}
			}
		}
	
		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
				Controls.Add(SuccessActions);

			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{
			SubmitButton = CSControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
			// Without a matching IButton the form has no way to submit, so setup throws here
			// instead.
			if (SubmitButton == null)
				throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a SetUserMediaViewTypeForm");

			SubmitButton.Click += new EventHandler(SubmitButton_Click);
		}

		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// Stops without saving when a validating button's page validation fails, or when the
			// form's own IsValid check fails.
			if ((SubmitButton.CausesValidation && !this.Page.IsValid) || !IsValid())
				return;

			IPageContext pageContext = MediaGalleryControlUtility.Instance().GetPageContext(this.Page);

			MediaGalleryCookie cookie = new MediaGalleryCookie();
			MediaGallery mediaGallery = pageContext.GetCurrent<MediaGallery>();
			// A current gallery takes priority over a current group. With neither, the view type
			// is saved without a gallery or group.
			if (mediaGallery is not null)
			{
				cookie.SetMediaGalleryViewType(ViewType, mediaGallery);
			}
			else
			{
				Group group = pageContext.GetCurrent<Group>();
				if (group is not null)
				{
					cookie.SetMediaGalleryViewType(ViewType, group);
				}
				else
				{
					cookie.SetMediaGalleryViewType(ViewType);	
				}
			}

			// success actions
			if (SuccessActions is not null) 
			{
				SuccessActions.Execute(this, DataSource);
			}
		}
	}
}
