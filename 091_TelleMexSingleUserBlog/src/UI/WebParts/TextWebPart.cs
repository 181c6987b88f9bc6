/*
 * Shows a personalizable block of text that can be edited in place while the page is in edit
 * display mode. CreateChildControls builds a multiline text box, a label and a button. The
 * button's Click either turns on edit mode or commits the text box contents, and OnPreRender,
 * which runs after the click, decides which controls are visible. The CommandArgument set in
 * OnPreRender is what btn_Click reads on the next postback.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
	public class TextWebPart : WebPart
	{
		Button btn1 = new Button();
		TextBox tb1 = new TextBox();
		Label label = new Label();
		bool _textLoaded = false;
		bool _isEditMode = false;
		string _displayText = "Display Text";

		#region public members / properties
		[WebBrowsable(false)]
		[Personalizable]
		[WebDisplayName("Display Text")]
		public string DisplayText
		{
			get { return _displayText; }
			set
			{
				// Once text has been committed through the button, later assignments are ignored
				// for the rest of this object's lifetime.
				if (!_textLoaded)
					_displayText = value;
			}
		}

		protected override void CreateChildControls()
		{
			// reset our control collection
			Controls.Clear();

			tb1.TextMode = TextBoxMode.MultiLine;
			tb1.Columns = 65;
			tb1.Rows = 8;
			tb1.Visible = false;
			tb1.ID = "_textbox1";
			Controls.Add(tb1);

			label.Visible = true;
			label.ID = "_label1";
			Controls.Add(label);

			Controls.Add(new LiteralControl("<br />"));

			btn1.Page = Page;
			Controls.Add(btn1);
			btn1.ID = "_button1";
			btn1.Click += new EventHandler(btn_Click);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// _isEditMode is not persisted, so edit mode lasts only for the request in which Edit
			// was clicked.
			if (_isEditMode)
			{
				tb1.Visible = true;
				tb1.Text = _displayText;

				btn1.Text = "Commit Changes";
				btn1.CommandArgument = "Save";
				btn1.Visible = true;

				label.Visible = false;
			}
			else if (WebPartManager.DisplayMode == WebPartManager.EditDisplayMode)
			{
				label.Text = _displayText;
				label.Visible = true;
				tb1.Visible = false;
				btn1.Text = "Change Text";
				btn1.Visible = true;
				btn1.CommandArgument = "Edit";
			}
			else
			{
				label.Text = _displayText;
				label.Visible = true;
				tb1.Visible = false;
				// Outside edit display mode the button is hidden, so the text cannot be changed.
				btn1.Visible = false;
			}
		}

		private void btn_Click(object sender, EventArgs e)
		{
			// Ensures tb1 has been created and added before its Text is read.
			EnsureChildControls();

			Button b = (Button)sender;
			string m = b.CommandArgument;
			if (m == "Edit")
			{
				_isEditMode = true;
			}
			else
			{
				// Any CommandArgument other than "Edit" commits the text box content.
				_displayText = tb1.Text;
				_textLoaded = true;
			}
		}
		#endregion
	}
}
