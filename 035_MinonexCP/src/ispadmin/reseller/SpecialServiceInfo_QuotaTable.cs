/*
 * Extends the service quota table so its rows show a reseller's own quota values instead of the
 * zero defaults. The constructors collect the reseller's service-level and component-level quotas
 * into _capacity, keyed by quota group and type. MapQuotaTypes2QuotaData then swaps in the
 * matching entry for each default that the base class builds.
 */
using System;
using System.Collections;

using Minonex.Lib.UI;

using Minonex.WVH;
using Minonex.ResourceManager;
using Minonex.CP.ispadmin.rm;

namespace Minonex.CP.ispadmin.reseller
{
    #region SpecialServiceInfo_QuotaTable Class
    public class SpecialServiceInfo_QuotaTable : ServiceInfo_QuotaTable
    {
        /// <summary>
        /// Maps upper-case "GROUP;TYPE" keys to QuotaData; for equal keys, the entry stored last
        /// wins.
        /// </summary>
        protected Hashtable _capacity;

        public SpecialServiceInfo_QuotaTable(Minonex.WVH.ServiceInfo sinfo, ResellerServiceInfo rsinfo) : base(sinfo)
        {
            _capacity = new Hashtable();
            DigestCapacity(rsinfo);
        }

        /// <summary>
        /// Entries are digested in array order, so a later service's quota replaces an earlier one
        /// with the same group and type.
        /// </summary>
        public SpecialServiceInfo_QuotaTable(Minonex.WVH.ServiceInfo sinfo, ResellerServiceInfo[] Capacity) : base(sinfo)
        {
            _capacity = new Hashtable();    
            foreach (ResellerServiceInfo rsinfo in Capacity)
            {
                DigestCapacity(rsinfo);
            }
        }

        protected virtual void DigestCapacity(ResellerServiceInfo rsinfo)
        {
            // Null entries are skipped; ServiceComponents is iterated without a null check, so it
            // must be set.
            if (rsinfo == null)
                return;

            if (rsinfo.Quotas != null)
            {
                foreach (QuotaData qd in rsinfo.Quotas)
                {
                    _capacity[QGQT2String(qd)] = qd;
                }
            }

            // Component quotas are stored after the service quotas, so they replace service
            // entries with the same key.
            foreach (ResellerServiceComponentData  rscd in rsinfo.ServiceComponents)
            {
                if (rscd.Quotas != null)
                {
                    foreach (QuotaData qd in rscd.Quotas)
                    {
                        _capacity[QGQT2String(qd)] = qd;
                    }
                }
            }
        }

        protected override QuotaData[] MapQuotaTypes2QuotaData(String quotaGroupID, QuotaTypeData[] qtlist)
        {
            QuotaData[] qds = base.MapQuotaTypes2QuotaData(quotaGroupID, qtlist);
            for (int i = 0; i < qds.Length; i++)
            {
                // Types with no stored reseller quota keep the base default of zero.
                QuotaData qd = _capacity[QGQT2String(qds[i])] as QuotaData;
                if (qd != null)
                {
                    qds[i] = qd;
                }
            }
            return qds;
        }

        protected static String QGQT2String(QuotaData qd)
        {
            // For example, group "web" and type "Disk" give "WEB;DISK", so lookups ignore case.
            return String.Format("{0};{1}", qd.quotaGroupId, qd.quotaTypeId).ToUpper();
        }
    }
    #endregion    // SpecialServiceInfo_QuotaTable Class
}
