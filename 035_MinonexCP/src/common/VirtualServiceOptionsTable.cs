/*
 * Mirrors the plain service table for a VirtualServiceInfo bundle. The service name and version
 * come from its VirtualService viewed as GenericServiceData, and component names come from
 * VirtualServiceComponentData. Only the names are passed through _. The editable flag, fixed at
 * construction, decides whether component rows are marked selectable after the base builds them.
 */
using Minonex.CP.Service;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.common
{
	/// <summary>
	/// VirtualServiceOptionsTable displays the virtual service options. It supports editing <br/>
	/// of only the subcomponent options.
	/// </summary>
	public class VirtualServiceOptionsTable : GenericServiceOptionsTable
	{
		#region Fields
		protected bool _isEditable;
		#endregion

		#region Constructors

		public VirtualServiceOptionsTable(VirtualServiceInfo vsinfo) : this(vsinfo, false)
		{
		}

		public VirtualServiceOptionsTable(VirtualServiceInfo vsinfo, bool isEditable) : base(vsinfo)
		{
			_isEditable = isEditable;
		}
		#endregion

		#region Properties

		protected VirtualServiceInfo VirtualServiceInfo
		{
			// Null when the bundle given to the base is not a VirtualServiceInfo.
			get { return ComponentBundle as VirtualServiceInfo; }
		}
		#endregion

		#region Methods

		protected override ServiceOptionsRow CreateServiceOptionsRow(string title, ServiceComponentForm options, bool isComponent)
		{
			ServiceOptionsRow row = base.CreateServiceOptionsRow(title, options, isComponent);
			// With the single-argument constructor, isEditable is false, so every row stays
			// non-selectable.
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
			// The cast to GenericServiceData yields null for any other VirtualService type, and
			// the property read then throws. GetServiceVersion below has the same precondition.
			return _((VirtualServiceInfo.VirtualService as GenericServiceData).ServiceDisplayName);
		}

		protected override string GetServiceVersion()
		{
			return ((VirtualServiceInfo.VirtualService as GenericServiceData).ServiceVersion);
		}

		protected override string GetServiceComponentName(ComponentData svccomp)
		{
			VirtualServiceComponentData svcCompData = svccomp as VirtualServiceComponentData;
			// A component that is not VirtualServiceComponentData makes this cast null and the
			// next line throw.
			return _(svcCompData.DisplayName);
		}

		#endregion
	}
}
