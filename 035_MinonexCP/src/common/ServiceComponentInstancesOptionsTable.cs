namespace Minonex.CP.common
{
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI;
	using Minonex.CP.Lib;
	using Minonex.WVH;
	using Minonex.WVH.ServiceFrontendPlugin;

	/// <summary>
	/// ServiceComponentInstancesOptionsTable
	/// </summary>
	public class ServiceComponentInstancesOptionsTable : GenericServiceOptionsTable
	{
		/// <summary>
		/// ServiceComponentInstancesOptionsTable
		/// </summary>
		/// <param name="sinfo"></param>
		public ServiceComponentInstancesOptionsTable(ServiceInfo sinfo) : base(sinfo)
		{
		}

		/// <summary>
		/// ServiceInfo
		/// </summary>
		protected ServiceInfo ServiceInfo
		{
			get
			{
				// Null unless the table was constructed from a ServiceInfo.
				return (this.ComponentBundle as ServiceInfo);
			}
		}

		/// <summary>
		/// CreateServiceOptionsRow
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
			// Adds nothing to the base row and leaves it non-selectable; unlike the reseller
			// table, this one has no editable mode.
			ServiceOptionsRow row = 
				base.CreateServiceOptionsRow(title, options, isComponent);

			return (row);
		}

		/// <summary>
		/// GetServiceName
		/// </summary>
		/// <returns></returns>
		protected override string GetServiceName()
		{
			// Uses Service.DisplayName here, while the reseller table uses ServiceDisplayName on a
			// different service type.
			return (this._(this.ServiceInfo.Service.DisplayName) );
		}

		/// <summary>
		/// GetServiceVersion
		/// </summary>
		/// <returns></returns>
		protected override string GetServiceVersion()
		{
			return (this.ServiceInfo.Service.Version);
		}

		/// <summary>
		/// GetServiceComponentName
		/// </summary>
		/// <param name="svccomp"></param>
		/// <returns></returns>
		protected override string GetServiceComponentName(ComponentData svccomp)
		{
			// Expects ServiceComponentData; any other component type gives null and the next line
			// throws.
			ServiceComponentData cData = svccomp as ServiceComponentData;
			return (this._(cData.DisplayName));            
		}
	}
}
