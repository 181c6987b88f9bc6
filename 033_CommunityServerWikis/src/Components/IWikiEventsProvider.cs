/*
 * Declares the handler signatures and the event contract that wiki, page, page comment and page
 * revision code raise or subscribe to. Wikis, pages and comments each get a Before/After event
 * pair for add, update and delete, with an On method for each pair member. Pages, comments and
 * revisions also get a render event and an OnRender method that returns a string. Revisions have
 * only the render hooks, with no add, update or delete events.
 */
using System;
using System.Web;
using System.Xml.Serialization;

using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	//
	// Wiki
	//
	public delegate void WikiEventHandler( Wiki wiki, EventArgs e );

	//
	// Page
	//
	public delegate void PageEventHandler( Page page, EventArgs e );

	/// <summary>
	/// Render handlers take RenderEventArgs instead of plain EventArgs, so subscribers see
	/// render-specific data rather than only the sender.
	/// </summary>
	public delegate void PageRenderEventHandler( Page page, RenderEventArgs e );


	//
	// PageComment
	//
	public delegate void PageCommentEventHandler( PageComment comment, EventArgs e );

	public delegate void PageCommentRenderEventHandler( PageComment comment, RenderEventArgs e );

	//
	// PageRevision
	//
	public delegate void PageRevisionRenderEventHandler( PageRevision revision, RenderEventArgs e );



	/// <summary>
	/// Defines the supported operations of the WikiEvents provider.
	/// </summary>
	public interface IWikiEventsProvider
	{
		//
		// Wiki
		//
		event WikiEventHandler BeforeAddWiki;
		event WikiEventHandler AfterAddWiki;

		event WikiEventHandler BeforeUpdateWiki;
		event WikiEventHandler AfterUpdateWiki;

		event WikiEventHandler BeforeDeleteWiki;
		event WikiEventHandler AfterDeleteWiki;

		/// <summary>
		/// OnBeforeAdd and the other On methods are overloaded across Wiki, Page and PageComment,
		/// so the argument's static type picks which member is called.
		/// </summary>
		void OnBeforeAdd( Wiki wiki );
		void OnAfterAdd( Wiki wiki );

		void OnBeforeUpdate( Wiki wiki );
		void OnAfterUpdate( Wiki wiki );

		void OnBeforeDelete( Wiki wiki );
		void OnAfterDelete( Wiki wiki );


		//
		// Page
		//
		event PageEventHandler BeforeAddPage;
		event PageEventHandler AfterAddPage;

		event PageEventHandler BeforeUpdatePage;
		event PageEventHandler AfterUpdatePage;

		event PageEventHandler BeforeDeletePage;
		event PageEventHandler AfterDeletePage;

		event PageRenderEventHandler RenderPage;

		void OnBeforeAdd( Page page );
		void OnAfterAdd( Page page );

		void OnBeforeUpdate( Page page );
		void OnAfterUpdate( Page page );

		void OnBeforeDelete( Page page );
		void OnAfterDelete( Page page );

		/// <summary>
		/// OnRender returns a string for the given PostTarget, so the same page can yield different
		/// output per target.
		/// </summary>
		string OnRender( Page page, PostTarget target );


		//
		// PageComment
		//
		event PageCommentEventHandler BeforeAddPageComment;
		event PageCommentEventHandler AfterAddPageComment;

		event PageCommentEventHandler BeforeUpdatePageComment;
		event PageCommentEventHandler AfterUpdatePageComment;

		event PageCommentEventHandler BeforeDeletePageComment;
		event PageCommentEventHandler AfterDeletePageComment;

		event PageCommentRenderEventHandler RenderPageComment;

		void OnBeforeAdd( PageComment comment );
		void OnAfterAdd( PageComment comment );

		void OnBeforeUpdate( PageComment comment );
		void OnAfterUpdate( PageComment comment );

		void OnBeforeDelete( PageComment comment );
		void OnAfterDelete( PageComment comment );

		string OnRender( PageComment comment, PostTarget target );


		//
		// PageRevision
		//
		event PageRevisionRenderEventHandler RenderPageRevision;

		/// <summary>
		/// Revisions are read-only here: this render overload is their only hook.
		/// </summary>
		string OnRender( PageRevision revision, PostTarget target );
	}
}
