using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.rm
{
	/// <summary>What the pages show of a resource (server): its names and how it is used.</summary>
	public class ResourceDataAccessor
	{
		/// <summary>Dedicated: given whole to one child; Free: no allocations; Shared: serves several.</summary>
		public enum ResourceState { Free, Shared, Dedicated }

		private ResourceData _data;

		public ResourceDataAccessor(ResourceData data)
		{
			_data = data;
		}

		public int ResourceID { get { return _data.id; } }
		public string ResourceName { get { return _data.name; } }
		public string Description { get { return _data.description; } }
		public int WarningLevel { get { return _data.warningLevel; } }
		public string ServiceName { get { return _data.serviceName; } }

		public ResourceState State
		{
			get
			{
				if (_data.childId != null)
					return ResourceState.Dedicated;
				return _data.numAllocations == 0 ? ResourceState.Free : ResourceState.Shared;
			}
		}
	}
}
