using System;
using System.Data;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.WVH;
using System.Web;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// This class is responsible to implement interface for list of DNS resource
	/// records.
	/// </summary>
	public class DNSRecordListData: DataSource
	{
		private DNSVSCBackend _dnsvscbackend;
		private DNSSCIBackend _dnsscibackend;
        private string _SelectedZone;

		public DNSRecordListData(DNSVSCBackend backend,String SelectedZone) : base()
		{
			_dnsvscbackend = backend;
			_SelectedZone=SelectedZone;
		}
        
		public DNSRecordListData(DNSSCIBackend backend,String SelectedZone) : base()
		{
			_dnsscibackend = backend;
			_SelectedZone=SelectedZone;
		}

		protected override DataView GetData()
		{
			String[] DNSRecordList=null;
			if(_dnsvscbackend != null)
			 DNSRecordList =_dnsvscbackend.GetAllDNSRecords(_SelectedZone);
			else		
			  DNSRecordList =_dnsscibackend.GetAllDNSRecords(_SelectedZone);
			
			// convert datatype string to DNSRecord, using helper function
			DNSRecord[] dnsrecords = StringToDNSRecordArray(DNSRecordList);

			// Make a DataTable to hold data to be rendered as a list.
			DataTable newTable = new DataTable("Fliplist Data Table");

			// Add columns for host, type, data and the record itself.
			newTable.Columns.Add(new DataColumn("Host", typeof(string)));
			newTable.Columns.Add(new DataColumn("Type", typeof(string)));
			newTable.Columns.Add(new DataColumn("Data", typeof(string)));
			newTable.Columns.Add(new DataColumn("myDNSRecords", typeof(DNSRecord)));

			// Add data to the new table.
			foreach(DNSRecord record in dnsrecords)
			{
				DataRow newRow = newTable.NewRow();
				newRow["Host"] = record.Host;
				newRow["Type"] = record.Type;
				newRow["Data"] = record.Data;
				newRow["myDNSRecords"] = record; 
				newTable.Rows.Add(newRow);
			}

			return newTable.DefaultView;

		}

		// helper function that converts string[] to DNSRecord[] 
		// HOST|TYPE|DATA
		private DNSRecord[] StringToDNSRecordArray(String[] mRecData)
		{
			DNSRecord[] cstm_recs = new DNSRecord[mRecData.Length];
			for (int i = 0; i < mRecData.Length; i++)
			{
				String s = mRecData[i];
				String[] sa = s.Split('|');

				String[] datalist;

				cstm_recs[i] = new DNSRecord();
				cstm_recs[i].Host = sa[0];
				cstm_recs[i].Type = sa[1];
				if(sa[1] == "MX")
				{
					datalist = (sa[2].Trim()).Split(' ');
					cstm_recs[i].Data = "[" + datalist[0]+ "] " + datalist[1];
				}
				else
					cstm_recs[i].Data = sa[2];
			}

			return cstm_recs;
		}
	}
}
