namespace Minonex.CP.siteadmin
{
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;

	using System;
	using System.Collections;

	/// <summary>
	/// AboutForm.
	/// </summary>
	public class AboutForm : FormTable
	{
		#region Inherited Functions
		#region OnInit
		protected override void OnInit(EventArgs e)
		{
			FormTableRow textControl;

			textControl = new TextBoxRow("version", this._("MSGID_537"));
			Rows.Add(textControl);

			TextBoxRow copyright = new TextBoxRow("copyright", this._("MSGID_411"));
			copyright.EncodeHtml = false;
			Rows.Add(copyright);

			textControl = new TextAreaRow("description", this._("MSGID_1"));
			Rows.Add(textControl);
		}
		#endregion OnInit
		#endregion Inherited Functions

		#region LoadForm
		/// <preamble>
		/// Populates the form with the product name, copyright,
		/// description and version of the calling assembly.
		/// </preamble>
		public void LoadForm()
		{
			Hashtable dict = new Hashtable();

			System.Reflection.Assembly ass;

			// GetCallingAssembly returns the assembly of whichever method calls LoadForm, so the
			// details shown depend on where it is called from.
			ass = System.Reflection.Assembly.GetCallingAssembly();	// this will return the control panel itself.

			object[] atts = ass.GetCustomAttributes(true);

			foreach (System.Attribute att in atts) 
			{
				if (att is System.Reflection.AssemblyProductAttribute) 
				{
					// this is just the part that is used for the heading
					// e.g. Minonex Control Panel.
					this.Title = 
						((System.Reflection.AssemblyProductAttribute)att).Product;
				}

				if (att is System.Reflection.AssemblyCopyrightAttribute) 
				{
					dict.Add("copyright", 
						_("MSGID_999999991")
						+ _("MSGID_999999992") 
						+ ", "
						+ _("MSGID_999999993"));
				}


				if (att is System.Reflection.AssemblyDescriptionAttribute) 
				{
					dict.Add("description", 
						((System.Reflection.AssemblyDescriptionAttribute)att).Description);
				}

			}

			// Added after the loop because the version comes from the assembly name, not from an
			// attribute.
			dict.Add("version", ass.GetName().Version);
			
			SetFormProperties(dict);
		}
		#endregion LoadForm

	}//class AboutForm
}//namespace Minonex.CP.siteadmin
