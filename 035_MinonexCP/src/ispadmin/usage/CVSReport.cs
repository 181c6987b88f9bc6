/*
 * Turns the quota records of one service component into comma-separated text lines, one per
 * record, each ending in CR LF and gathered in an ArrayList. The columns are the optional name and
 * domain, then service, component, quota description, units, limit, free, allocated and usage. On
 * appliances the free column is dropped, and the allocated column is dropped too unless the caller
 * is a reseller. Values are joined as they are, without quoting.
 */
using System.Collections;
using Minonex.ResourceManager;
using Minonex.Lib.UI.I18N;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.usage
{
	/// <summary>
	/// Summary description for CVSReport.
	/// </summary>
	internal class CVSReport
	{
		public CVSReport()
		{
		}

        public static string _(string str)
        {
            return GlobalStrings.GetString(str);
        }

		public static ArrayList RenderSingleComponentQuota(string service, string servicecomponent, QuotaData[] qlist, bool isReseller) 
		{
            // Passing empty name and domain leaves out those two leading columns.
            return RenderSingleComponentQuota("", "", service, servicecomponent, qlist, isReseller);
        }

		public static ArrayList RenderSingleComponentQuota(string name, string domain, string service, string servicecomponent, QuotaData[] qlist, bool isReseller) 
		{
            ArrayList list = new ArrayList();

			// A null or empty quota list returns null rather than an empty list.
			if(qlist==null||qlist.Length==0) return null;

            string       element;

            foreach (QuotaData qdata in qlist) {

                element = "";

                if (name != "") {
                    element += name + ",";
                }

                if (domain != "") {
                    element += domain + ",";
                }

                element += service + "," + servicecomponent + ",";

                element += qdata.quotaTypeData.description + ",";

                element += qdata.quotaTypeData.units + ",";

                // A null limit, allocated or usage value counts as 0.
                double   limit = (qdata.limit == null ? 0 : (double)qdata.limit);

                string   limitStr;

                if ((bool) qdata.isFinite) {
                    limitStr = limit.ToString();
                } else {
                    limitStr = _("MSGID_977"); // "Unlimited";
                }
                
                element  += limitStr + ",";

                double   allocated = 0;
                string      freeStr;

                // Resellers get the subAllocated figure, all other callers the allocated figure.
                if (isReseller) {
                    allocated = (qdata.subAllocated == null ? 0 : (double)qdata.subAllocated);
                } else {
                    allocated = (qdata.allocated == null ? 0 : (double)qdata.allocated);
                }

                if (!Globals.IsAppliance) {
                    if ((bool) qdata.isFinite) {
                        // A limit of 100 with 30 allocated gives a free column of 70.
                        freeStr = (limit - allocated).ToString();
                    } else {
                        freeStr = _("MSGID_977"); // "Unlimited";
                    }

                    element += freeStr + ",";
                }

                string    allocatedStr;
                allocatedStr   = _("MSGID_977");
                // A negative allocated amount is shown as the same unlimited text; zero and above
                // print as numbers.
                if (allocated >= 0) {
                    allocatedStr = allocated.ToString();
                }
                if (!Globals.IsAppliance || isReseller) {
                    element += allocatedStr + ",";
                }

                double    usage = (qdata.usage == null ? 0 : (double)qdata.usage);
                string    usageStr = usage.ToString();

                element += usageStr;

                element += "\r\n";

                list.Add(element);                
            }

            return list;
        }

	}
}
