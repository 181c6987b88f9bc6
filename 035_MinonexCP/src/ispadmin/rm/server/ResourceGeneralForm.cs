using System.Collections;
using Minonex.ResourceManager;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.rm.server
{
	/// <summary>A server's general data: its name, description, pool, warning level and how it is used.</summary>
	public class ResourceGeneralForm : FormTable
	{
		private int _poolId;

		public ResourceGeneralForm(int poolId)
		{
			_poolId = poolId;
			Rows.Add(new TextBoxRow("name", _("MSGID_681")));
			Rows.Add(new TextBoxRow("description", _("MSGID_535")));
			Rows.Add(new TextBoxRow("pool", _("MSGID_617")));
			Rows.Add(new TextBoxRow("warninglevel", _("MSGID_862")));
			Rows.Add(new TextBoxRow("state", _("MSGID_699")));
		}

		public void LoadForm(ResourceData resource)
		{
			ResourceDataAccessor accessor = new ResourceDataAccessor(resource);
			Hashtable values = new Hashtable();
			values["name"] = accessor.ResourceName;
			values["description"] = accessor.Description;
			values["warninglevel"] = accessor.WarningLevel + "%";
			SetFormProperties(values);
			UpdatePoolInfo(resource);
		}

		/// <summary>Shows the pool and the use of the server as they are now (after a change of its services).</summary>
		public void UpdatePoolInfo(ResourceData resource)
		{
			Hashtable values = new Hashtable();
			values["pool"] = resource.poolData != null ? resource.poolData.name : _poolId.ToString();
			switch (new ResourceDataAccessor(resource).State)
			{
				case ResourceDataAccessor.ResourceState.Dedicated: values["state"] = _("MSGID_694"); break;
				case ResourceDataAccessor.ResourceState.Free: values["state"] = _("MSGID_144"); break;
				default: values["state"] = _("MSGID_385"); break;
			}
			SetFormProperties(values);
		}
	}
}
