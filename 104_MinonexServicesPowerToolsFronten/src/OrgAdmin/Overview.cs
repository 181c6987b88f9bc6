/*
 * Shows a read-only summary of one Power Tool instance's settings. ReadQueryString resolves the
 * instance key. On the first request, OnLoad fetches the instance, records its type in ViewState
 * and fills the options table from the stored, deserialized settings. RenderForm builds that table
 * from the type's option definitions, keeping only options marked InSummary. OptionsFormTable
 * turns each qualifying option into a form row whose kind depends on the option's flags and name.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.CP.siteadmin;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.WVH;

using Minonex.WVH;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{
	public class Overview : PowerToolsOrgAdminPage
	{
		protected PowerToolInstanceKey _ptikey;
		private FormTable OptionsTable;

		protected PowerToolTypeKey TypeID
		{
			get { return this.ViewState["pttkey"] as PowerToolTypeKey; }
			set { this.ViewState["pttkey"] = value; }
		}

		/// <summary>
		/// The key saved under PowerTool_PTInstanceID lets later requests without ptinstanceid,
		/// such as the Edit.aspx redirect, find the same instance. If neither source has a key,
		/// _ptikey stays null.
		/// </summary>
		protected override void ReadQueryString()
		{
			if (Request["ptinstanceid"] != null)
			{
				int instid = int.Parse(Request["ptinstanceid"]);
				_ptikey = new PowerToolInstanceKey(instid);
				Globals.LoginLevelData["PowerTool_PTInstanceID"] = _ptikey;
			}
			else
			{
				PowerToolInstanceKey ptikey
					= Globals.LoginLevelData["PowerTool_PTInstanceID"] as PowerToolInstanceKey;
				if (ptikey != null)
				{
					_ptikey = ptikey;
				}
			}
			base.ReadQueryString ();
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				PowerToolInstanceData instanceData = VSCBackend.GetPowerToolInstanceData(_ptikey);
				Globals.LoginLevelData["PowerToolName"] = instanceData.DisplayName + " " + instanceData.Version;
				// TypeID is kept in ViewState so postbacks can rebuild the options table in
				// RenderForm without fetching the instance again.
				TypeID = instanceData.TypeID;

				if (instanceData.InstanceData != null)
				{	
					IDictionary properties = (IDictionary)MinonexFormatter.Deserialize(instanceData.InstanceData);

					// OptionsTable is only assigned in RenderForm, so the child controls are
					// created before SetFormProperties uses it.
					EnsureChildControls();	// JIT
					OptionsTable.SetFormProperties(properties);
				}
			}
			base.OnLoad (e);
		}

		public override void RenderForm()
		{
			PowerToolXMLData ptxmldata = VSCBackend.GetPowerToolXMLData(TypeID);

			Html controller = new Html();

			OptionsTable = new OptionsFormTable(ptxmldata, new OptionsFormCondition(IsInSummary));
			OptionsTable.Title = ptxmldata.Name + " " + ptxmldata.Key.Version;
			OptionsTable.Mode = FormTableMode.ReadOnly;
			OptionsTable.HasButtons = false;
			OptionsTable.Command += new CommandEventHandler(this.HandleButtonClick);

			this.HelpId = "wvh_view_powertool_instance_overview";

			controller += OptionsTable;
			this.SetHtml(controller);
		}

		private static bool IsInSummary(PowerToolOption op)
		{
			return op.InSummary;
		}


		private void HandleButtonClick(object sender,CommandEventArgs e)
		{

			// Both redirects pass no query string. The target pages fall back to the instance and
			// type keys saved in login-level data.
			switch (e.CommandName)
			{
				case ("edit"):
					Response.Redirect("Edit.aspx");
					break;

				case ("cancel"):
					Response.Redirect("ListInstallations.aspx");
					break;
			}
		} //end of HandleButtonClick

	}

	/// <summary>
	/// Builds one row per option that passes the condition and is a single input, in option order.
	/// The optional sitename only feeds the sqldbuser suffix.
	/// </summary>
	class OptionsFormTable : FormTable
	{
		protected PowerToolXMLData _ptdata;
		protected OptionsFormCondition _cond;
		protected string _sitename;

		public OptionsFormTable(PowerToolXMLData ptdata, OptionsFormCondition cond)
		{
			_ptdata = ptdata;
			_cond = cond;
		}
		
		public OptionsFormTable(PowerToolXMLData ptdata, OptionsFormCondition cond, string sitename) : this(ptdata, cond)
		{	
			_sitename = sitename;
		}

		protected override void OnInit(EventArgs e)
		{
			foreach(PowerToolOption op in _ptdata.Options)
			{
				if (_cond(op) && op.Type == PowerToolOptionType.SingleInput)
				{

					if (op.Hidden)
						Rows.Add(new HiddenRow(op.Name));
					else
					{
						FormTableRow row = null;
						if (op.GetBoolProperty("password"))
						{
							// What we are doing is force renders the user to fill out subtable 2nd time. 
							if (op.Name == "instance_pass2")
							{
								// Required is compared as a string; only the exact text "yes" adds
								// FormTableFlags.Required, here and in the branches below.
								if (op.Required == "yes")
									row = new ConfirmPWRow(op.Name, op.Title, "instance_pass1", FormTableFlags.Required);
								else
									row = new ConfirmPWRow(op.Name, op.Title, "instance_pass1");
							}
							else
							{
								if (op.Required == "yes")
									row = new PasswordRow(op.Name, op.Title, FormTableFlags.Required);
								else
									row = new PasswordRow(op.Name, op.Title);
							}
						}
						else if (op.Name == "dbname")
						{
							if (op.Required == "yes")
								row = new PrefixTextBoxRow(op.Name, op.Title, FormTableFlags.Required);
							else
								row = new PrefixTextBoxRow(op.Name, op.Title);
						}
						else if (op.Name == "sqldbuser")
						{
							if (op.Required == "yes")
								row = new SuffixTextBoxRow(op.Name, op.Title, FormTableFlags.Required, "@" + _sitename);
							else
								row = new SuffixTextBoxRow(op.Name, op.Title, "@" + _sitename);
						}
						else if (op.Name == "static_info")
						{
							// Mode is read during Init, so it must be set before the table
							// initialises, as Overview.RenderForm does right after constructing
							// it. static_info is shown only in read-only mode and kept hidden
							// otherwise.
							if (Mode == FormTableMode.ReadOnly)
								row = new TextBoxRow(op.Name, op.Title);
							else
								row = new HiddenRow(op.Name);
						}
						else if (op.Name != "static_info")
						{
							if (op.Required == "yes")
								row = new TextBoxRow(op.Name, op.Title, FormTableFlags.Required);
							else
								row = new TextBoxRow(op.Name, op.Title);
						}

						if (row != null)
						{
							// Enable help for a PowerTool option
							if(op.HelpMsg!=null && op.HelpMsg!=string.Empty)
								row.EmbeddedHelpMsg = op.HelpMsg;
							Rows.Add(row);
						}
					} // if !op.Hidden
				} //if (_cond(op) && op.Type == PowerToolOptionType.SingleInput)
			}//foreach PowerToolOption
			
			base.OnInit(e);
		}
	}
}
