/*
 * Defines the selectable site list used for exporting. OnInit sets up three filters and the
 * columns, and SelectedSiteList hands back the sites the user ticked. The columns read fields
 * named displayname, name, shortname, servicesenabled, administrativeaccess and services, so the
 * data source bound to it must supply them. Every link column points to the site overview page and
 * passes shortname as siteName.
 */
using System;
using System.Web.UI.WebControls;

using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP;
using Minonex.WVH;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.exportimport
{
	internal class SitesList : Fliplist
	{
		private MultiSelectColumn selcol;
		private string[] selectedValue;

		protected override void OnInit(EventArgs e)
		{
			ID = "sites";
			this.Title = _("MSGID_33");

			// Filter for sites that have services enabled, administrative access on and a suspend
			// count of zero.
			Comparison [] comps = new Comparison[3];
			comps[0] = new Comparison("EnableServices",true);
			comps[1] = new Comparison("AdministrativeAccess",true);
			comps[2] = new Comparison("SuspendCount",0);

			Comparison [] comps2 = new Comparison[1];
			// The inner group ORs the two false checks, and the outer group ORs that group with
			// SuspendCount greater than or equal to zero.
			CompositeComparison comp1 = new CompositeComparison(
				new Comparison("EnableServices",false),
				new Comparison("AdministrativeAccess",false)
				);
			comp1.disjunction = true;
			comp1.nested = false;

			CompositeComparison comp2 = new CompositeComparison(
				comp1,
				new Comparison("SuspendCount", CompareType.GE, 0)
				);
			comp2.disjunction = true;

			comps2[0] = comp2;

			// The first filter has no comparisons, so it applies no restriction.
			this.Filters.Values = new Filter[] {
                                          new Filter(_("MSGID_276"), new Comparison[] {} ) ,
                                          new Filter(_("MSGID_992"), comps ) ,
                                          new Filter(_("MSGID_283"), comps2)
                                      }; 

			// Checkbox column whose selected values come from shortname; SelectedSiteList reads
			// it.
			selcol = new MultiSelectColumn("selectSites", "shortname", "Select", false); 
			this.AddColumn(selcol);

			MultiStatusColumn multicol = new MultiStatusColumn(
				"servicesenabled",
				"administrativeaccess",
				_("MSGID_261"),
				Globals.LoginLevelData["IconPath"].ToString()
				);
			multicol.StatusBothToolTip = _("MSGID_613");
			multicol.StatusOneFirstToolTip = _("MSGID_777");
			multicol.StatusOneSecondToolTip = _("MSGID_888"); 
			multicol.StatusNoneToolTip = _("MSGID_652");

			this.AddColumn(multicol);

			HLinkColumn column1 = new HLinkColumn ("displayname", _("MSGID_1035"));
			column1.DataNavigateUrlField = "shortname";
			column1.DataNavigateUrlFormatString = "../sites/overview.aspx?siteName={0}";
			this.AddColumn(column1, true, true, false);
					
			HLinkColumn nameColumn;
			// Without separate short names, the name column shows shortname instead and no extra
			// short-name column is added below.
			if (Globals.HasShortName)
				nameColumn = new HLinkColumn("name", _("MSGID_933"));
			else
                nameColumn = new HLinkColumn("shortname", _("MSGID_933"));
			nameColumn.DataNavigateUrlField = "shortname";
			nameColumn.DataNavigateUrlFormatString = "../sites/overview.aspx?siteName={0}" ;

			this.AddColumn(nameColumn, true, true, false);
			if ( Globals.HasShortName )
			{
				HLinkColumn shortNameColumn;
				shortNameColumn = new HLinkColumn("shortname", _("MSGID_157AFE80"));
				shortNameColumn.DataNavigateUrlField = "shortname";
				shortNameColumn.DataNavigateUrlFormatString = "../sites/overview.aspx?siteName={0}" ;
				this.AddColumn(shortNameColumn, true, true, false);
			}
			if(Globals.HasServices) 
            {
                IconsColumn servicesColumn = new IconsColumn("services", _("MSGID_23"));
                this.AddColumn(servicesColumn);
			}
		
		}

		public string[] SelectedSiteList
		{
			set
			{
				selectedValue = value;
			}

			get
			{
				// Ensures child controls exist before returning the values ticked in the selection
				// column.
				EnsureChildControls();
				return selcol.SelectedValue;
			}

		}
	}
}
