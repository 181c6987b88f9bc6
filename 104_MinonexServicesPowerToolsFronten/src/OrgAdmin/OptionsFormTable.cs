/*
 * Holds text box rows that show a fixed prefix or suffix of a stored value in a label beside the
 * input, and a regex validator for database user names. On load a row splits the stored string
 * into label text and editable text. On read it joins them back, so only the editable part
 * changes. The suffix row adds the name validator when validation is on.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{
	/// <summary>
	/// Filter the options form uses to decide which options it shows.
	/// </summary>
	internal delegate bool OptionsFormCondition( PowerToolOption op );
	internal class PrefixTextBoxRow : TextBoxRow
	{
		Label _prefixCtrl;
		public PrefixTextBoxRow( string id, string label )
			: this( id, label, FormTableFlags.DEFAULT )
		{
		}
		public PrefixTextBoxRow( string id, string label, FormTableFlags flags )
			: base( id, label, flags )
		{
		}
		public override void CreateRightEditColumn(TableCell cell)
		{
			_prefixCtrl = new Label();
			cell.Controls.Add( _prefixCtrl );
			cell.Controls.Add(HtmlUtil.nbsp());
			base.CreateRightEditColumn(cell);
		}
		protected override object GetDataItem() 
		{ 
			try
			{
				// Joins label and input for a text box, so label "abc___" and input "name" give
				// "abc___name"; any exception, such as a failed cast, yields null.
				return ((m_dataControl is TextBox)?_prefixCtrl.Text+(string)base.GetDataItem():base.GetDataItem());
			}
			catch
			{
				return null;
			}
		}
		protected override void OnDataItem(object item) 
		{ 
			if ( m_dataControl is TextBox)
			{
				// Splits after the first "___" and keeps the delimiter in the label: "abc___name"
				// gives label "abc___" and text "name"; with no delimiter the label is empty and
				// the whole string can be edited.
				int index = (item as string).IndexOf("___");
				string prefix="",new_item = (item as string);

				if( index != -1 )
				{
					prefix = (item as string).Substring(0,index+3);
					new_item = (item as string).Substring(index+3);
				}
				_prefixCtrl.Text = prefix;
				((TextBox)m_dataControl).Text = new_item;
			}
			else
				base.OnDataItem(item);
		}

	}

	internal class SuffixTextBoxRow : TextBoxRow
	{
		Label _suffixCtrl;
		string _suffix;
		string _label;

		public SuffixTextBoxRow( string id, string label )
			: this( id, label, FormTableFlags.DEFAULT )
		{
		}
		public SuffixTextBoxRow( string id, string label,string suffix)
			: this( id, label )
		{
			_suffix = suffix;
			_label = label;
		}
		public SuffixTextBoxRow( string id, string label, FormTableFlags flags )
			: base( id, label, flags )
		{
		}

		public SuffixTextBoxRow( string id, string label, FormTableFlags flags, string suffix )
			: this(id,label,flags)
		{
			_suffix = suffix;
			_label = label;
		}		

		public override void CreateRightEditColumn(TableCell cell)
		{
			_suffixCtrl = new Label();

			base.CreateRightEditColumn(cell);
			cell.Controls.Add( _suffixCtrl );
			cell.Controls.Add(HtmlUtil.nbsp());
		}
		protected override object GetDataItem() 
		{ 
			try
			{
				return ((m_dataControl is TextBox)?(string)base.GetDataItem()+_suffixCtrl.Text:base.GetDataItem());
			}
			catch
			{
				return null;
			}
		}
		protected override void OnDataItem(object item) 
		{ 
			if ( m_dataControl is TextBox)
			{
				// Splits at the first occurrence of the configured suffix: with suffix "_db",
				// "shop_db" gives text "shop" and label "_db". With no match the whole value can
				// be edited, and the label shows the configured suffix, which reading appends
				// back.
				int index = (item as string).IndexOf(_suffix);
				string suffix="",new_item = (item as string);

				if( index != -1 )
				{
					new_item = (item as string).Substring(0,index);
					suffix = (item as string).Substring(index);
				}
				else
				{
					suffix = _suffix;
				}
				_suffixCtrl.Text = suffix;
				((TextBox)m_dataControl).Text = new_item;
			}
			else
				base.OnDataItem(item);
		}

		protected override void AddValidators(TableCell cell,Control text_control)
		{
			// Adds nothing when validation is off; otherwise adds the base validators plus the
			// character check.
			if( Validate)
			{
				base.AddValidators(cell,text_control);
				SqlDBUserNameValidator userValidator = new SqlDBUserNameValidator(text_control.ID,_label,@"[(|?|<|>|'|""|\|/|,)]");
				cell.Controls.Add(userValidator);
			}
		}
	}

	internal class SqlDBUserNameValidator : BaseValidator
	{
		string _regexExpression;

		public SqlDBUserNameValidator(string controlId, string usertext,string regexExpression)
		{
			_regexExpression = regexExpression;
			this.ControlToValidate = controlId;
			this.Display = ValidatorDisplay.None;
		}
		protected override bool EvaluateIsValid()
		{
			string inputString = GetControlValidationValue(this.ControlToValidate);
			Regex inputDBUser = new Regex( _regexExpression );
			Match matchResults = inputDBUser.Match( inputString );
			// One match of the pattern anywhere in the value fails validation and sets the error
			// message.
			if( matchResults.Success )
			{	
				ErrorMessage = @"Special character like < > ? ' are not allowed in DataBase UserName";
				return false;
			}
			return true;
		}
	}
}
