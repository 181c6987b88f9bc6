/*
 * Provides table and row building blocks for organization admin pages. SectionTable can show a
 * title header. The link rows come in plain, command-driven and org-admin-relative forms. Other
 * rows hold a progress bar or a label plus a right cell filled by subclasses with text,
 * right-aligned text or a check image. OptionsTable shows checked and unchecked labels in a grid.
 * Settings live in ViewState or fields, and child controls are created lazily in
 * CreateChildControls; public accessors call EnsureChildControls so callers can configure children
 * before rendering. Values that depend on late settings, such as command links, check images and
 * the options grid, are applied in OnPreRender.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;

namespace Minonex.Services.WebHosting.Frontend.OrgAdmin
{
	internal class SectionTable : Table
	{
		public string Title
		{
			get { return ViewState["Title"] as string; }
			set { ViewState["Title"] = value; }
		}

		public int ColumnCount
		{
			// Unboxing a missing ViewState entry throws, so ColumnCount must be set before it is
			// read. OnInit sets it to 1.
			get { return (int)ViewState["ColumnCount"]; }
			set { ViewState["ColumnCount"] = value; }
		}

		protected override void OnInit( EventArgs e )
		{
			base.OnInit( e );
			Width = Unit.Percentage( 100 );
			CellSpacing = 2;
			ColumnCount = 1;
		}
		
		protected override void Render( HtmlTextWriter writer )
		{	
			// The title row is inserted at index 0 only at render time, so rows added by callers
			// stay below it. It spans ColumnCount cells.
			if( Title != null && Title != String.Empty )
			{
				TableRow row = new TableRow();
				Rows.AddAt( 0, row );
				TableCell cell = new TableCell();
				row.Cells.Add( cell );
				cell.CssClass = "sub-header-a padding-header";
				cell.Width = Unit.Percentage( 100 );
				cell.ColumnSpan = ColumnCount;
				cell.Controls.Add( new EncLabel( Title, "header-stats" ) );;
			}
			base.Render( writer );
		}
	}

	/// <summary>
	/// A single-cell row holding a hyperlink. Right alignment wraps the link in a span floated
	/// right; any other alignment indents it with three non-breaking spaces.
	/// </summary>
	internal class LinkRow : TableRow
	{
		protected string _target;
		public LinkRow()
			: this( "", "" )
		{}

		public LinkRow( string text, string navigateUrl )
			: this( text, navigateUrl, null )
		{}

		protected string _text = "";
		protected string _navigateUrl = "";
		public LinkRow( string text, string navigateUrl, string target )
		{
			_text = text;
			_navigateUrl = navigateUrl;
			_target = target;
			HorizontalAlign = HorizontalAlign.Left;
		}
		
		/// <summary>
		/// The fields are copied into the HyperLink here. After creation, changes must go through
		/// Link, which reaches the live control.
		/// </summary>
		protected override void CreateChildControls()
		{
			TableCell cell = new TableCell();
			Cells.Add( cell );

			_link = new HyperLink();
			_link.CssClass = "text-normal";
			_link.Text = _text;
			_link.NavigateUrl = _navigateUrl;
			_link.Target = _target;
			if( HorizontalAlign == HorizontalAlign.Right )
			{
				cell.Controls.Add( new LiteralControl( "<span style=\"float:right;padding-right:1em;padding-top:4px\">" ) );
			}
			else
			{
				cell.Controls.Add( HtmlUtil.nbsp( 3 ) );
			}
			cell.Controls.Add( _link );
			if( HorizontalAlign == HorizontalAlign.Right )
			{
				cell.Controls.Add( new LiteralControl( "</span>" ) );
				cell.Controls.Add( HtmlUtil.nbsp( 3 ) );
			}
		}

		private HyperLink _link;
		public HyperLink Link
		{
			get
			{
				EnsureChildControls();
				return _link;
			}
		}

	}

	internal class CommandRow : LinkRow
	{
		private string _commandName;

		public CommandRow( string commandName )
			: this( null, commandName )
		{}

		/// <summary>
		/// Chains to the default LinkRow constructor, so the URL starts empty and the target null
		/// until OnPreRender fills them from the command.
		/// </summary>
		public CommandRow( string text, string commandName )
		{
			_commandName = commandName;
			_text = text;
		}
		
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);

			Minonex.CP.Lib.Commands.CommandCollection commands = Minonex.CP.Lib.Commands.CommandGlobals.Commands;
			// The command is looked up by name in the global collection at prerender time.
			Minonex.CP.Lib.Commands.Command command = commands[_commandName]; 

			if( _text == null || _text == String.Empty )
			{
				Link.Text = command.Name;
			}
			Link.NavigateUrl = command.NavigationUrl;
			Link.Target = command.Target;
			// The row is hidden whenever the command's Status returns false.
			Visible = command.Status();
		}
	}

	internal class ActionRow : LinkRow
	{
		public ActionRow( string text, string actionUrl )
		{
			_text = text;
			// For example, "users.aspx" becomes OrgAdminPath + "/users.aspx".
			_navigateUrl = Minonex.CP.Lib.Globals.OrgAdminPath + "/" + actionUrl;
		}
	}

	/// <summary>
	/// Row with a label cell and a progress bar cell. As a naming container, its rowID scopes the
	/// IDs of its children.
	/// </summary>
	internal class ProgressBarRow : TableRow, INamingContainer
	{
		private EncLabel _leftLabel;
		private TableCell _leftCell;
		private TableCell _rightCell;

		public ProgressBarRow()
			: this ("")
		{}

		public ProgressBarRow( string leftText )
			: this( leftText, null )
		{}

		private string _leftText = "";
		public ProgressBarRow( string leftText, string rowID )
		{
			_leftText = leftText;
			if( rowID != null )
			{
				ID = rowID;
			}
		}

		protected override void CreateChildControls()
		{
			_leftCell = new TableCell();
			Cells.Add( _leftCell );
			// For example, "Disk" becomes "Disk:", while an empty text stays empty.
			string lText = _leftText == "" ? "" : _leftText + ":";
			_leftLabel = new EncLabel( lText, "subhead" );
			_leftCell.Controls.Add( _leftLabel );

			_rightCell = new TableCell();
			Cells.Add( _rightCell );

			_pb = new ProgressBar();
			_rightCell.Controls.Add( _pb );
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			
			// With no label, the left cell is hidden and the bar spans both columns.
			if( _leftLabel.Text == "" )
			{
				_leftCell.Visible = false;
				_rightCell.ColumnSpan = 2;
				return;
			}
			// For example, Used 1.23456 and Total 10 give " 1.235/10", because Used is shown to at
			// most three decimals.
			string lText = String.Format( " {0:0.###}/{1}", _pb.Used, _pb.Total );
			_leftCell.Controls.Add( new EncLabel( lText, "text-normal" ) );

		}

		private ProgressBar _pb;
		public virtual ProgressBar ProgressBar
		{
			get
			{
				EnsureChildControls();
				return _pb;
			}
		}
	}


	/// <summary>
	/// Row with a subhead label on the left and a right cell whose content comes from
	/// CreateRightCellControls. The base version leaves that cell empty.
	/// </summary>
	internal class LabelRow : TableRow
	{
		EncLabel _leftLabel;

		public LabelRow()
			: this ("")
		{}

		public LabelRow( string leftText )
			: this( leftText, null )
		{}

		private string _leftText = "";
		public LabelRow( string leftText, string rowID )
		{
			_leftText = leftText;
			if( rowID != null )
			{
				ID = rowID;
			}
		}

		protected override void CreateChildControls()
		{
			TableCell leftCell = new TableCell();
			Cells.Add( leftCell );
			string lText = _leftText == "" ? "" : _leftText + ":";
			_leftLabel = new EncLabel( lText, "subhead" );
			leftCell.Controls.Add( _leftLabel );

			TableCell rightCell = new TableCell();
			// The hook fills the cell before the cell is added to the row.
			CreateRightCellControls( rightCell );
			Cells.Add( rightCell );
		}

		protected virtual void CreateRightCellControls( TableCell cell )
		{
		}

		public virtual EncLabel LeftLabel
		{
			get
			{
				EnsureChildControls();
				return _leftLabel;
			}
		}
	}

	internal class TwoColRow : LabelRow
	{
		EncLabel _rightLabel;

		public TwoColRow()
			: base("")
		{}

		public TwoColRow( string leftText )
			: base( leftText, null )
		{}

		public TwoColRow( string leftText, string rowID )
			: base( leftText, rowID )
		{}


		protected override void CreateRightCellControls( TableCell cell )
		{
			_rightLabel = new EncLabel( "", "text-normal" );
			cell.Controls.Add( _rightLabel );
		}

		public virtual EncLabel RightLabel
		{
			get
			{
				EnsureChildControls();
				return _rightLabel;
			}
		}

		/// <summary>
		/// Each key must be the ID of a TwoColRow that parent.FindControl can reach. Each value is
		/// converted with an as-cast to string and becomes that row's right text.
		/// </summary>
		public static void SetValues( WebControl parent, System.Collections.IDictionary values )
		{
			System.Collections.IDictionaryEnumerator ide = values.GetEnumerator();
			while( ide.MoveNext() )
			{
				TwoColRow cont = parent.FindControl( ide.Key as string ) as TwoColRow;
				cont.RightLabel.Text = ide.Value as string;
			}
		}
	}

	internal class RightAlignTwoColRow : TwoColRow
	{
		public RightAlignTwoColRow()
		{
		}
		public RightAlignTwoColRow( string leftText )
			: base( leftText )
		{
		}
		public RightAlignTwoColRow( string leftText, string rowID )
			: base( leftText, rowID )
		{
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			// Reading RightLabel after base.CreateChildControls means the label already exists
			// when its class is set.
			RightLabel.CssClass = "float-right text-normal";
		}
	}

	internal class CheckedImageRow : LabelRow
	{
		private Image _checkImage;

		public CheckedImageRow()
			: base("")
		{}

		public CheckedImageRow( string leftText )
			: base( leftText, null )
		{}

		public CheckedImageRow( string leftText, string rowID )
			: base( leftText, rowID )
		{}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit( e );
			// Defaults applied at init. Callers can override them after init and before prerender.
			Checked = false;
			ImageOn = Globals.IconPath + "/check.gif";
			ImageOff = Globals.IconPath + "/notchecked.gif";
		}

		protected override void CreateRightCellControls( TableCell cell )
		{
			_checkImage = new Image();
			cell.Controls.Add( _checkImage );
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			// The image is chosen at prerender, so any Checked value set before then takes effect.
			_checkImage.ImageUrl = ( Checked ? ImageOn : ImageOff );
		}

		public string ImageOn
		{
			get { return ViewState["ImageOn"] as string; }
			set { ViewState["ImageOn"] = value; }
		}

		public string ImageOff
		{
			get { return ViewState["ImageOff"] as string; }
			set { ViewState["ImageOff"] = value; }
		}

		public bool Checked
		{
			get { return (bool)ViewState["Checked"]; }
			set { ViewState["Checked"] = value; }
		}
	}

	/// <summary>
	/// Renders Fields, a sorted map of label to bool, into a grid of ColumnCount columns. Each cell
	/// holds an on or off image followed by the label.
	/// </summary>
	internal class OptionsTable : Table, INamingContainer
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit( e );

			Width = Unit.Percentage( 100 );
			ColumnCount = 1;
			ImageOn = Globals.ImagePath + "/check.gif";
			ImageOff = Globals.ImagePath + "/notchecked.gif";
			EnableViewState = true;
		}
		
		protected override void OnPreRender(EventArgs ev)
		{
			// create rows as necessary and add controls
			int i = 0;
			// SortedList enumerates in key order, so the labels appear sorted by key.
			System.Collections.IDictionaryEnumerator e = Fields.GetEnumerator();
			TableRow row = null;
			while( e.MoveNext() )
			{
				if( i == 0 )
				{
					row = new TableRow();
					Rows.Add( row );
				}
				TableCell cell = CreateCell();
				row.Cells.Add( cell );
				Image check = new Image();
				check.ImageUrl = (bool)e.Value ? ImageOn : ImageOff;
				// An empty image path skips both the icon and its spacer.
				if ( check.ImageUrl != string.Empty ) {
					cell.Controls.Add( check );
					cell.Controls.Add( HtmlUtil.nbsp() );
				}
				cell.Controls.Add( new EncLabel( e.Key.ToString(), "subhead" ) );
				// The counter returns to 0 after every ColumnCount cells, which starts a new row.
				// For example, ColumnCount 2 with fields a, b, c gives rows [a, b] and [c,
				// filler].
				i = (i + 1) % ColumnCount;
			}

			if( row != null )
			{
				for( int x = row.Cells.Count; x < ColumnCount; ++x )
				{
					TableCell cell = CreateCell();
					row.Cells.Add( cell );
					cell.Controls.Add( HtmlUtil.nbsp() );
				}
			}

			// The base prerender runs after the rows have been built.
			base.OnPreRender (ev);
		}

		private TableCell CreateCell()
		{
			TableCell retCell = new TableCell();
			retCell.CssClass = "tableContent-rightColumn";
			retCell.Style.Add( "nowrap", "nowrap" );
			// For example, 3 columns give each cell about 33.33 percent of the width.
			double width = ColumnCount > 0 ? 100.0 / ColumnCount : 100.0;
			retCell.Width = Unit.Percentage( width );

			return retCell;
		}

		public int ColumnCount
		{
			get { return (int)ViewState["ColumnCount"]; }
			set { ViewState["ColumnCount"] = value; }
		}

		public System.Collections.SortedList Fields
		{
			get
			{
				// An empty list is created and stored on first read, so callers can add fields
				// straight to it.
				System.Collections.SortedList ret = ViewState["OptionsFields"] as System.Collections.SortedList;
				if( ret == null )
				{
					ViewState["OptionsFields"] = ret = new System.Collections.SortedList();
				}
				return ret;
			}
			set { ViewState["OptionsFields"] = value; }
		}

		public string ImageOn
		{
			get { return ViewState["ImageOn"] as string; }
			set { ViewState["ImageOn"] = value; }
		}

		public string ImageOff
		{
			get { return ViewState["ImageOff"] as string; }
			set { ViewState["ImageOff"] = value; }
		}
	}
}
