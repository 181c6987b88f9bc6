/*
 * Builds the status message shown when two revisions of a wiki page are compared, with a link to
 * each revision and to the current page. The message is computed from the bound Page and the
 * RevisionA and RevisionB numbers unless Text has been set explicitly. Revision 0 stands for the
 * current page, and the default of -1 means "not set". With either revision unset the text is
 * empty and the control hides itself. BindDefaultContent puts the text into a LiteralControl,
 * which later Text assignments keep in sync.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using CommunityServer.Components;
using System.ComponentModel;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
	public enum WikiLinkTo { Nothing, HomePage, CreatePage, History, RSS, ControlPanel, CreateWiki, Tags, ManageWiki }

	public enum PageCommentLinkTo { Nothing, Comment, Edit, User }

	public enum PageRevisionLinkTo { Nothing, Revision, User }

	//
	// PageMergeStatus
	//
	public class PageMergeStatus : WrappedContentBase, IText, ITextControl
	{
		LiteralControl _literal;
		Page _page;

		public string Text
		{
			get
			{
				// An explicit value stored in ViewState wins; the message is built only when that
				// is null or empty.
				string text = ViewState["Text"] as string;

				if ( string.IsNullOrEmpty( text ) )
				{
					Page page = this.DataSource as Page;

					// Both revisions must be set. With the default of -1 on either one, nothing is
					// built and the getter returns an empty string.
					if ( page != null && RevisionA >= 0 && RevisionB >= 0 )
					{
						string revisionAStr = null;
						string revisionBStr = null;
						string revisionAUrl = null;
						string revisionBUrl = null;
						string viewCurrentUrl = null;

						// Revision 0 means the current page. Its link goes through View or HubView
						// depending on whether the page's wiki belongs to a hub.
						if ( RevisionA == 0 )
						{
							revisionAStr = ResourceManager.GetString( "Wikis_Compare_StatusMessage_CurrentRevision" );
							if (page.Wiki.Hub == null)
								revisionAUrl = WikiUrls.Instance().View( page );
							else
								revisionAUrl = WikiUrls.Instance().HubView(page);
						}
						else
						{
							PageRevision revisionA = CommunityServer.Wikis.Components.Wikis.GetPageRevision( page.ID, RevisionA );
							// If the revision is not found, its label and URL stay null, and
							// string.Format renders those arguments as empty text.
							if ( revisionA != null )
							{
								revisionAStr = ResourceManager.GetString( "Wikis_Compare_StatusMessage_Revision" ) + revisionA.RevisionNumber;
								if ( page.Wiki.Hub == null )
									revisionAUrl = WikiUrls.Instance().View( revisionA );
								else
									revisionAUrl = WikiUrls.Instance().HubView(revisionA);
							}
						}

						if ( RevisionB == 0 )
						{
							revisionBStr = ResourceManager.GetString( "Wikis_Compare_StatusMessage_CurrentRevision" );
							if (page.Wiki.Hub == null)
								revisionBUrl = WikiUrls.Instance().View( page );
							else
								revisionBUrl = WikiUrls.Instance().HubView(page);
						}
						else
						{
							PageRevision revisionB = CommunityServer.Wikis.Components.Wikis.GetPageRevision( page.ID, RevisionB );
							if ( revisionB != null )
							{
								revisionBStr = ResourceManager.GetString( "Wikis_Compare_StatusMessage_Revision" ) + revisionB.RevisionNumber;
								if (page.Wiki.Hub == null)
									revisionBUrl = WikiUrls.Instance().View( revisionB );
								else
									revisionBUrl = WikiUrls.Instance().HubView(revisionB);
							}
						}

						if ( page.Wiki.Hub == null )
							viewCurrentUrl = string.Format( " <a href=\"{0}\">{1}</a>", WikiUrls.Instance().View( page ), ResourceManager.GetString( "Wikis_Compare_StatusMessageLink" ) );
						else
							viewCurrentUrl = string.Format( " <a href=\"{0}\">{1}</a>", WikiUrls.Instance().HubView(page), ResourceManager.GetString( "Wikis_Compare_StatusMessageLink" ) );

						// The resource format receives five arguments: label A, label B, URL A,
						// URL B and the view-current link. For example, RevisionA=3 and
						// RevisionB=0 give the revision label followed by "3", and the
						// current-revision label.
						text = string.Format( ResourceManager.GetString( "Wikis_Compare_StatusMessage" ), revisionAStr, revisionBStr, revisionAUrl, revisionBUrl, viewCurrentUrl );
					}
				}

				// The computed message is not written back to ViewState, so every read of Text,
				// including Visible's, rebuilds it.
				if ( text == null )
					text = string.Empty;
				return text;
			}
			set
			{
				ViewState["Text"] = value;

				// Keeps already-bound content in step when Text is assigned after
				// BindDefaultContent.
				if ( _literal != null )
				{
					_literal.Text = value;
				}
			}
		}

		protected override void BindDefaultContent( Control control, IDataItemContainer dataItemContainer )
		{
			_literal = new LiteralControl( Text );
			control.Controls.Add( _literal );
		}

		public virtual int RevisionA
		{
			get
			{
				// The stored value is read back through int.Parse of its string form. A missing
				// entry yields -1.
				object b = ViewState["RevisionA"];
				if ( b != null )
					return int.Parse( b.ToString() );

				return -1;
			}
			set
			{
				ViewState["RevisionA"] = value;
			}
		}

		public virtual int RevisionB
		{
			get
			{
				object b = ViewState["RevisionB"];
				if ( b != null )
					return int.Parse( b.ToString() );

				return -1;
			}
			set
			{
				ViewState["RevisionB"] = value;
			}
		}

		public override bool Visible
		{
			get
			{
				if ( string.IsNullOrEmpty( Text ) )
					return false;
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		[
		Browsable( false )
		]
		public override object DataSource
		{
			get
			{
				// The current page is looked up from context once and then cached in _page. The
				// setter throws InvalidCastException for anything that is not a Page, null
				// included.
				if ( _page == null )
					_page = WikiControlUtility.Instance().GetCurrentPage( this );
				return _page;
			}
			set
			{
				if ( value is Page )
					_page = value as Page;
				else
					throw new InvalidCastException( "DataSource must be a valid Page object" );
			}
		}

		#region IText Members

		public System.Web.UI.Control Control
		{
			get { return this; }
		}

		#endregion
	}
}
