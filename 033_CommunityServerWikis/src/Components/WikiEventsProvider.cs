/*
 * Acts as the wiki event hub. Code elsewhere subscribes handlers to before and after add, update
 * and delete events for wikis, pages and page comments, and to render events for pages, comments
 * and revisions; the On methods raise them. All events keep their delegates in one
 * EventHandlerList keyed by a static object per event, so the keys are shared but each provider
 * instance has its own subscriptions. Lifecycle events pass the item and EventArgs.Empty to the
 * registered handlers, while render events seed a RenderEventArgs with the item's FormattedBody
 * and target and return its RenderedContent.
 */
using System;
using System.ComponentModel;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	public class WikiEventsProvider : IWikiEventsProvider
	{
		/// <summary>
		/// Identity-only key: its reference, not any value, selects this event's slot in _events.
		/// </summary>
		private static readonly object EventBeforeAddWiki = new object();
		public event WikiEventHandler BeforeAddWiki
		{
			add
			{
				// AddHandler combines with any handler already stored under this key, so several
				// subscribers run in the order they subscribed.
				_events.AddHandler(EventBeforeAddWiki, value);
			}
			remove
			{
				// Removing a handler that was never added leaves the stored delegate unchanged.
				_events.RemoveHandler(EventBeforeAddWiki, value);
			}
		}

		private static readonly object EventAfterAddWiki = new object();
		public event WikiEventHandler AfterAddWiki
		{
			add
			{
				_events.AddHandler(EventAfterAddWiki, value);
			}
			remove
			{
				_events.RemoveHandler(EventAfterAddWiki, value);
			}
		}

		private static readonly object EventBeforeUpdateWiki = new object();
		public event WikiEventHandler BeforeUpdateWiki
		{
			add
			{
				_events.AddHandler(EventBeforeUpdateWiki, value);
			}
			remove
			{
				_events.RemoveHandler(EventBeforeUpdateWiki, value);
			}
		}

		private static readonly object EventAfterUpdateWiki = new object();
		public event WikiEventHandler AfterUpdateWiki
		{
			add
			{
				_events.AddHandler(EventAfterUpdateWiki, value);
			}
			remove
			{
				_events.RemoveHandler(EventAfterUpdateWiki, value);
			}
		}

		private static readonly object EventBeforeDeleteWiki = new object();
		public event WikiEventHandler BeforeDeleteWiki
		{
			add
			{
				_events.AddHandler(EventBeforeDeleteWiki, value);
			}
			remove
			{
				_events.RemoveHandler(EventBeforeDeleteWiki, value);
			}
		}

		private static readonly object EventAfterDeleteWiki = new object();
		public event WikiEventHandler AfterDeleteWiki
		{
			add
			{
				_events.AddHandler(EventAfterDeleteWiki, value);
			}
			remove
			{
				_events.RemoveHandler(EventAfterDeleteWiki, value);
			}
		}

		/// <summary>
		/// The Wiki, Page and PageComment overloads share these names, so the argument's
		/// compile-time type decides which event is raised.
		/// </summary>
		public void OnBeforeAdd(Wiki wiki)
		{
			ExecuteWikiEvent(wiki, EventBeforeAddWiki);
		}

		public void OnAfterAdd(Wiki wiki)
		{
			ExecuteWikiEvent(wiki, EventAfterAddWiki);
		}

		public void OnBeforeUpdate(Wiki wiki)
		{
			ExecuteWikiEvent(wiki, EventBeforeUpdateWiki);
		}

		public void OnAfterUpdate(Wiki wiki)
		{
			ExecuteWikiEvent(wiki, EventAfterUpdateWiki);
		}

		public void OnBeforeDelete(Wiki wiki)
		{
			ExecuteWikiEvent(wiki, EventBeforeDeleteWiki);
		}

		public void OnAfterDelete(Wiki wiki)
		{
			ExecuteWikiEvent(wiki, EventAfterDeleteWiki);
		}

		/// <summary>
		/// The lookup yields null when nothing is subscribed, and then nothing runs. Handlers run
		/// synchronously on the caller's thread, so an exception from one stops the later ones and
		/// reaches the caller of the On method.
		/// </summary>
		private void ExecuteWikiEvent(Wiki wiki, object eventType)
		{
			WikiEventHandler eh = _events[eventType] as WikiEventHandler;
			if (eh != null)
				eh(wiki, EventArgs.Empty);
		}












		/// <summary>
		/// Page events follow the same pattern as the wiki events, using PageEventHandler
		/// delegates.
		/// </summary>
		private static readonly object EventBeforeAddPage = new object();
		public event PageEventHandler BeforeAddPage
		{
			add
			{
				_events.AddHandler(EventBeforeAddPage, value);
			}
			remove
			{
				_events.RemoveHandler(EventBeforeAddPage, value);
			}
		}

		private static readonly object EventAfterAddPage = new object();
		public event PageEventHandler AfterAddPage
		{
			add
			{
				_events.AddHandler(EventAfterAddPage, value);
			}
			remove
			{
				_events.RemoveHandler(EventAfterAddPage, value);
			}
		}

		private static readonly object EventBeforeUpdatePage = new object();
		public event PageEventHandler BeforeUpdatePage
		{
			add
			{
				_events.AddHandler(EventBeforeUpdatePage, value);
			}
			remove
			{
				_events.RemoveHandler(EventBeforeUpdatePage, value);
			}
		}

		private static readonly object EventAfterUpdatePage = new object();
		public event PageEventHandler AfterUpdatePage
		{
			add
			{
				_events.AddHandler(EventAfterUpdatePage, value);
			}
			remove
			{
				_events.RemoveHandler(EventAfterUpdatePage, value);
			}
		}

		private static readonly object EventBeforeDeletePage = new object();
		public event PageEventHandler BeforeDeletePage
		{
			add
			{
				_events.AddHandler(EventBeforeDeletePage, value);
			}
			remove
			{
				_events.RemoveHandler(EventBeforeDeletePage, value);
			}
		}

		private static readonly object EventAfterDeletePage = new object();
		public event PageEventHandler AfterDeletePage
		{
			add
			{
				_events.AddHandler(EventAfterDeletePage, value);
			}
			remove
			{
				_events.RemoveHandler(EventAfterDeletePage, value);
			}
		}

		/// <summary>
		/// Render handlers receive a RenderEventArgs rather than EventArgs.Empty, and OnRender
		/// reads that same object back afterwards.
		/// </summary>
		private static readonly object EventRenderPage = new object();
		public event PageRenderEventHandler RenderPage
		{
			add
			{
				_events.AddHandler(EventRenderPage, value);
			}
			remove
			{
				_events.RemoveHandler(EventRenderPage, value);
			}
		}

		public void OnBeforeAdd(Page page)
		{
			ExecutePageEvent(page, EventBeforeAddPage);
		}

		public void OnAfterAdd(Page page)
		{
			ExecutePageEvent(page, EventAfterAddPage);
		}

		public void OnBeforeUpdate(Page page)
		{
			ExecutePageEvent(page, EventBeforeUpdatePage);
		}

		public void OnAfterUpdate(Page page)
		{
			ExecutePageEvent(page, EventAfterUpdatePage);
		}

		public void OnBeforeDelete(Page page)
		{
			ExecutePageEvent(page, EventBeforeDeletePage);
		}

		public void OnAfterDelete(Page page)
		{
			ExecutePageEvent(page, EventAfterDeletePage);
		}

		public string OnRender(Page page, PostTarget target)
		{
			// The args start from FormattedBody, not the raw Body, so page must not be null. Every
			// subscribed render handler gets this single instance, and whatever RenderedContent
			// holds after they return is the result.
			RenderEventArgs e = new RenderEventArgs(page.FormattedBody, target);
			PageRenderEventHandler eh = _events[EventRenderPage] as PageRenderEventHandler;
			if (eh != null)
				eh(page, e);
			// With no subscriber this is whatever RenderEventArgs produced from the formatted body
			// and target.
			return e.RenderedContent;
		}

		private void ExecutePageEvent(Page page, object eventType)
		{
			PageEventHandler eh = _events[eventType] as PageEventHandler;
			if (eh != null)
				eh(page, EventArgs.Empty);
		}







		/// <summary>
		/// Comment events mirror the page events using PageCommentEventHandler.
		/// </summary>
		private static readonly object EventBeforeAddPageComment = new object();
		public event PageCommentEventHandler BeforeAddPageComment
		{
			add
			{
				_events.AddHandler(EventBeforeAddPageComment, value);
			}
			remove
			{
				_events.RemoveHandler(EventBeforeAddPageComment, value);
			}
		}

		private static readonly object EventAfterAddPageComment = new object();
		public event PageCommentEventHandler AfterAddPageComment
		{
			add
			{
				_events.AddHandler(EventAfterAddPageComment, value);
			}
			remove
			{
				_events.RemoveHandler(EventAfterAddPageComment, value);
			}
		}

		private static readonly object EventBeforeUpdatePageComment = new object();
		public event PageCommentEventHandler BeforeUpdatePageComment
		{
			add
			{
				_events.AddHandler(EventBeforeUpdatePageComment, value);
			}
			remove
			{
				_events.RemoveHandler(EventBeforeUpdatePageComment, value);
			}
		}

		private static readonly object EventAfterUpdatePageComment = new object();
		public event PageCommentEventHandler AfterUpdatePageComment
		{
			add
			{
				_events.AddHandler(EventAfterUpdatePageComment, value);
			}
			remove
			{
				_events.RemoveHandler(EventAfterUpdatePageComment, value);
			}
		}

		private static readonly object EventBeforeDeletePageComment = new object();
		public event PageCommentEventHandler BeforeDeletePageComment
		{
			add
			{
				_events.AddHandler(EventBeforeDeletePageComment, value);
			}
			remove
			{
				_events.RemoveHandler(EventBeforeDeletePageComment, value);
			}
		}

		private static readonly object EventAfterDeletePageComment = new object();
		public event PageCommentEventHandler AfterDeletePageComment
		{
			add
			{
				_events.AddHandler(EventAfterDeletePageComment, value);
			}
			remove
			{
				_events.RemoveHandler(EventAfterDeletePageComment, value);
			}
		}

		private static readonly object EventRenderPageComment = new object();
		public event PageCommentRenderEventHandler RenderPageComment
		{
			add
			{
				_events.AddHandler(EventRenderPageComment, value);
			}
			remove
			{
				_events.RemoveHandler(EventRenderPageComment, value);
			}
		}

		public void OnBeforeAdd(PageComment comment)
		{
			ExecutePageCommentEvent(comment, EventBeforeAddPageComment);
		}

		public void OnAfterAdd(PageComment comment)
		{
			ExecutePageCommentEvent(comment, EventAfterAddPageComment);
		}

		public void OnBeforeUpdate(PageComment comment)
		{
			ExecutePageCommentEvent(comment, EventBeforeUpdatePageComment);
		}

		public void OnAfterUpdate(PageComment comment)
		{
			ExecutePageCommentEvent(comment, EventAfterUpdatePageComment);
		}

		public void OnBeforeDelete(PageComment comment)
		{
			ExecutePageCommentEvent(comment, EventBeforeDeletePageComment);
		}

		public void OnAfterDelete(PageComment comment)
		{
			ExecutePageCommentEvent(comment, EventAfterDeletePageComment);
		}

		public string OnRender(PageComment comment, PostTarget target)
		{
			// Same flow as page rendering, seeded from the comment's FormattedBody.
			RenderEventArgs e = new RenderEventArgs(comment.FormattedBody, target);
			PageCommentRenderEventHandler eh = _events[EventRenderPageComment] as PageCommentRenderEventHandler;
			if (eh != null)
				eh(comment, e);
			return e.RenderedContent;
		}

		private void ExecutePageCommentEvent(PageComment comment, object eventType)
		{
			PageCommentEventHandler eh = _events[eventType] as PageCommentEventHandler;
			if(eh != null)
				eh(comment, EventArgs.Empty);
		}






		/// <summary>
		/// Revisions have only a render event here, with no add, update or delete events.
		/// </summary>
		private static readonly object EventRenderPageRevision = new object();
		public event PageRevisionRenderEventHandler RenderPageRevision
		{
			add
			{
				_events.AddHandler(EventRenderPageRevision, value);
			}
			remove
			{
				_events.RemoveHandler(EventRenderPageRevision, value);
			}
		}

		public string OnRender(PageRevision revision, PostTarget target)
		{
			// Seeded from the revision's FormattedBody. Each render kind has its own key, so
			// handlers subscribed to RenderPage do not run for revisions.
			RenderEventArgs e = new RenderEventArgs(revision.FormattedBody, target);
			PageRevisionRenderEventHandler eh = _events[EventRenderPageRevision] as PageRevisionRenderEventHandler;
			if (eh != null)
				eh(revision, e);
			return e.RenderedContent;
		}





		/// <summary>
		/// Created with each provider instance and holds all of its subscriptions, so handlers
		/// added to one instance are not raised by another.
		/// </summary>
		private readonly EventHandlerList _events = new EventHandlerList();
	}
}
