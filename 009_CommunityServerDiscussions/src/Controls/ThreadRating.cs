/*
 * Star-rating control for a forum thread. The thread comes from the DataSource setter or, if none
 * was set, from the current page context. The details script and the details flag are kept in view
 * state. The control hides itself whenever the site uses a section rating type other than None.
 */
using System;
using System.Web.UI;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Configuration;

using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls {
	public class ThreadRating : RateableContentStarRatingBase {
		private Thread _thread;
		public override object DataSource {
			get {
				// Resolved on first read and cached, so later reads return the same thread.
				if (_thread == null)
					_thread = (Thread) ForumControlUtility.Instance().GetCurrentThread(this);
				return _thread;
			}
			set {
				// Only Thread instances are accepted; null also fails the is test and throws.
				if (value is Thread)
					_thread = value as Thread;
				else
					throw new InvalidCastException("DataSource must be a valid Thread object");
			}
		}
		protected override string GetViewDetailsScript() {
			return this.ViewDetailsScript;
		}
		protected override bool GetEnableDetails() {
			return this.EnableDetails;
		}
		public virtual string ViewDetailsScript {
			get {
				string s = (string) ViewState["ViewDetailsScript"];
				return s != null ? s : string.Empty;
			}
			set {
				ViewState["ViewDetailsScript"] = value;
			}
		}
		public virtual bool EnableDetails {
			get {
				// A missing view state entry reads as false.
				return (bool) (ViewState["EnableDetails"] ?? false);
			}
			set {
				ViewState["EnableDetails"] = value;
			}
		}
		public override bool Visible {
			get {
				// Any section rating type other than None hides the control, whatever its own
				// Visible setting is.
				if (ForumControlUtility.Instance().GetCurrentCSContext(this.Page).SiteSettings.SectionRatingType != SectionRatingType.None)
					return false;

				return base.Visible;
			}
			set {
				base.Visible = value;
			}
		}
	}
} // CommunityServer.Discussions.Controls
