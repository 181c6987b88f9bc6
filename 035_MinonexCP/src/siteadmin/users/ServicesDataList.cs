/*
 * Paged data source over an array of VirtualServiceComponentData. One constructor fills it with
 * two hard-coded components, and the other takes a given array; both point m_DataSource at the
 * same array. SetActualDataSource copies whatever object array m_DataSource holds into a typed
 * array. GetPage turns one page of that array into a DataTable of index, name, version and a
 * name-version key.
 */
using System;
using System.Collections;
using System.Data;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.Exceptions;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.users
{
    public class ServicesDataList : DataSource
    {
        private VirtualServiceComponentData[] m_ServicesList;
        private string SiteName;

        public ServicesDataList(string sitename)
        {
            try{
            //load resource
            SiteName = sitename;
            m_ServicesList = GetServicesList();

            m_DataSource = m_ServicesList;
            }
            catch(Exception e)
            {
                // On failure an error message is recorded and the list becomes empty, so ItemCount
                // is 0.
                SetErrorMessage(_("MSGID_249"), e);
                m_ServicesList = new VirtualServiceComponentData[0];
                m_DataSource = m_ServicesList;
            }
        }
        public ServicesDataList(VirtualServiceComponentData[] services)
        {
            try{
            //load resource
            m_ServicesList = services;

            m_DataSource = m_ServicesList;
            }
            catch(Exception)
            {
                // A null list makes ItemCount fall back to 0 through its catch.
                m_ServicesList = null;
                m_DataSource = null;
            }
        }

        private VirtualServiceComponentData[] GetServicesList()
        {
            // Both entries are built from one Hashtable whose values are changed between the two
            // constructor calls.
            VirtualServiceComponentData[] list = new VirtualServiceComponentData[2];

            Hashtable info = new Hashtable();

            info["Name"] = "IIS FTP";
            info["Version"] = "5.0";
            list[0] = new VirtualServiceComponentData(info);

            info["Name"] = "MS Exchange";
            info["Version"] = "5.0";
            list[1] = new VirtualServiceComponentData(info);;

            return list;
        }

        private string GenerateUID(string name, string version)
        {
            return name + "-" + version;
        }

        //usage based user datalist
        public override void SetActualDataSource()
        {
            // Requires m_DataSource to be an object array of VirtualServiceComponentData; any
            // other type makes a cast throw.
            m_ServicesList = new VirtualServiceComponentData[((object[])m_DataSource).Length];
            for (int i = 0; i < ((object[])m_DataSource).Length; i++)
                    m_ServicesList[i] =
                            (VirtualServiceComponentData)((object[])m_DataSource)[i];
            m_DataSource = m_ServicesList;
        }
        //datalist base
        public override int ItemCount
        {
            get
            {
                try
                {
                    // Catching the exception from a null list turns it into a count of 0.
                    return m_ServicesList.Length;
                }
                catch(Exception)
                {
                    return 0;
                }
            }
        }

        public override DataView GetPage(int page)
        {
            DataTable data_table = new DataTable("Fliplist Data Table");

             //data table columns
            data_table.Columns.Add(new DataColumn("uid", typeof(int)));
            data_table.Columns.Add(new DataColumn("service_name", typeof(string)));
            data_table.Columns.Add(new DataColumn("service_version", typeof(string)));
            data_table.Columns.Add(new DataColumn("select", typeof(string)));

            // Example: page 2 with a page size of 10 and 25 items gives indices 20 to 24. A page
            // past the end yields an empty table.
            int start_index = Math.Max(0, page * m_PageSize);
            int last_index = Math.Min(start_index + m_PageSize, ItemCount);
            for (int i = start_index; i < last_index; ++i)
            {
                VirtualServiceComponentData data = m_ServicesList[i];
                DataRow row = data_table.NewRow();
                // uid is the position in the full list, not within the page.
                row["uid"] = i;
                row["service_name"] = data.Name;
                row["service_version"] = data.Version;
                // Same name-version form that GenerateUID builds.
                row["select"] = data.Name + "-" + data.Version;
                data_table.Rows.Add(row);
            }
            return data_table.DefaultView;
        }
    }

}
