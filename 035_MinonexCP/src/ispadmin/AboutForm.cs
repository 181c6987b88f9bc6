namespace Minonex.CP.ispadmin
{
	using System;
	using System.Collections;
	using System.Reflection;

	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.WVH;
	using Minonex.CP.Lib;

	/// <summary>
	/// "About..." form showing applicance version information
	/// </summary>
	public class AboutForm : FormTable
	{
		/// <summary>
		/// Sets up all the rows in the form we're about to display.
		/// (Only done once, when then page loads).
		/// </summary>
		/// <param name="e">This form's FormTableEvent object</param>
		protected override void OnInit(EventArgs e)
		{
			FormTableRow row = new TextBoxRow("version", this._("MSGID_537"));
			this.Rows.Add(row);

			TextBoxRow tblr = new TextBoxRow("copyright", this._("MSGID_411"));
			tblr.EncodeHtml = false;
			this.Rows.Add(tblr);

			row = new TextAreaRow("description", this._("MSGID_1"));
			this.Rows.Add(row);
		}

		/// <summary>
		/// Populates this form with all the dynamic data we plan to display.
		/// (Done every time the form is loaded).
		/// </summary>
		public void LoadForm()
		{
            Hashtable attributes = new Hashtable();

			this.Title = this._("MSGID_790");

			attributes.Add("copyright", ( this._("MSGID_999999991") + 
				this._("MSGID_999999992") +
				", " + 
				this._("MSGID_999999993")));

			attributes.Add("description", this._("MSGID_F41804F"));
			
			//retrieve from assembly
			Assembly ispadminAssembly = Assembly.GetCallingAssembly();
			attributes.Add("version", ispadminAssembly.GetName().Version);

			// Display all our information.
			this.SetFormProperties(attributes);
		}
	}
}
