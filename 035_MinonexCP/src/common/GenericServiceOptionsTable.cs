/*
 * Builds an options table for one service bundle: one row for the service itself and one row per
 * component, each wrapping a form made by a delegate, and then reads and writes the configuration
 * dictionaries held by those rows. Subclasses set ServiceFormCreator and
 * ServiceComponentFormCreator and supply the service name, version and component names before
 * CreateChildControls runs. CreateChildControls keeps the component rows in a hashtable keyed by
 * ServiceComponentID. It also attaches a checkbox validator that holds each row's selection box.
 * Every config getter and setter calls EnsureChildControls first, so the rows exist before they
 * are read or written.
 */
using System;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.common
{
	public abstract class GenericServiceOptionsTable : MinonexTable, IServiceOptionsTable, INamingContainer, IHelp
	{
		#region Constructor, declarations
		/// <summary>
		/// Only stores the bundle and defaults; rows are built later by CreateChildControls. The
		/// EnforceAtLeastOneComponent setter runs here while _validator is still null, so it only
		/// records the flag.
		/// </summary>
		public GenericServiceOptionsTable(ComponentBundle service)
		{
			_service = service;
			_serviceRow = null;
			_componentRows = new Hashtable();
			HasButtons = false;
			EnforceAtLeastOneComponent = true;
			_validator = null;
		}

		//the factory which creates the service options form:
		public ServiceOptionsFormCreator ServiceFormCreator
		{
			get
			{
				return _ServiceFormCreator;
			}
			set
			{
				_ServiceFormCreator = value;
			}
		}

		//the factory which creates the service component options form:
		public ServiceComponentOptionsFormCreator ServiceComponentFormCreator
		{
			get
			{
				return _ServiceComponentFormCreator;
			}
			set
			{
				_ServiceComponentFormCreator = value;
			}
		}

		//true we should display buttons; false we should not
		public bool HasButtons
		{		
			get
			{
				return _hasButtons;	
			}
			set
			{
				_hasButtons = value;
			}
		}	
		
		//the commanding event for the submit button:
		public CommandEventHandler Command
		{
			get
			{
				return _command;
			}
			set
			{
				_command = value;
			}
		}

		/// <summary>
		/// Setting this after child controls exist turns the live validator on or off at once;
		/// setting it before is copied onto the validator at the end of CreateChildControls.
		/// </summary>
		public bool EnforceAtLeastOneComponent 
		{
			get 
			{
				return _atLeastOne;
			}
			set 
			{
				_atLeastOne = value;
				if (_validator != null)
				{
					_validator.Enabled = _atLeastOne;
				}
			}
		}

		private ServiceOptionsFormCreator _ServiceFormCreator;
		private ServiceComponentOptionsFormCreator _ServiceComponentFormCreator;

		private bool _hasButtons;
		private CommandEventHandler _command;
		private bool	_atLeastOne;

		/// <summary>
		/// Null until CreateChildControls creates it.
		/// </summary>
		protected HtmlInputCheckBoxValidator _validator;

		#endregion Constructor, declarations

		#region Component accessors

		protected ComponentBundle ComponentBundle
		{
			get
			{
				return _service;
			}
		}

		#endregion Component accessors

		#region Setting/getting configurations

		//
		// IServiceOptionsTable methods
		//
		
		public virtual void SetServiceConfig(ComponentBundle svc)
		{
			// Forwards only the bundle's Data.config to the dictionary overload.
			SetServiceConfig(svc.Data.config);
		}

		/// <summary>
		/// Returns null when no service row was built, which happens when ServiceFormCreator is
		/// unset or the service plugin is missing.
		/// </summary>
		public virtual EDictionary GetServiceConfig()
		{
			EnsureChildControls();
			if (_serviceRow != null)
			{
				return _serviceRow.Config;
			}
			return null;
		}
		
		public virtual void SetServiceConfig(EDictionary config)
		{
			EnsureChildControls();
			if (_serviceRow != null)
				_serviceRow.Config = config;
		}

		/// <summary>
		/// Components with no row (skipped while building) are ignored silently; a found row gets
		/// the config and is marked as selected.
		/// </summary>
		public virtual void SetServiceComponentConfig(ComponentData data)
		{
			ServiceOptionsRow row = FindServiceOptionsRowForComponent(data);

			if (row != null)
			{
				row.Config = data.config;
				row.Selected = true;
			}
		}

		/// <summary>
		/// The incoming dictionary is keyed by the integer ComponentID.ID, not by
		/// ServiceComponentID; rows whose entry is missing or not an EDictionary keep their current
		/// config and selection.
		/// </summary>
		public virtual void SetServiceComponentConfigs(IDictionary dict)
		{
			EnsureChildControls();

			foreach (ServiceOptionsRow row in _componentRows.Values)
			{
				int cid = row.ComponentID.ID;
				EDictionary config = dict[cid] as EDictionary;
				if (config != null)
				{
					row.Config = config;
					row.Selected = true;
				}
			}
		}

		public virtual IDictionary GetServiceComponentConfigs()
		{
			EnsureChildControls();
			IDictionary dict = new Hashtable();
			foreach (ServiceOptionsRow row in _componentRows.Values)
			{
				// Rows that cannot be selected (read-only forms) are always returned; selectable
				// rows only when checked. With one read-only row and two checkable rows of which
				// one is checked, the result holds two entries keyed by ComponentID.ID.
				if ( !row.IsSelectable || (row.IsSelectable && row.Selected) )
				{
					dict[row.ComponentID.ID] = row.Config;
				}
			}
			return dict;
		}

		//
		// Helper Function: given a ComponentData from a plan, return the corresponding
		// ServiceOptionsRow
		//
		protected virtual ServiceOptionsRow FindServiceOptionsRowForComponent(ComponentData data)
		{
			EnsureChildControls();
			// The key is built from name and version exactly as in CreateChildControls, so lookups
			// match only rows stored with the same pair.
			ServiceComponentID svccompid = new ServiceComponentID(data.ComponentName, data.ComponentVersion);
			return _componentRows[svccompid] as ServiceOptionsRow;
		}
	
		//
		// delegates to a function which can get the defaults for services
		//
		private ServiceComponentForm GetServiceOptionsForm()
		{
			// Invoked without a null check; CreateChildControls checks ServiceFormCreator before
			// calling this.
			return ServiceFormCreator(_service);
		}

		//
		// delegates to a function which can get the defaults for service components
		//
		private ServiceComponentForm GetServiceComponentOptionsForm(ComponentData svccomp)
		{
			// This exception is not one of those caught in CreateChildControls, so a missing
			// component creator stops the whole table from building.
			if (ServiceComponentFormCreator == null)
			{
				throw new InternalErrorException(_("MSGID_268"));
			}
			return ServiceComponentFormCreator(svccomp);
		}

		/// <summary>
		/// Rows are appended in display order: title, optional subtitle, service row, component
		/// rows, buttons; the validator goes into the title cell last because it needs the
		/// collected checkboxes.
		/// </summary>
		protected override void CreateChildControls()
		{
			TitleTableRow title = new TitleTableRow();
			title.Text = Title;
			title.ColumnSpan = 3;
			if (Help != null)
				title.HelpControl = CreateHelpControl();
			Rows.Add(title);
			ArrayList checkboxes = new ArrayList();

			TableRow trselect;
			TableCell tdSelectable;

			if (_hasButtons)
			{
				trselect = new TableRow();
				Rows.Add(trselect);
				trselect.CssClass = "tableContent-subTitle";
				tdSelectable = TextCell(_("MSGID_551"));
				tdSelectable.ColumnSpan = 3;
				trselect.Cells.Add(tdSelectable);
			}

			//
			// Make the Service Row
			//
			try
			{
				if (ServiceFormCreator != null)
				{
					ServiceComponentForm serformoptions = GetServiceOptionsForm();
					// Passing false keeps the service row from ever being marked non-selectable by
					// RenderSingleOptions.
					_serviceRow = RenderSingleOptions(_("MSGID_1013"), serformoptions, false);
					_serviceRow.CssClass = "tableContent-rowDivider-a";
				}
			}
			catch (PluginMissingException)
			{
				// don't show the plan if there's no plugin
			}
			//
			// Make each ServiceComponent Row
			//
			_componentRows = new Hashtable();
			int count = 0;
			string cssClass;
			bool bMandatory = false;
			foreach (ComponentData svccomp in (ComponentBundle.ComponentList))
			{
				// Striping follows list position, not rows shown: count rises even for components
				// later skipped by an exception, so with components 0, 1, 2 where 1 is skipped,
				// rows 0 and 2 both get rowDivider-b.
				if (count%2==0)
				{
					cssClass = "tableContent-rowDivider-b";
				}
				else
				{
					cssClass = "tableContent-rowDivider-a";
				}
				count++;

				ServiceComponentID svccompid = new ServiceComponentID(svccomp.ComponentName, svccomp.ComponentVersion);
				string displayname = GetServiceComponentName(svccomp);

				try
				{
					ServiceComponentForm sercompform = GetServiceComponentOptionsForm(svccomp);
					ServiceOptionsRow servicerow = RenderSingleOptions(displayname, sercompform, true);
					//to let reseller can check the mandatory components through plan
					foreach(ComponentData cData in _service.ComponentList) 
					{
						// Matches on component name only, ignoring version, and the break makes
						// the first match decide the checkbox state.
						if(svccomp.ComponentName.Equals(cData.ComponentName)) 
						{
							// Exact type comparison, so subclasses of these three data types take
							// none of these branches.
							if(cData.GetType() == typeof(VirtualServiceComponentData))
							{
								bMandatory = ((VirtualServiceComponentData)cData).IsMandatory;
							}
							else if(cData.GetType() == typeof(ServiceComponentData))
							{
								bMandatory = ((ServiceComponentData)cData).IsMandatory;
							}
							else if(cData.GetType() == typeof(ResellerServiceComponentData))
							{
								bMandatory = ((ResellerServiceComponentData)cData).IsMandatory;
							}
							// A mandatory component's box is checked and disabled so it cannot be
							// cleared.
							servicerow.SelectionBox.Disabled = bMandatory;
							servicerow.SelectionBox.Checked = bMandatory;
							break;
						}
					}
					servicerow.CssClass = cssClass;
					servicerow.ComponentID = svccomp.ComponentID;
					// Only rows that have a selection box take part in the at-least-one check.
					if (servicerow.SelectionBox != null)
					{
						checkboxes.Add(servicerow.SelectionBox);
					}
					// Stored only when the form was created without error, so skipped components
					// never appear to the config getters and setters.
					_componentRows[svccompid] = servicerow;
				}
				catch (PluginMissingException)
				{
					// don't show the plan if there's no plugin
				}
				catch (ServiceComponentDisabledException)
				{
					// don't show the plan if it's disabled at this level (ie. disabled for this user)
				}
			}

			if (_hasButtons)
			{
				RenderButtons();
			}

			// The error message depends on whether any selectable checkbox exists; Display None
			// keeps it from rendering inline next to the title.
			_validator = new HtmlInputCheckBoxValidator();
			_validator.CheckBoxList = checkboxes;
			if (checkboxes.Count > 0)
			{
				_validator.ErrorMessage = _("MSGID_1187");
			} 
			else 
			{
				_validator.ErrorMessage = _("MSGID_224");
			}
			_validator.Display = ValidatorDisplay.None;
			title.Cells[0].Controls.Add(_validator);
			_validator.Enabled = EnforceAtLeastOneComponent;
		}

		//returns title for table
		public virtual string Title
		{
			get
			{
				// Joins name and version with a space, for example "Mail 2.0".
				return String.Format("{0} {1}", GetServiceName(), GetServiceVersion());
			}
		}

		protected abstract string GetServiceName();
		protected abstract string GetServiceVersion();
		protected abstract string GetServiceComponentName(ComponentData svccomp);

		/// <summary>
		/// A component whose form is in ReadOnly mode becomes non-selectable, which makes
		/// GetServiceComponentConfigs include it unconditionally.
		/// </summary>
		protected virtual ServiceOptionsRow RenderSingleOptions(string title, ServiceComponentForm options, bool isComponent)
		{
			ServiceOptionsRow row = CreateServiceOptionsRow(title, options, isComponent);
			if (isComponent && options != null && options.Mode.Equals(ServiceComponentForm.Modes.ReadOnly))
				row.IsSelectable = false;
			Rows.Add(row);
			return row;
		}

		/// <summary>
		/// Overridable factory so subclasses can supply a derived row type.
		/// </summary>
		protected virtual ServiceOptionsRow CreateServiceOptionsRow(string title, ServiceComponentForm options, bool isComponent)
		{
			return new ServiceOptionsRow(title, options);
		}

		protected static TableCell TextCell(string text)
		{
			TableCell cell = new TableCell();
			Label label = new EncLabel(text);
			label.CssClass = "subhead";
			cell.Controls.Add(label);
			return cell;
		}

		/// <summary>
		/// Adds a centered save and cancel pair; cancel sets CausesValidation false so the
		/// at-least-one check cannot block it.
		/// </summary>
		protected virtual void RenderButtons()
		{
			TableRow row = new TableRow();
			row.CssClass = "tableContent-subTitle";
			Rows.Add(row);
			TableCell cell = new TableCell();
			cell.ColumnSpan = 3;
			cell.HorizontalAlign = HorizontalAlign.Center;
			row.Cells.Add(cell);

			Button button = new Button();
			cell.Controls.Add(button);
			button.Text = _("MSGID_920");
			button.Command += new CommandEventHandler(Button_Command);
			button.CssClass = "button";
			button.Width = Unit.Pixel(100);
			button.CommandName = "save";
			cell.Controls.Add(HtmlUtil.nbsp());
			button = new Button();
			cell.Controls.Add(button);
			button.Text = _("MSGID_395");
			button.Command += new CommandEventHandler(Button_Command);
			button.CssClass = "button";
			button.Width = Unit.Pixel(100);
			button.CausesValidation = false;
			button.CommandName = "cancel";
		}

		/// <summary>
		/// Both buttons forward here with their CommandName ("save" or "cancel"); with no Command
		/// handler assigned the click does nothing.
		/// </summary>
		private void Button_Command(object sender, CommandEventArgs e)
		{
			if (Command != null)
			{
				Command(sender, e);
			}
		}

		/// <summary>
		/// Returns an empty cell when Help is null.
		/// </summary>
		public virtual TableCell RenderHelp()
		{
			TableCell cell = new TableCell();
			if (Help != null)
			{
				cell.Attributes.Add("align", "right");
				cell.Controls.Add(CreateHelpControl());
			}
			return cell;
		}
		
		/// <summary>
		/// Falls back to an empty literal so callers can always add the result to a control tree.
		/// </summary>
		protected virtual Control CreateHelpControl()
		{
			if (Help == null)
			{
				return new LiteralControl("");
			}
			else
			{
				HelpAnchor anchor = Help.getAnchor();
				anchor.Attributes.Add("align", "right");
				return anchor;
			}
		}

		private ComponentBundle _service;
		private ServiceOptionsRow _serviceRow;
		private IDictionary _componentRows;

		private IContextHelp m_HelpAnchor;
		public IContextHelp Help
		{
			get
			{
				return m_HelpAnchor;
			}
			set
			{
				m_HelpAnchor = value;
			}
		}


		#endregion Setting/getting configurations
	}
}
