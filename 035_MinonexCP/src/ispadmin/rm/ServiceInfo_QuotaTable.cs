/*
 * Feeds the generic quota table with one service's quota structure. It supplies the service name
 * and one entry for each quota type in each of the service's quota groups, and does the same for
 * each service component. Every entry built here is a finite quota with zero allocated, usage and
 * limit. MapQuotaTypes2QuotaData is virtual, so a subclass can replace these defaults with real
 * values.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections;

using Minonex.WVH;
using Minonex.ResourceManager;

using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.rm
{
    public class ServiceInfo_QuotaTable : GenericServiceQuotaTable
    {
        protected Minonex.WVH.ServiceInfo _ServiceInfo;

        public ServiceInfo_QuotaTable(Minonex.WVH.ServiceInfo rsinfo)
        {
            _ServiceInfo = rsinfo;
        }

        protected override String GetServiceName()
        {
            return _(_ServiceInfo.Service.DisplayName);
        }

        protected override QuotaData[] GetServiceQuotaDatas()
        {
            ArrayList vAList = new ArrayList();
            // Flattens all quota groups into one array, group by group, in their order.
            foreach (QuotaGroupDetails details in _ServiceInfo.QuotaGroups)
            {
                QuotaData[] qds = MapQuotaTypes2QuotaData(details.quotaGroup.id, details.quotaTypes);
                foreach (QuotaData qd in qds)
                {
                    vAList.Add(qd);
                }
            }

            return (QuotaData[])vAList.ToArray(typeof(QuotaData));
        }

        protected override object[] GetServiceComponentObjects()
        {
            return _ServiceInfo.ServiceComponents;
        }

        protected override String GetServiceComponentName(Object svccomp)
        {
            // Elements come from GetServiceComponentObjects, so each one is a
            // ServiceComponentData.
            ServiceComponentData scd = (ServiceComponentData)svccomp;
            return _(scd.DisplayName);
        }

        protected override QuotaData[] GetServiceComponentQuotaDatas(Object svccomp)
        {
            ServiceComponentData scd = (ServiceComponentData)svccomp;
            return MapQuotaTypes2QuotaData(scd.QuotaGroupID, scd.QuotaTypes);
        }

        protected virtual QuotaData[] MapQuotaTypes2QuotaData(String quotaGroupID, QuotaTypeData[] qtlist)
        {
            // One entry per quota type: group "g" with types "a" and "b" gives two entries, g/a
            // and g/b, each finite with limit 0. An empty type list gives an empty array.
            QuotaData[] qds = new QuotaData[qtlist.Length];
            Int32 qdidx = 0;
            foreach (QuotaTypeData qt in qtlist)
            {
                QuotaData qd = new QuotaData();
                qd.quotaGroupId = quotaGroupID;
                qd.quotaTypeId = qt.id;
                qd.quotaTypeData = qt;

                qd.allocated = 0.0;
                qd.usage = 0.0;
                qd.limit = 0.0;

                qd.isFinite = true;

                qds[qdidx++] = qd;
            }
            return qds;
        }
    }
}
