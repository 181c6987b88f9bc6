using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using Minonex.CP.Lib.UI;
using Minonex.CP.Lib;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.WVH.Interfaces;
using Minonex.WVH.Interfaces.ResellerPackage;
using Minonex.WVH.SystemSetup.DbSettings;
using Minonex.WVH.SystemSetup.Skins;
using Minonex.Controls;
using Minonex.WVH.WebLib.URI;

namespace Minonex.CP.common.widgets.plans {
    /// <summary>
    /// This class is an extension of a DropDownListBox to display a hosting service plan selection list.
    /// </summary>
    
    public class PlanSelectionRow : DropDownListRow {
        /// <summary>
        /// Used to cache the plan descriptions locally (so they don't have to be sent over a second time).
        /// </summary>
        private System.Collections.ArrayList _descriptions;

        /// <summary>
        /// Create a PlanSelectionRow instance. This simply calls the PlanSelectionRow constructor, with
        /// no flags.
        /// </summary>
        public PlanSelectionRow(string id, string label) : base(id, label, 0) { _descriptions = new System.Collections.ArrayList(); }
        
        /// <summary>
        /// Create a PlanSelectionRow instance.
        /// </summary>
        public PlanSelectionRow(string id, string label, FormTableFlags flags) : base(id, label, flags) {
            // Records whether the row is required, so AddValidators knows to draw the required
            // marker.
            Required = ((flags & FormTableFlags.Required) != 0);
            _descriptions = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Create our own ListBox container, as below. This container will be shown when viewing an object.
        /// </summary>
        public override void CreateRightOverviewColumn( TableCell cell )
        {
            Label  label = new Label();
            // In view mode the row shows a label with the row ID in place of the dropdown.
            label.ID = ID;

            cell.Controls.Add( label );
            m_dataControl = (Control) label;
        }
        
        /// <summary>
        /// Override the standard DropDownListRow.AddItem (so we can add a description).
        /// </summary>
        public virtual void AddItem( string label, string description )
        {
            // The label is both text and value. _descriptions must stay index-aligned with Items,
            // so items must only be added through this overload.
            Items.Add( new ListItem( label, label ) );
            _descriptions.Add(description);
        }

        /// <summary>
        /// Create our own ListBox container, as below. This container will be used
        /// when creating/updating (i.e., when viewing output as an HTML form).
        /// </summary>
        public override void CreateRightEditColumn( TableCell cell ) {
            JSDropDownList ctrl= new JSDropDownList();
            // Shares the same list, so descriptions match items by index.
            ctrl.Descriptions = _descriptions;
            ctrl.Width = Unit.Pixel(200);
            ctrl.ID = ID;
            /// Setup a client-side event handler to change the description when a new
            /// plan is selected.
            ctrl.Attributes["onchange"]="javascript: HandlePlanChange(this.selectedIndex);";
            
            ListItem[] items = new ListItem[ Items.Count ];
			Items.CopyTo( items, 0 );
			ctrl.Items.AddRange( items );
			// Always preselects the first plan, whatever was selected earlier.
			ctrl.SelectedIndex = 0;

			cell.Controls.Add( ctrl );
           
            m_dataControl = (Control) ctrl;

            AddValidators( cell, m_dataControl );

            // Finally, add a place for the description.
            cell.Controls.Add(new LiteralControl("<br><br><div id=plandesc></div>"));
        }
        
        /// <summary>
        /// Override the standard method (so that we do not add the regular validators).
        /// </summary>
        protected override void AddValidators ( TableCell cell, Control text_control )
        {
            /// The standard validators expect text_control to be a TextBox.. a DropDownList will
            /// fail for most validators (and is extremely unlikely to be what the user intended!)..
            /// just simple, ugly red asterisks for required controls.
            if( Required )
            {
                // Only a marker is drawn; no validator control is added, so "required" is not
                // enforced here.
                cell.Controls.Add( new LiteralControl( "<font color=#ff0000>*</font>" ) );
            }
        }
    }

    /// <summary>
    /// An extension of the regular DropDownList to incorporate a client-side script which
    /// allows us to display the plan description (when a new selection is made, or when the
    /// form is first rendered).
    /// </summary>
    internal class JSDropDownList : System.Web.UI.WebControls.DropDownList
    {
        /// <summary>
        /// Descriptions of DropDownList items.
        /// </summary>
        public System.Collections.ArrayList Descriptions;

		/// <summary>
		/// Each description becomes one entry of the client-side planDescArray, in item order, so
		/// selectedIndex finds it. The text is attribute-encoded and then wrapped in quotes.
		/// </summary>
		protected override void OnPreRender( EventArgs e )
		{
			RegisterJavaScript();
			foreach(string desc in Descriptions)
			{
				// Frame description string to be used as javascript variable definition
                string dec_frame = string.Format ("\"{0}\"", HttpUtility.HtmlAttributeEncode (desc));

                // Call RegisterArrayDeclaration method inorder to define corresponding javascript array on client side
                Page.ClientScript.RegisterArrayDeclaration("planDescArray", dec_frame);
			}
			base.OnPreRender( e );
		}

        /// <summary>
        /// Register our client-side Javascript if necessary.
        /// </summary>
        protected virtual void RegisterJavaScript()
        {
            // The script is registered once per page, even when several plan dropdowns are on it.
            if (Page.ClientScript.IsStartupScriptRegistered("planChange"))
            {
                return;
            }
            // Text shown when a plan's description is empty; it is inserted into a single-quoted
            // script string without encoding.
            string emptyDescription = GlobalStrings.GetString("MSGID_746");
            string script ="<script language=\"javascript\"><!--\n" +
                            "function HandlePlanChange( selectionIndex ) {\n"+
                            "   if (planDescArray[selectionIndex] != '') { \n" +
                            "       document.all.plandesc.innerText = planDescArray[selectionIndex];\n" +
                            "   } else { \n" +
                            "       document.all.plandesc.innerText = '" + emptyDescription + "';\n" +
                            "   }\n" +
                            "}\n// --></script>";
         	Page.ClientScript.RegisterStartupScript(GetType(),"planChange", script);   
        }
    }
}
