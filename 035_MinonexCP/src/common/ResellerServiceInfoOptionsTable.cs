namespace Minonex.CP.common
{
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI;
	using Minonex.CP.Lib;
	using Minonex.WVH;
	using Minonex.WVH.ServiceFrontendPlugin;

	public class ResellerServiceInfoOptionsTable : GenericServiceOptionsTable
	{
		private bool _isEditable = false;

		public ResellerServiceInfoOptionsTable(ResellerServiceInfo sinfo) : base(sinfo)
		{
		}

		public ResellerServiceInfoOptionsTable(ResellerServiceInfo sinfo,
			bool isEditable) : base(sinfo)
		{
			this._isEditable = isEditable;
		}

		/// <summary>
		/// Returns the ServiceInfo (inherited by this class from GenericServiceOptionsTable)
		/// cast as a ResellerServiceInfo object.
		/// </summary>
		protected ResellerServiceInfo ResellerServiceInfo
		{
			get
			{
				// Yields null if the bundle was not a ResellerServiceInfo, and the getters below
				// would then throw.
				return (this.ComponentBundle as ResellerServiceInfo);
			}
		}

		/// <summary>
		/// Builds a ServiceOptionsRow object which contains the info about
		/// the options associated to each service component in
		/// GenericServiceOptionsTable objects.
		/// </summary>
		/// <param name="title">the title for this row</param>
		/// <param name="options">collection of service component options</param>
		/// <param name="isComponent">whether this represents a component or server
		/// as it relates to the *Service Options* section of the Server Summary
		/// page.</param>
		/// <returns>the ServiceOptionsRow</returns>
		protected override ServiceOptionsRow CreateServiceOptionsRow(string title,
			ServiceComponentForm options, bool isComponent)
		{
			ServiceOptionsRow row = base.CreateServiceOptionsRow(title, options, isComponent);

            // Only component rows become selectable, and only when the table was built as
            // editable; server rows never do.
            if (this._isEditable)
			{
				if (isComponent)
				{
					row.IsSelectable = true;
				}
			}

			return (row);
		}

		protected override string GetServiceName()
		{
			// The display name is treated as a message ID and passed through localization.
			return (this._(this.ResellerServiceInfo.Service.ServiceDisplayName));
		}

		protected override string GetServiceVersion()
		{
			return (this.ResellerServiceInfo.Service.ServiceVersion);
		}

		protected override string GetServiceComponentName(ComponentData svccomp)
		{
			// Assumes every component is a ResellerServiceComponentData; any other type gives null
			// and a NullReferenceException.
			ResellerServiceComponentData resellersvccomp = svccomp as ResellerServiceComponentData;
			return (this._(resellersvccomp.DisplayName));
		}
	}
}
