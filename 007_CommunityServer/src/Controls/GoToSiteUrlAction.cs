/*
 * Action that redirects to a named site URL, filling up to nine format parameters. Each slot N
 * takes its value from ParameterNTemplate when that template is set, and otherwise from the
 * ParameterN string kept in view state. A template's value is its data-bound, rendered and trimmed
 * output. Execute stores the caller's parameter so templates can bind to it through DataItems. It
 * then builds the template holders, binds them, formats the URL by UrlName and passes it with
 * Context to LeaveSecureConnection. Nothing is sent when UrlName is empty.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Urls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Lets inner ParameterNTemplate elements in markup be parsed as the template properties.
	/// </summary>
	[ParseChildren(true)]
	public class GoToSiteUrlAction : ActionBase, IDataItemsContainer
	{
		/// <summary>
		/// Parameter from the latest Execute call, exposed as the only DataItems entry for the
		/// templates to bind against.
		/// </summary>
		private object _parameter;
		public override void Execute(Control sender, object parameter)
		{
			_parameter = parameter;
			// Holders must exist before DataBind so that the template contents are bound before
			// GetParameterTemplateValue reads them.
			EnsureChildControls();
			DataBind();
			if (!string.IsNullOrEmpty(UrlName))
			{
				(CSControlUtility.Instance()).LeaveSecureConnection((CommunityServer.Components.SiteUrls.Instance().UrlData).FormatUrl(UrlName, (GetParameterTemplateValue(1) ?? Parameter1), (GetParameterTemplateValue(2) ?? Parameter2), (GetParameterTemplateValue(3) ?? Parameter3), (GetParameterTemplateValue(4) ?? Parameter4), (GetParameterTemplateValue(5) ?? Parameter5), (GetParameterTemplateValue(6) ?? Parameter6), (GetParameterTemplateValue(7) ?? Parameter7), (GetParameterTemplateValue(8) ?? Parameter8), (GetParameterTemplateValue(9) ?? Parameter9)), Context);
			}
		}

		/// <summary>
		/// Returns null when slot index has no holder, so the caller falls back to the ParameterN
		/// property. Example: a template rendering "  42\n" yields "42".
		/// </summary>
		protected virtual string GetParameterTemplateValue(int index)
		{
			Control control = (_parameterTemplateWrappers[index] as Control);
			if (control != null)
			{
				StringWriter sw = new StringWriter();
				HtmlTextWriter htw = new HtmlTextWriter(sw);
				// Binds again right before rendering so the output reflects the current data item.
				control.DataBind();
				control.RenderControl(htw);
				htw.Flush();
				return sw.ToString().Trim();
			}
			return null;
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			Control container;
			// Slots 1 to 9 match the ParameterNTemplate keys. An existing holder is reused and
			// cleared, so rebuilding does not duplicate template output.
			for (int i = 1; i <= 9; i++)
			{
				ITemplate itemplate = _parameterTemplates[i] as ITemplate;
				if (itemplate != null)
				{
					container = (_parameterTemplateWrappers[i] as Control);
					if (container == null)
					{
						container = new Control();
						_parameterTemplateWrappers[i] = container;
					}
					else
					{
						container.Controls.Clear();
					}
					Controls.Add(container);
					itemplate.InstantiateIn(container);
				}
			}
		}

		public string UrlName
		{
			// Unset reads as empty, which makes Execute do nothing.
			get { return (ViewState["UrlName"] as string) ?? string.Empty; }
			set { ViewState["UrlName"] = value; }
		}

		public string Parameter1
		{
			// ParameterN is the fallback for slot N whenever ParameterNTemplate renders nothing,
			// because no template was set; unset reads as empty.
			get { return (ViewState["Parameter1"] as string) ?? string.Empty; }
			set { ViewState["Parameter1"] = value; }
		}

		public string Parameter2
		{
			get { return (ViewState["Parameter2"] as string) ?? string.Empty; }
			set { ViewState["Parameter2"] = value; }
		}

		public string Parameter3
		{
			get { return (ViewState["Parameter3"] as string) ?? string.Empty; }
			set { ViewState["Parameter3"] = value; }
		}

		public string Parameter4
		{
			get { return (ViewState["Parameter4"] as string) ?? string.Empty; }
			set { ViewState["Parameter4"] = value; }
		}

		public string Parameter5
		{
			get { return (ViewState["Parameter5"] as string) ?? string.Empty; }
			set { ViewState["Parameter5"] = value; }
		}

		public string Parameter6
		{
			get { return (ViewState["Parameter6"] as string) ?? string.Empty; }
			set { ViewState["Parameter6"] = value; }
		}

		public string Parameter7
		{
			get { return (ViewState["Parameter7"] as string) ?? string.Empty; }
			set { ViewState["Parameter7"] = value; }
		}

		public string Parameter8
		{
			get { return (ViewState["Parameter8"] as string) ?? string.Empty; }
			set { ViewState["Parameter8"] = value; }
		}

		public string Parameter9
		{
			get { return (ViewState["Parameter9"] as string) ?? string.Empty; }
			set { ViewState["Parameter9"] = value; }
		}

		/// <summary>
		/// Both tables are keyed by slot number 1 to 9. _parameterTemplateWrappers holds the
		/// Control each template is instantiated into, and _parameterTemplates holds the templates
		/// from markup.
		/// </summary>
		private Hashtable _parameterTemplateWrappers = new Hashtable();
		private Hashtable _parameterTemplates = new Hashtable();

		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate Parameter1Template
		{
			get { return _parameterTemplates[1] as ITemplate; }
			set { _parameterTemplates[1] = value; }
		}
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate Parameter2Template
		{
			get { return _parameterTemplates[2] as ITemplate; }
			set { _parameterTemplates[2] = value; }
		}
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate Parameter3Template
		{
			get { return _parameterTemplates[3] as ITemplate; }
			set { _parameterTemplates[3] = value; }
		}
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate Parameter4Template
		{
			get { return _parameterTemplates[4] as ITemplate; }
			set { _parameterTemplates[4] = value; }
		}
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate Parameter5Template
		{
			get { return _parameterTemplates[5] as ITemplate; }
			set { _parameterTemplates[5] = value; }
		}
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate Parameter6Template
		{
			get { return _parameterTemplates[6] as ITemplate; }
			set { _parameterTemplates[6] = value; }
		}
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate Parameter7Template
		{
			get { return _parameterTemplates[7] as ITemplate; }
			set { _parameterTemplates[7] = value; }
		}
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate Parameter8Template
		{
			get { return _parameterTemplates[8] as ITemplate; }
			set { _parameterTemplates[8] = value; }
		}
		[DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual ITemplate Parameter9Template
		{
			get { return _parameterTemplates[9] as ITemplate; }
			set { _parameterTemplates[9] = value; }
		}

		public virtual object[] DataItems
		{
			// A new one-element array on each read; its element is null before Execute runs.
			get { return new object[] { _parameter }; }
		}

	}
}
