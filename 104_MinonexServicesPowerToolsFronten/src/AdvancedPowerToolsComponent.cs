/*
 * Shows a checkbox list of power tools for a service component in add, edit or overview mode, and
 * converts between that form and a configuration dictionary whose "PowerToolList" entry is an int
 * array of tool type IDs. The full constructor fetches the tool list from the provisioning engine
 * and keeps any saved configuration. Each Prepare*Form method records the mode, builds the table
 * through PrepareFormTable and adds it as a child control. GetData and SetData read the table from
 * Controls[0], so a form must be prepared before either is called.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using ServiceFrontendPlugin = Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.PowerTools.Frontend
{
	public class AdvancedPowerToolsComponent : ServiceComponentForm
	{
		public ServiceFrontendPlugin.ContextObject.Operation InvocationContext;

		/// <summary>
		/// Filled only by the four-argument constructor; the form builder, SetData and
		/// LoadDefaultData all iterate it.
		/// </summary>
		private PowerToolData[] toolList;

		private FormTableMode CurrentMode;
		/// <summary>
		/// Saved configuration from the virtual service component data; it stays null when none was
		/// passed, and then inactive tools get no row.
		/// </summary>
		private EDictionary PowerToolConfig;

		public AdvancedPowerToolsComponent( Modes mode, ServiceFrontendPlugin.ContextObject.Operation InvocationContext )
			: base( mode )
		{
			this.InvocationContext = InvocationContext;
		}

		public AdvancedPowerToolsComponent( Modes mode, ServiceFrontendPlugin.ContextObject.Operation InvocationContext, ServiceComponentKey scKey, VirtualServiceComponentData VSCData ) : this( mode, InvocationContext )
		{
			this.InvocationContext = InvocationContext;
			Minonex.WVH.IProvEngine provEng = Minonex.CP.ConnectionManager.CurrentProvEngine();
			// Calls the service method by name and casts the returned object straight to a tool
			// data array.
			this.toolList = (PowerToolData[])provEng.InvokeSvcMethodOnServiceComponent( scKey, "GetPowerToolDataList", new object[] {} );

			if ( VSCData != null )
			{
				PowerToolConfig = ((Minonex.WVH.ConfigData)VSCData).config;
			}
		}

		public override string ServiceComponentName
		{
			get
			{
				return "Not used";
			}
		}

		public override ServiceComponentID ServiceComponentID
		{
			get
			{
				return null;
			}
		}

		protected override void PrepareAddForm()
		{
			CurrentMode = FormTableMode.Add;
			FormTable FormTable = PrepareFormTable();
			FormTable.Mode = FormTableMode.Add;
			this.Controls.Add( FormTable );
		}

		protected override void PrepareEditForm()
		{
			CurrentMode = FormTableMode.Edit;
			FormTable FormTable = PrepareFormTable();
			FormTable.Mode = FormTableMode.Edit;
			this.Controls.Add( FormTable );
		}

		protected override void PrepareOverviewForm()
		{
			CurrentMode = FormTableMode.Overview;
			FormTable FormTable = PrepareFormTable();
			FormTable.Mode = FormTableMode.Overview;
			this.Controls.Add( FormTable );
		}

		private FormTable PrepareFormTable()
		{
			FormTable FormTable = new FormTable();
			FormTable.HasButtons = false;

			// An active tool (Status true) always gets an editable row. An inactive tool gets a
			// row only in edit or overview mode, and only when its ID is in the saved
			// "PowerToolList". That row is disabled in edit mode and static in overview, so a tool
			// already chosen stays visible but cannot be changed.
			foreach ( PowerToolData PowerToolData in toolList )
			{
				if ( PowerToolData.Status )
				{
					CheckBoxRow PowerToolRow = new CheckBoxRow( "powertool_" + PowerToolData.TypeID.ID.ToString(),
						PowerToolData.DisplayName + " " + PowerToolData.Version, Globals.LoginLevelData[ "IconPath" ].ToString() );
					FormTable.Rows.Add( PowerToolRow );
				}
				else if ( PowerToolConfig != null )
				{
					if ( CurrentMode == FormTableMode.Edit || CurrentMode == FormTableMode.Overview )
					{
						// Scans the saved ID array and adds a row for each entry that matches this
						// tool's ID.
						for ( int i = 0; i < ((Array)PowerToolConfig["PowerToolList"]).Length; i++ )
						{
							if ( ((int[])PowerToolConfig["PowerToolList"])[i] == PowerToolData.TypeID.ID )
							{
								CheckBoxRow PowerToolRow = new CheckBoxRow( "powertool_" + PowerToolData.TypeID.ID.ToString(),
									PowerToolData.DisplayName + " " + PowerToolData.Version, Globals.LoginLevelData[ "IconPath" ].ToString() );
								if ( CurrentMode == FormTableMode.Edit )
								{
									PowerToolRow.EditStyle = FormTableRowStyle.Disabled;
								}
								else
								{
									PowerToolRow.EditStyle = FormTableRowStyle.Static;
								}
								FormTable.Rows.Add( PowerToolRow );
							}
						}
					}
				}
			}

			return FormTable;
		}

		protected override IDictionary GetData()
		{
			FormTable FormTable = (FormTable)this.Controls[ 0 ];

			ArrayList ToolList = new ArrayList();

			IDictionary ips = FormTable.GetFormProperties();
			IDictionaryEnumerator ipsEnum = ips.GetEnumerator();
			while ( ipsEnum.MoveNext() )
			{
				String property = ipsEnum.Key as string;
				if ( property.StartsWith( "powertool_" ) == true )
				{
					Boolean Checked = (Boolean)ipsEnum.Value;
					if ( Checked == true )
					{
						// Strips the ten-character "powertool_" prefix, so key "powertool_42"
						// yields ID 42; only checked boxes are collected.
						int PowerToolID = Int32.Parse( property.Substring( 10 ) );
						ToolList.Add( PowerToolID );
					}
				}
			}

			Hashtable retData = new Hashtable();
			retData["PowerToolList"] = (int[])ToolList.ToArray( typeof( System.Int32 ) );

			return retData;
		}

		protected override void SetData( IDictionary prop)
		{
			FormTable FormTable = (FormTable)this.Controls[ 0 ];

			Hashtable CurrentData = new Hashtable();
			// Every known tool starts unchecked so that boxes not in the saved list are cleared,
			// and then each saved ID is switched on; a saved ID missing from toolList still gets
			// an entry.
			foreach( PowerToolData PowerTool in toolList )
			{
				CurrentData["powertool_" + PowerTool.TypeID.ID.ToString()] = false;
			}

			// set the property for a smooth zero-nav always. A null prop is a valid case.
			if ( prop != null )
			{
				object dPropertyValue = prop[ "PowerToolList" ];

				if ( dPropertyValue != null )
				{
					int[] PowerTools = (int[])dPropertyValue;

					foreach ( int PowerTool in PowerTools )
					{
						CurrentData["powertool_" + PowerTool.ToString()] = true;
					}
				}
			}

			FormTable.SetFormProperties( CurrentData );
			return;
		}

		public override IDictionary LoadDefaultData()
		{
			ArrayList ToolList = new ArrayList();

			// In add mode every listed tool is preselected; in other modes the result holds an
			// empty int array rather than null.
			if ( Mode == Modes.Add )
			{
				foreach ( PowerToolData PowerToolData in toolList )
				{
					ToolList.Add( PowerToolData.TypeID.ID );
				}
			}

			Hashtable retData = new Hashtable();
			retData["PowerToolList"] = (int[])ToolList.ToArray( typeof( System.Int32 ) );

			return retData;
		}
	}
}
