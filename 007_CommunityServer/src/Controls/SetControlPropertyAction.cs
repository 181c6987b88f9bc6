/*
 * An action that assigns a value to a public property of another control found by id, parsing the
 * text to the property's type. The text comes from ValueTemplate when one is set, rendered with
 * the action's parameter as its data item; otherwise it comes from Value. Execute stores the
 * parameter, then builds the child controls, binds, and sets the property, so DataItems reflects
 * the current call during binding.
 */
using System;
using System.Web.UI;
using System.Reflection;
using System.ComponentModel;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class SetControlPropertyAction : ActionBase, IDataItemsContainer
    {
        #region Instance member variables

        private Control _valueWrapper;
        private object _parameter;
        private ITemplate _valueTemplate;
        #endregion

        #region Public properties

        public string ControlId 
        {
            get
            {
                return (string)(ViewState["ControlId"] ?? string.Empty);
            }
            set
            {
                ViewState["ControlId"] = value;
            }
        }

        public string Property 
        {
            get
            {
                return (string)(ViewState["Property"] ?? string.Empty);
            }
            set
            {
                ViewState["Property"] = value;
            }
        }

        public string Value 
        {
            get 
            {
                return (string)(ViewState["Value"] ?? string.Empty);
            }
            set
            {
                ViewState["Value"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the template that defines the content for the action's output region.
        /// </summary>
        /// <returns>An <see cref="T:System.Web.UI.ITemplate"/>.</returns>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        [DefaultValue(null)]
        public virtual ITemplate ValueTemplate
        {
            get
            {
                return _valueTemplate;
            }
            set
            {
                _valueTemplate = value;
            }
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// Properties of types other than DateTime, Int32, Double, Boolean, enums and String are
        /// left unchanged, as are missing controls or properties. Numbers and dates are parsed with
        /// the current culture and throw on malformed text. Enums are parsed case-insensitively by
        /// name.
        /// </summary>
        public override void Execute(Control sender, object parameter)
        {
            _parameter = parameter;
            EnsureChildControls();
            DataBind();

            Control control = CSControlUtility.Instance().FindControl(this, this.ControlId);
            if (control != null && !string.IsNullOrEmpty(this.Property))
            {
                // Only public instance properties qualify, and the name must match
                // case-sensitively.
                PropertyInfo pi = control.GetType().GetProperty(Property, BindingFlags.Instance | BindingFlags.Public);
                if (pi != null)
                {
                    if (pi.PropertyType == typeof(System.DateTime))
                        pi.SetValue(control, DateTime.Parse(GetValue()), null);
                    else if (pi.PropertyType == typeof(System.Int32))
                        pi.SetValue(control, Int32.Parse(GetValue()), null);
                    else if (pi.PropertyType == typeof(System.Double))
                        pi.SetValue(control, Double.Parse(GetValue()), null);
                    else if (pi.PropertyType == typeof(System.Boolean))
                        pi.SetValue(control, Boolean.Parse(GetValue()), null);
                    else if (pi.PropertyType.IsSubclassOf(typeof(System.Enum)))
                        pi.SetValue(control, Enum.Parse(pi.PropertyType, GetValue(), true), null);
                    else if (pi.PropertyType == typeof(System.String))
                        pi.SetValue(control, GetValue(), null);
                }
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Renders the template wrapper to a string. The wrapper is made visible only for this
        /// render and hidden again so it stays out of the page's own output. The result is trimmed,
        /// so " 42\n" becomes "42". Without a template, Value is returned.
        /// </summary>
        protected virtual string GetValue()
        {
            if (_valueWrapper != null)
            {
                _valueWrapper.Visible = true;
                System.IO.StringWriter writer = new System.IO.StringWriter();
                HtmlTextWriter htmlWriter = new HtmlTextWriter(writer);
                _valueWrapper.DataBind();
                _valueWrapper.RenderControl(htmlWriter);
                htmlWriter.Flush();
                _valueWrapper.Visible = false;
                
                return writer.ToString().Trim();
            }
            
            return Value;
        }
        #endregion

        #region Control override methods
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            
            // Reuses one wrapper across rebuilds and clears old template content before
            // instantiating the template again.
            if (this.ValueTemplate != null)
            {
                ////Set up the templated wrapper
                if (this._valueWrapper == null)
                    this._valueWrapper = new Control();
                else
                    this._valueWrapper.Controls.Clear();

                Controls.Add(this._valueWrapper);
                this.ValueTemplate.InstantiateIn(this._valueWrapper);
            }
        }
        #endregion

        #region IDataItemsContainer members
        public virtual object[] DataItems
        {
            get
            {
                // Exposes the parameter from the last Execute as the only data item, so bindings
                // inside ValueTemplate can read it. Before any Execute, the item is null.
                return new object[1] { this._parameter };
            }
        }
        #endregion
    }
}
