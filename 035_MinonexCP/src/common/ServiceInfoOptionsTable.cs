/*
 * Supplies the service name, version and component names that the generic options table needs, all
 * read from the ServiceInfo bundle given to the base constructor. Display names go through _
 * before they are returned, but the version is returned unchanged. Rows are built by the base
 * class, and when the table is editable, component rows are also made selectable.
 */
using System;
using Minonex.CP.Service;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.common
{
	public class ServiceInfoOptionsTable : GenericServiceOptionsTable
	{
		#region Fields
		protected bool _isEditable;
		#endregion

		#region Constructors

		public ServiceInfoOptionsTable(ServiceInfo sinfo) : this(sinfo, false)
		{
		}

		public ServiceInfoOptionsTable(ServiceInfo sinfo, bool isEditable) : base(sinfo)
		{
			_isEditable = isEditable;
		}
		#endregion

		#region Properties

		protected ServiceInfo ServiceInfo
		{
			// The "as" cast gives null when the bundle is not a ServiceInfo, so every override
			// below then fails on its member access.
			get { return ComponentBundle as ServiceInfo; }
		}
		#endregion

		#region Methods

		protected override ServiceOptionsRow CreateServiceOptionsRow(string title, ServiceComponentForm options, bool isComponent)
		{
			ServiceOptionsRow row = base.CreateServiceOptionsRow(title, options, isComponent);

			// Only component rows become selectable, and only in editable mode. Non-component
			// rows, and every row of a read-only table, are returned exactly as the base built
			// them.
			if (_isEditable)
			{
				if (isComponent)
				{
					row.IsSelectable = true;
				}
			}
			return row;
		}

		protected override string GetServiceName()
		{
			return _(ServiceInfo.Service.DisplayName);
		}

		protected override string GetServiceVersion()
		{
			return (ServiceInfo.Service.Version);
		}

		protected override string GetServiceComponentName(ComponentData svccomp)
		{
			// Expects ServiceComponentData. Any other component type leaves svcCompData null, and
			// reading DisplayName then throws.
			ServiceComponentData svcCompData = svccomp as ServiceComponentData;
			return _(svcCompData.DisplayName);
		}

		#endregion
	}
}
