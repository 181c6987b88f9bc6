/*
 * Changes one property on the QueryOverrides of another list control. Execute stores the action
 * parameter and data-binds the optional value template, whose bindings read the parameter through
 * DataItems. It then finds the control named by ListControlId, reads its public QueryOverrides
 * property by reflection, and sets the property named by QueryOverrideProperty. The value is the
 * rendered template text when a template exists, or else QueryOverrideValue, converted to the
 * property's type.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    [ParseChildren(true)]
    public class SetQueryOverridePropertyAction : ActionBase, IDataItemsContainer
    {

        private Control _valueWrapper;
        /// <summary>
        /// Holds the parameter of the current Execute call; DataItems exposes it to the template's
        /// data bindings.
        /// </summary>
        private Object _parameter;
        private ITemplate _valueTemplate;

        public String ListControlId
        {
            get { return (String)(ViewState["ListControlId"] ?? String.Empty); }
            set { ViewState["ListControlId"] = value; }
        }

        public String QueryOverrideProperty
        {
            get { return (String)(ViewState["QueryOverrideProperty"] ?? String.Empty); }
            set { ViewState["QueryOverrideProperty"] = value; }
        }

        public String QueryOverrideValue
        {
            get { return (String)(ViewState["QueryOverrideValue"] ?? String.Empty); }
            set { ViewState["QueryOverrideValue"] = value; }
        }

        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public virtual ITemplate QueryOverrideValueTemplate
        {
            get { return _valueTemplate; }
            set { _valueTemplate = value; }
        }

        public override void Execute(Control sender, Object parameter)
        {
            // Must be set before the DataBind call below, because the template bindings read it
            // through DataItems.
            _parameter = parameter;

            EnsureChildControls();
            DataBind();

            Control control = CSControlUtility.Instance().FindControl(this, ListControlId);

            // A missing list control or an empty property name makes the action do nothing.
            if (control != null && !String.IsNullOrEmpty(QueryOverrideProperty))
            {
                PropertyInfo info = control.GetType().GetProperty("QueryOverrides", BindingFlags.Instance | BindingFlags.Public);

                if (info != null)
                {
                    // Controls without a public QueryOverrides property, or whose overrides are
                    // null or not a QueryOverrideBase, are left unchanged.
                    QueryOverrideBase currentOverrides = info.GetValue(control, null) as QueryOverrideBase;
                    if (currentOverrides != null)
                    {
                        // Properties declared on the concrete overrides type are tried first, so a
                        // property redeclared there wins over an inherited one of the same name.
                        // Inherited public properties are the fallback.
                        PropertyInfo overrideInfo = currentOverrides.GetType().GetProperty(QueryOverrideProperty, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                        if (overrideInfo == null)
                            overrideInfo = currentOverrides.GetType().GetProperty(QueryOverrideProperty, BindingFlags.Instance | BindingFlags.Public);

                        if (overrideInfo != null)
                        {
                            // Supported types are DateTime, Int32, Double, Boolean, any enum
                            // (parsed ignoring case) and String; a property of any other type is
                            // not set. The Parse calls throw when the text does not fit, for
                            // example "abc" for an Int32 property.
                            if (overrideInfo.PropertyType == typeof(DateTime))
                                overrideInfo.SetValue(currentOverrides, DateTime.Parse(GetQueryOverrideValue()), null);
                            else if (overrideInfo.PropertyType == typeof(Int32))
                                overrideInfo.SetValue(currentOverrides, Int32.Parse(GetQueryOverrideValue()), null);
                            else if (overrideInfo.PropertyType == typeof(Double))
                                overrideInfo.SetValue(currentOverrides, Double.Parse(GetQueryOverrideValue()), null);
                            else if (overrideInfo.PropertyType == typeof(Boolean))
                                overrideInfo.SetValue(currentOverrides, Boolean.Parse(GetQueryOverrideValue()), null);
                            else if (overrideInfo.PropertyType.IsSubclassOf(typeof(Enum)))
                                overrideInfo.SetValue(currentOverrides, Enum.Parse(overrideInfo.PropertyType, GetQueryOverrideValue(), true), null);
                            else if (overrideInfo.PropertyType == typeof(String))
                                overrideInfo.SetValue(currentOverrides, GetQueryOverrideValue(), null);
                        }
                    }
                }
            }
        }

        protected virtual String GetQueryOverrideValue()
        {
            if (_valueWrapper != null)
            {
                // render the contents of the template to a StringWriter and return it
                _valueWrapper.Visible = true;
                StringWriter tw = new StringWriter();
                HtmlTextWriter htw = new HtmlTextWriter(tw);
                _valueWrapper.DataBind();
                _valueWrapper.RenderControl(htw);
                htw.Flush();
                // The wrapper is visible only for this render and is hidden again, so its output
                // feeds the value without appearing in the page.
                _valueWrapper.Visible = false;
                // Trimming drops the whitespace around template markup, so a template whose
                // binding renders 25 yields "25".
                return tw.ToString().Trim();
            }
            return QueryOverrideValue;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            if (QueryOverrideValueTemplate != null)
            {
                // Reusing the wrapper and clearing its children means a second CreateChildControls
                // call does not leave two copies of the template.
                if (_valueWrapper == null)
                    _valueWrapper = new Control();
                else
                    _valueWrapper.Controls.Clear();

                Controls.Add(_valueWrapper);

                QueryOverrideValueTemplate.InstantiateIn(_valueWrapper);
            }
        }

        #region IDataItemsContainer Members

        public virtual object[] DataItems
        {
            get
            {
                // The array always holds one element, even when the parameter is null.
                return new object[] { _parameter };
            }
        }

        #endregion
    }
}
