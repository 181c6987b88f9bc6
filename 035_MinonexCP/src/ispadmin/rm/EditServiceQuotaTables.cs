using System;
using System.Collections;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.rm
{
	/// <summary>
	/// The quotas of a service to enter (what a server or a reseller gets of it): a field per quota, keyed
	/// "GROUP;TYPE", and a tick per component (only ticked components get theirs). Data holds what was
	/// entered (for a wizard to keep between pages); AsServiceQuotas and AsServiceComponentQuotas give it as
	/// quotas ("GROUP;TYPE" -> QuotaData; component id -> such a table).
	/// </summary>
	public class EditServiceQuotaTable : ServiceInfo_QuotaTable
	{
		protected Hashtable m_QuotaControls = new Hashtable();
		private Hashtable m_ComponentBoxes = new Hashtable();

		public EditServiceQuotaTable(ServiceInfo sinfo) : base(sinfo) { }

		protected override void InitializeQuotaColumns()
		{
			QuotaColumns.Add(new DescriptionQuotaColumn());
			QuotaColumns.Add(new EditServiceTotalQuotaColumn(_("Total"), m_QuotaControls));
			if (ShowRealLimits)
				QuotaColumns.Add(new EditServiceRealLimitQuotaColumn(_("Real limit"), m_QuotaControls));
		}

		protected override void RenderQuotaTitle(TableCell cell, string title, bool isComponent)
		{
			ServiceComponentData component = CurrentComponent as ServiceComponentData;
			if (!isComponent || component == null)
			{
				base.RenderQuotaTitle(cell, title, isComponent);
				return;
			}
			CheckBox box = new CheckBox();
			box.ID = "C" + component.ServiceComponentID.ID;
			box.Text = title;
			m_ComponentBoxes[component.ServiceComponentID.ID] = box;
			cell.Controls.Add(box);
		}

		public void SelectAllComponents()
		{
			EnsureChildControls();
			foreach (CheckBox box in m_ComponentBoxes.Values)
				box.Checked = true;
		}

		/// <summary>What was entered: field id -> text (a number given is shown as text), "C" + component id -> ticked.</summary>
		public IDictionary Data
		{
			get
			{
				EnsureChildControls();
				Hashtable data = new Hashtable();
				foreach (DictionaryEntry e in m_QuotaControls)
					data[e.Key] = ((TextBox)e.Value).Text;
				foreach (CheckBox box in m_ComponentBoxes.Values)
					data[box.ID] = box.Checked;
				return data;
			}
			set
			{
				EnsureChildControls();
				if (value == null)
					return;
				foreach (DictionaryEntry e in m_QuotaControls)
					if (value[e.Key] != null && !(value[e.Key] is bool))
						((TextBox)e.Value).Text = Convert.ToString(value[e.Key]);
				foreach (CheckBox box in m_ComponentBoxes.Values)
					if (value[box.ID] is bool)
						box.Checked = (bool)value[box.ID];
			}
		}

		/// <summary>The quota with the amount entered for it (-1: no limit).</summary>
		protected QuotaData Entered(QuotaData template)
		{
			string key = String.Format("{0};{1}", template.quotaGroupId, template.quotaTypeId).ToUpper();
			QuotaData q = new QuotaData();
			q.quotaGroupId = template.quotaGroupId;
			q.quotaTypeId = template.quotaTypeId;
			q.quotaTypeData = template.quotaTypeData;
			TextBox box = m_QuotaControls[key] as TextBox;
			double amount = box == null || box.Text.Trim() == "" ? 0 : Double.Parse(box.Text);
			q.isFinite = amount != -1;
			q.limit = amount;
			TextBox real = m_QuotaControls["RealLimit" + key] as TextBox;
			if (real != null && real.Text.Trim() != "")
				q.realLimit = Double.Parse(real.Text);
			return q;
		}

		private Hashtable AsQuotaHash(QuotaData[] templates)
		{
			Hashtable quotas = new Hashtable();
			if (templates != null)
				foreach (QuotaData template in templates)
					quotas[String.Format("{0};{1}", template.quotaGroupId, template.quotaTypeId).ToUpper()] = Entered(template);
			return quotas;
		}

		public Hashtable AsServiceQuotas
		{
			get
			{
				EnsureChildControls();
				return AsQuotaHash(GetServiceQuotaDatas());
			}
		}

		public Hashtable AsServiceComponentQuotas
		{
			get
			{
				EnsureChildControls();
				Hashtable components = new Hashtable();
				foreach (ServiceComponentData component in _ServiceInfo.ServiceComponents)
				{
					CheckBox box = m_ComponentBoxes[component.ServiceComponentID.ID] as CheckBox;
					if (box != null && box.Checked)
						components[component.ServiceComponentID.ID] = AsQuotaHash(GetServiceComponentQuotaDatas(component));
				}
				return components;
			}
		}
	}

	/// <summary>The quotas of a service a reseller is given, entered as a server's are.</summary>
	public class EditResellerServiceQuotaTable : EditServiceQuotaTable
	{
		public EditResellerServiceQuotaTable(ServiceInfo sinfo) : base(sinfo) { }
	}

	/// <summary>The quotas given (entered on an earlier page) of a service, shown read-only.</summary>
	public class OverviewServiceQuotaTable : ServiceInfo_QuotaTable
	{
		private Hashtable _quotas = new Hashtable();

		public OverviewServiceQuotaTable(ServiceInfo sinfo, QuotaData[] quotas) : base(sinfo)
		{
			if (quotas != null)
				foreach (QuotaData q in quotas)
					_quotas[String.Format("{0};{1}", q.quotaGroupId, q.quotaTypeId).ToUpper()] = q;
		}

		/// <summary>Shows the real limits of the quotas too.</summary>
		public bool DisplayRealLimits
		{
			get { return ShowRealLimits; }
			set { ShowRealLimits = value; }
		}

		protected override QuotaData[] MapQuotaTypes2QuotaData(String quotaGroupID, QuotaTypeData[] qtlist)
		{
			QuotaData[] qds = base.MapQuotaTypes2QuotaData(quotaGroupID, qtlist);
			for (int i = 0; i < qds.Length; i++)
			{
				QuotaData q = _quotas[String.Format("{0};{1}", qds[i].quotaGroupId, qds[i].quotaTypeId).ToUpper()] as QuotaData;
				if (q != null)
				{
					q.quotaTypeData = qds[i].quotaTypeData;
					qds[i] = q;
				}
			}
			return qds;
		}
	}
}
