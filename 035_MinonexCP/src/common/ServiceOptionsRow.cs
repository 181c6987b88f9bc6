/*
 * Builds one table row for a service component. The top holds a show/hide twisty, a selection
 * checkbox and a label, and the component's option form sits below in a panel that can be hidden.
 * CreateChildControls lays out the table and calls RenderDescription to fill the header cell, so
 * Selected and Config call EnsureChildControls before touching the checkbox or form. OnPreRender
 * sets what the user sees: a selectable row starts with its options collapsed, while a fixed row
 * with a form is forced checked. NeedsValidation lets callers skip selectable rows left unchecked.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.Controls;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;



namespace Minonex.CP.common
{
	public class ServiceOptionsRow : TableRow, INamingContainer, IGlobalization, IControlledValidation
	{
		protected String Description;
		protected Panel OptionsFormPanel;
		protected ServiceComponentForm OptionsForm;

		public HtmlInputCheckBox SelectionBox;
		TableRow optionsFormRow;
		Minonex.Lib.UI.Controls.ShowHideButton button;
		public bool IsSelectable;

		public ServiceOptionsRow(String description, ServiceComponentForm optionsform)
		{
			Description = description;
			OptionsForm = optionsform;
			IsSelectable = false;
			// This goes through the Config setter, which calls EnsureChildControls; with a null
			// value the form data is left as is.
			Config = null;
		}

		public bool Selected
		{
			get { this.EnsureChildControls(); return SelectionBox.Checked; }
			set { this.EnsureChildControls(); SelectionBox.Checked = value; }
		}
		public EDictionary Config
		{
			get 
			{
				this.EnsureChildControls();
				if (OptionsForm != null)
					return new EDictionary(OptionsForm.Data);
				return null;
			}
			set
			{
				this.EnsureChildControls();
				// A null value is ignored, so this setter cannot clear the form.
				if (OptionsForm != null && value != null)
					OptionsForm.Data = value;
			}
		}

		public ServiceComponentKey ComponentID
		{
			// Stored in ViewState so the key survives postbacks. The getter returns null when the
			// key is absent or not a ServiceComponentKey.
			get { return ViewState["ComponentID"] as ServiceComponentKey; }
			set { ViewState["ComponentID"] = value; }
		}

		public bool NeedsValidation
		{
			// Example: a non-selectable row always needs validation, while a selectable row needs
			// it only while its box is checked.
			get { return !IsSelectable || (IsSelectable && Selected); } 
		}

		override protected void CreateChildControls()
		{
			//create outer table
			Table outertable = new Table();
			outertable.Width = Unit.Percentage(100);

			//create panel for service form to allow hiding stuff when its unchecked
			{//this lets the client side identify the service form so it can be hidden
				OptionsFormPanel = new Panel();
				// A fixed ID gives the panel a predictable client id inside this naming container.
				OptionsFormPanel.ID = "content";
			}
			
			//create and add description row
			TableRow row = new TableRow();
			TableCell cell = new TableCell();
			row.Cells.Add(cell);
			cell.ColumnSpan = 3;
			// Placed in its own method for easy re-imp
			RenderDescription(cell, OptionsFormPanel);
			cell.VerticalAlign = VerticalAlign.Top;
			row.Cells.Add(cell);
			outertable.Rows.Add(row);

			//create and add options in separate table row below the header
			//in ie6 the option rows start after the header row
			row = new TableRow();
			cell = new TableCell();
			cell.Width = Unit.Percentage(10);
			row.Cells.Add(cell);

			cell = new TableCell();
			cell.Width = Unit.Percentage(90);
			cell.Controls.Add(OptionsFormPanel);
			if (OptionsForm != null)
				OptionsFormPanel.Controls.Add(OptionsForm);
			row.Cells.Add(cell);
			outertable.Rows.Add(row);
			optionsFormRow = row;

			cell = new TableCell();
			cell.ColumnSpan = 3;
			cell.Controls.Add(outertable);
			// The whole nested layout sits in a single cell of this row, spanning three columns.
			Cells.Add(cell);
		}
		
		virtual protected void RenderDescription(TableCell cell, Control content)
		{
			button = new Minonex.Lib.UI.Controls.ShowHideButton();
			button.ShowClass = "button-twisty-open";
			button.HideClass = "button-twisty-closed";
			button.ControlToHandle = content as Control;
			cell.Controls.Add(button);

			if (OptionsForm != null)
				SelectionBox = new JSCheckBox(content);
			else
				SelectionBox = new JSCheckBox(null);

			SelectionBox.ID = "service_component_selected";
			SelectionBox.Checked = false;
			cell.Controls.Add(SelectionBox);

			Label label = new EncLabel(Description);
			label.CssClass = "subhead";
			cell.Controls.Add(label);	
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (IsSelectable)
			{
				if (OptionsForm != null)
				{
					// A selectable row with a form starts with its options collapsed through an
					// inline style.
					OptionsFormPanel.Style["display"] = "none";
				}
				else
					button.Style["visibility"]="hidden";
				return;
			}

			if (OptionsForm != null)
				SelectionBox.Checked = true;

			SelectionBox.Style["visibility"] = "hidden";
			button.Style["visibility"] ="hidden";
		}
		//------------------------------------------------------
		//-- ISPLIB STUFF
		//------------------------------------------------------
		public string _(string str)
		{
			// Looks up the localized string for a message key.
			return GlobalStrings.GetString(str);
		}

	}
}
