/*
 * Displays a Post, found through the page context unless set. GetPropertyValue turns a few
 * property names into formatted values. GetHyperLink can link to the post's view URL, built by the
 * application registered for the post's type.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Components;

namespace CommunityServer.Controls
{
	public class PostData : ObjectDataBase
	{
		private Post _post;

		protected override HyperLink GetHyperLink()
		{
			HyperLink hyperLink = null;
			// With LinkTo left at Nothing, the DataSource lookup is skipped entirely.
			if (LinkTo != PostLinkTo.Nothing)
			{
				Post post = DataSource as Post;
				if (post != null)
				{
					switch (LinkTo)
					{
						case PostLinkTo.ViewPost:
							hyperLink = new HyperLink();
							// The URL comes from the application registered for
							// post.ApplicationType; the cast throws if that application is not an
							// ILegacyApplication.
							hyperLink.NavigateUrl = ((ILegacyApplication)ApplicationSet.Applications[post.ApplicationType]).Url(post);
							break;
					}
				}
			}

			return hyperLink;
		}


		/// <summary>
		/// Gets/Sets the datasource the control will use for data binding
		/// </summary>
		[Browsable(false)]
		public override object DataSource
		{
			get
			{
				if (_post == null)
				{
					// Cached after the first lookup; a null result is looked up again on the next
					// read.
					_post = CSControlUtility.Instance().GetCurrentPost(this);
				}

				return _post;
			}
			set
			{
				// A null value fails the is-check too, so DataSource cannot be cleared through
				// this setter.
				if (value is Post)
				{
					_post = value as Post;
				}
				else
				{
					throw new System.InvalidCastException("DataSource must be a valid Post object");
				}
			}
		}

		protected override object GetPropertyValue(string property)
		{
			if (!string.IsNullOrEmpty(property) && DataSource != null)
			{
				Post post = DataSource as Post;

				// Names are matched case-insensitively, so "Body" and "FormattedBody" both return
				// the body rendered for the Edit target.
				switch (property.ToLower())
				{
					case "formattedbody":
					case "body":
						return post.RenderedBody(PostTarget.Edit);
					case "points":
						return Formatter.PostPoints(post, false);
					case "userhostaddress":
						return Formatter.PostIPAddress(post, false);
				}

			}
			// Any other name, an empty name or a missing post falls through to the base lookup.
			return base.GetPropertyValue(property);
		}

		/// <summary>
		/// Gets or sets the target the post links to
		/// </summary>
		[Browsable(false)]
		public PostLinkTo LinkTo
		{
			get { return (PostLinkTo)(ViewState["LinkTo"] ?? PostLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
