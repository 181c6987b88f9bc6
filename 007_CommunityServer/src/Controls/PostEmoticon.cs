/*
 * Renders the emoticon markup for a post's EmoticonID. The post comes from the page context unless
 * DataSource is set, and the control turns AutomatedVisible off when there is no post or no
 * markup.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class PostEmoticon : WrappedContentBase
	{
		private Post _post;

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			Post p = this.DataSource as Post;

			if (p == null)
			{
				// With no post there is nothing to draw, so the control is marked not visible
				// instead.
				this.AutomatedVisible = false;
				return;
			}

			string html = Formatter.GetEmotionMarkup(p.EmoticonID);

			// An emoticon ID for which the formatter returns no markup also hides the control.
			if (string.IsNullOrEmpty(html))
			{
				this.AutomatedVisible = false;
				return;
			}

			control.Controls.Add(new LiteralControl(html));
		}

		public override object DataSource
		{
			get
			{
				if(_post == null)
				{
					_post = CSControlUtility.Instance().GetCurrentPost(this);
				}

				return _post;
			}
			set
			{
				if (value is Post)
				{
					_post = value as Post;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Post object");
				}
			}
		}
	}
}
