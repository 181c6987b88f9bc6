/*
 * An editor part that adds quotes to a QOTDWebPart. It builds two text boxes, for the quote and
 * its attribution. On apply, when both are filled, it creates a QuoteData, clears the boxes and
 * hands the quote to the web part.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
	public class QOTDEditorPart : EditorPart
	{
		private TextBox txtQuote;
		private TextBox txtAttributedTo;

		private QOTDWebPart QuotePart
		{
			// The cast throws InvalidCastException if this editor is attached to any other kind of
			// web part.
			get { return (QOTDWebPart) WebPartToEdit; }
		}

		#region Overridden protected methods
		protected override void CreateChildControls()
		{
			Controls.Clear();

			Label lbl = new Label();
			// This relies on Zone being set, which is the case once the editor sits in an editor
			// zone.
			lbl.ApplyStyle(Zone.LabelStyle);
			lbl.Text = "Quote: ";
			lbl.Width = 120;
			Controls.Add(lbl);

			txtQuote = new TextBox();
			txtQuote.TextMode = TextBoxMode.MultiLine;
			txtQuote.Rows = 5;
			txtQuote.Columns = 30;
			Controls.Add(txtQuote);

			AddLineBreak();

			lbl = new Label();
			lbl.ApplyStyle(Zone.LabelStyle);
			lbl.Text = "Description: ";
			lbl.Width = 120;
			Controls.Add(lbl);

			txtAttributedTo = new TextBox();
			txtAttributedTo.Columns = 30;
			Controls.Add(txtAttributedTo);
		}

		private void AddLineBreak()
		{
			Literal lit = new Literal();
			lit.Text = "<br />";
			Controls.Add(lit);
		}
		#endregion

		#region Overridden public methods
		public override bool ApplyChanges()
		{
			string quote = txtQuote.Text;
			string attributedTo = txtAttributedTo.Text;
			// Clearing the boxes before AddQuote keeps a later apply from adding the same quote
			// twice. The method returns true even when a box was empty and nothing was added.
			if (!String.IsNullOrEmpty(quote) && !String.IsNullOrEmpty(attributedTo))
			{
				QOTDWebPart.QuoteData qData = new QOTDWebPart.QuoteData(quote, attributedTo);
				txtQuote.Text = "";
				txtAttributedTo.Text = "";
				QuotePart.AddQuote(qData);
			}
			return true;
		}

		/// <summary>
		/// Nothing is read back from the web part, so the boxes only hold what the user types.
		/// </summary>
		public override void SyncChanges()
		{
		}
		#endregion
	}
}
