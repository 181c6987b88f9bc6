using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Wraps the Literal control to also implement IText
	/// </summary>
	public class CSLiteral : Literal, IText, ITextControl
	{
		/// <summary>
		/// For core use only
		/// </summary>
		public Control Control
		{
			get { return this; }
		}
	}

	/// <summary>
	/// Wraps the Label control to also implement IText
	/// </summary>
	public class CSLabel : Label, IText, ITextControl
	{
		/// <summary>
		/// For core use only
		/// </summary>
		public Control Control
		{
			get { return this; }
		}
	}

	/// <summary>
	/// Adapts a plain Literal to IText; Visible and Text read and write straight through to the
	/// wrapped control.
	/// </summary>
	public class LiteralWrapper : IText, ITextControl
	{
		private Literal _literal;
		internal LiteralWrapper (Literal literal)
		{
			this._literal = literal;
		}

		public bool Visible
		{
			get { return this._literal.Visible; }
			set { this._literal.Visible = value; }
		}

		public string Text
		{
			get { return this._literal.Text; }
			set { this._literal.Text = value; }
		}

		/// <summary>
		/// For core use only
		/// </summary>
		public Control Control
		{
			get { return _literal; }
		}
	}

	/// <summary>
	/// Adapts a plain Label to IText; Visible and Text read and write straight through to the
	/// wrapped control.
	/// </summary>
	public class LabelWrapper : IText, ITextControl
	{
		private Label _label;
		internal LabelWrapper (Label label)
		{
			this._label = label;
		}

		public bool Visible
		{
			get { return this._label.Visible; }
			set { this._label.Visible = value; }
		}

		public string Text
		{
			get { return this._label.Text; }
			set { this._label.Text = value; }
		}

		/// <summary>
		/// For core use only
		/// </summary>
		public Control Control
		{
			get { return _label; }
		}
	}

	public class TextManager
	{
		/// <summary>
		/// Private so the class is used only through its static factory methods.
		/// </summary>
		private TextManager () {}

		public static IText CreateLiteral (Literal lit)
		{
			return new LiteralWrapper(lit);
		}

		public static IText CreateLabel (Label label)
		{
			return new LabelWrapper(label);
		}

		/// <summary>
		/// Returns the control itself when it already implements IText, otherwise wraps a Literal
		/// or Label; any other control type yields null.
		/// </summary>
		public static IText Create (Control cntrl)
		{
			if (cntrl == null)
				return null;

			IText t = cntrl as IText;
			if (t == null)
			{
				if (cntrl is Literal)
					t = new LiteralWrapper(cntrl as Literal);
				else if (cntrl is Label)
					t = new LabelWrapper(cntrl as Label);
			}

			return t;
		}
	}
}
