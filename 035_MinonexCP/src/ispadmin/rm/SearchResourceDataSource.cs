/*
 * Feeds the resource search list by asking the provisioning engine for resources that match a
 * SearchObject. It turns each returned ResourceDetails into a DataTable row whose column names the
 * resource fliplist binds to. GetData records the search before anything reads ResourceDetails,
 * because that lazily loaded list passes it to getServerList and is then cached for the instance.
 * GetResourceData and GetSingleItemViewURL reuse the loaded list and the built table.
 * PoolResourcesDataSource keeps all of this and only swaps the engine call for one limited to a
 * single pool.
 */
namespace Minonex.CP.ispadmin.rm
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using Minonex.Lib;
    using Minonex.Lib.DataBase;
    using Minonex.Lib.UI;
    using Minonex.Suspendable;
    using Minonex.WVH;
    using Minonex.CP;
    using Minonex.CP.Lib;
    using Minonex.ResourceManager;
    using Minonex.CP.services;
    using Minonex.Lib.UI.Fliplist;

    public class SearchResourceDataSource : DBDataSource
    {
        private ResourceDetailsList m_ResourceDetails;
        protected SearchObject m_Search;

        /// <summary>
        /// Loaded on first access and reused afterwards; a failed load shows an error and leaves an
        /// empty list with totalCount 0, so callers see zero rows instead of an exception.
        /// </summary>
        private ResourceDetailsList ResourceDetails
        {
            get
            {
                if (m_ResourceDetails == null)
                {
                    try
                    {
                        m_ResourceDetails = getServerList();
                    }
                    catch (Exception e)
                    {
                        SetErrorMessage(_("MSGID_408"), e);
                        m_ResourceDetails = new ResourceDetailsList();
                        m_ResourceDetails.items = new ResourceDetails[] { };
                        m_ResourceDetails.totalCount = 0;
                    }
                }
                return m_ResourceDetails;
            }
        }

        protected override DataView GetData(SearchObject search)
        {
            // Must be stored first: the first read of ResourceDetails below calls getServerList,
            // which passes m_Search to the engine.
            m_Search = search;

            DataTable dt = new DataTable("Fliplist Data Table");
            dt.Columns.Add(new DataColumn("uid", typeof(int)));
            dt.Columns.Add(new DataColumn("ResourceName", typeof(string)));
            dt.Columns.Add(new DataColumn("PoolName", typeof(string)));
            dt.Columns.Add(new DataColumn("ResourceService", typeof(string)));
            dt.Columns.Add(new DataColumn("ResourceState", typeof(string)));
            dt.Columns.Add(new DataColumn("ChildRoleName", typeof(string)));
            dt.Columns.Add(new DataColumn("ResourceID", typeof(string)));
            dt.Columns.Add(new DataColumn("PoolID", typeof(string)));

            // The item count comes from the engine's totalCount, not from the number of rows built
            // here, so the two can differ.
            this.itemCount = ResourceDetails.totalCount;

            for (int i = 0; i < ResourceDetails.items.Length; i++)
            {
                ResourceDetails detail = ResourceDetails.items[i];
                ResourceData data = detail.Resource;

                ResourceDataAccessor accessor = new ResourceDataAccessor(data);
                DataRow row = dt.NewRow();
                // uid is the position within this returned batch, not the resource id, which goes
                // into ResourceID.
                row["uid"] = i;

                row["ResourceName"] = data.name;
                row["PoolName"] = data.poolData.name;
                ServiceComponentID serviceID = new ServiceComponentID(detail.Service.Name, detail.Service.Version);
                Minonex.WVH.ServiceFrontendPlugin.IPageNavigation serviceObject = ServiceManager.GetVirtualService(serviceID);
                // When no front-end plugin is registered for the service name and version, the
                // cell gets an empty string instead of an icon list.
                if (serviceObject != null)
                {
                    MinonexIconsList serviceList = new MinonexIconsList();
                    serviceList +=
                        new MinonexIcon(serviceObject.IconURL,
                            string.Format("{0} {1}", _(detail.Service.DisplayName), detail.Service.Version));
                    row["ResourceService"] = serviceList;
                }
                else
                {
                    row["ResourceService"] = "";
                }

                // Only dedicated resources show the child role name; a state outside the three
                // cases leaves both cells unset.
                switch (accessor.State)
                {
                    case ResourceDataAccessor.ResourceState.Dedicated:
                        row["ResourceState"] = _("MSGID_694");
                        row["ChildRoleName"] = data.childRoleName;
                        break;
                    case ResourceDataAccessor.ResourceState.Free:
                        row["ResourceState"] = _("MSGID_144");
                        row["ChildRoleName"] = "";
                        break;
                    case ResourceDataAccessor.ResourceState.Shared:
                        row["ResourceState"] = _("MSGID_385");
                        row["ChildRoleName"] = "";
                        break;
                    default:
                        break;
                }
                             
                // Ids are stored as strings so they can go straight into link URLs and be compared
                // in GetResourceData.
                row["ResourceID"] = data.id.ToString();
                row["PoolID"] = data.poolId.ToString();
              
                dt.Rows.Add(row);
            }
            return dt.DefaultView;
        }

        /// <summary>
        /// Linear search over the loaded list by the string form of the id, returning null when
        /// nothing matches; reading ResourceDetails here triggers the load if GetData has not run
        /// yet.
        /// </summary>
        public ResourceData GetResourceData(string RID)
        {
            foreach (ResourceDetails info in ResourceDetails.items)
            {
                if(info.Resource.id.ToString().Equals(RID))
                {
                    return info.Resource;
                }
            }
            return null;
        }


        /// <summary>
        /// Builds the overview link from the first table row's ResourceID.
        /// </summary>
        public override string GetSingleItemViewURL()
        {
            if (this.DataView != null && this.DataView.Table != null && (this.DataView.Table.Rows[0] != null))
            {
                string url;
                url = "resource_overview.aspx?ResourceID=" + this.DataView.Table.Rows[0]["ResourceID"].ToString();
                return url;
            }

            return null;
        }

        /// <summary>
        /// Return list of servers.
        /// </summary>
        protected virtual ResourceDetailsList getServerList()
        {
            IProvEngineConn connection = ConnectionManager.CurrentProvEngine();
            ResourceDetailsList details = connection.ListResources(m_Search, true, true, true);
            return details;
        }

    }


    /// <summary>
    /// Lists the resources of one pool, identified by the id given to the constructor.
    /// </summary>
    public class PoolResourcesDataSource : SearchResourceDataSource
    {
        private int _poolID;

        public int PoolID
        {
            get { return _poolID; }
            set { _poolID = value; }
        }

        public PoolResourcesDataSource(int poolid)
        {
            PoolID = poolid;
        }

        protected override ResourceDetailsList getServerList()
        {
            IProvEngineConn connection = ConnectionManager.CurrentProvEngine();

            // Create a PoolData object
            PoolData pool = new PoolData();
            // Only the id is filled in on this PoolData; no other pool fields are sent from here.
            pool.id = this.PoolID;

            ResourceDetailsList details = connection.ListResourcesInPool(m_Search, pool, true, true, true);
            return details;
        }
    }
}
