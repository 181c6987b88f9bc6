/*
 * Text-box row for an SMTP host that attaches an SMTPValidator and shows read-only values as a
 * mailto link.
 */
using Minonex.Lib.UI.FormTable;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Services.FrontPage
{
public class SMTPEmailrow : TextBoxRow
{
	public SMTPEmailrow(string id, string label) : this(id, label, FormTableFlags.None)
	{

	}

	public SMTPEmailrow(string id, string label, FormTableFlags flags) : base(id, label, flags)
	{

	}

	///<exclude/>
	override protected void AddValidators(TableCell cell, Control text_control)
	{
		// Base validators are added first; the SMTP check follows and names the field by the row
		// label.
		base.AddValidators (cell, text_control);
		SMTPValidator smv = new SMTPValidator(text_control, Label);
		cell.Controls.Add(smv);
	}
	
	///<exclude/>
	override protected void OnDataItem(object item)
	{
		// Editable TextBox rows get the raw value; read-only Label rows wrap it in a bold,
		// underlined mailto link.
		if( m_dataControl is TextBox)	{
			((TextBox)m_dataControl).Text = Convert.ToString(item);
		}
		else if (m_dataControl is Label)	{
			((Label)m_dataControl).Text = "<a href=\"mailto:" + Convert.ToString(item) + "\">" +
											"<b><u>" + Convert.ToString(item) +"</u></b></a>";
		}
	}
}
}
